using System;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	[Collection( "NbsEngine" )]
	public class ConfigFormTests
	{
		static T Get<T>( Form form, string name ) where T : Control
		{
			return (T)form.Controls[name];
		}

		static void Press( Form form, string buttonName )
		{
			Get<Button>( form, buttonName ).PerformClick();
		}

		[Fact]
		public void DeviceConfigFormOkGivesTheEditedSettings()
		{
			var original = new DeviceConfig();
			using( var form = new DeviceConfigForm(original) )
			{
				form.Show();
				Assert.Equal( "0", Get<TextBox>(form, "_DeviceEdit").Text );
				ComboBox port = Get<ComboBox>( form, "_PortCombo" );
				Assert.Equal( "COM1", port.Text );
				Get<TextBox>( form, "_DeviceEdit" ).Text = "3";
				port.SelectedIndex = port.Items.Count - 1;
				Assert.Equal( "USB", port.Text );
				Get<ComboBox>( form, "_PortSpeedCombo" ).SelectedItem = 19200;
				Get<TextBox>( form, "_CellCountEdit" ).Text = "40";
				Press( form, "_OkButton" );

				Assert.Equal( DialogResult.OK, form.DialogResult );
				DeviceConfig edited = form.DeviceConfig;
				Assert.NotSame( original, edited );
				Assert.Same( BrailleDevice.FromID(3), edited.Device );
				Assert.Equal( NbsEngine.UsbPortID, edited.ComPort );
				Assert.Equal( 19200, edited.PortSpeed );
				Assert.Equal( 40, edited.CellCount );
			}
			Assert.Same( BrailleDevice.None, original.Device );
			Assert.Equal( 1, original.ComPort );
		}

		[Fact]
		public void BrailleConfigFormOkGivesTheEditedSettings()
		{
			var original = new BrailleConfig();
			original.EnglishCoding = EnglishCoding.NABCC;
			original.StatusWidth = -3;
			using( var form = new BrailleConfigForm(original) )
			{
				form.Show();
				Assert.Equal( "NABCC", Get<ComboBox>(form, "_EnglishCodingCombo").Text );
				Assert.Equal( "-5", Get<ComboBox>(form, "_StatusWidthCombo").Text );
				Get<ComboBox>( form, "_JapaneseCodingCombo" ).SelectedIndex = 2;
				Get<ComboBox>( form, "_EnglishCodingCombo" ).SelectedIndex = 5;
				Get<CheckBox>( form, "_TenyakuModeCheck" ).Checked = true;
				Get<TextBox>( form, "_TenyakuMaxWidthEdit" ).Text = "40";
				Get<TextBox>( form, "_TabWidthEdit" ).Text = "4";
				Get<ComboBox>( form, "_CursorModeCombo" ).SelectedIndex = 2;
				Get<ComboBox>( form, "_StatusWidthCombo" ).SelectedItem = 5;
				Press( form, "_OkButton" );

				Assert.Equal( DialogResult.OK, form.DialogResult );
				BrailleConfig edited = form.BrailleConfig;
				Assert.NotSame( original, edited );
				Assert.Equal( JapaneseCoding.RokuTenKanji, edited.JapaneseCoding );
				Assert.Equal( EnglishCoding.JouhouOhmoji, edited.EnglishCoding );
				Assert.True( edited.IsTenyakuMode );
				Assert.Equal( 40, edited.TenyakuMaxWidth );
				Assert.Equal( 4, edited.TabWidth );
				Assert.Equal( CursorMode.Blink, edited.CursorMode );
				Assert.Equal( 5, edited.StatusWidth );
			}
			Assert.Equal( EnglishCoding.NABCC, original.EnglishCoding );
			Assert.False( original.IsTenyakuMode );
		}

		[Fact]
		public void CancelKeepsTheGivenSettings()
		{
			var device = new DeviceConfig();
			using( var form = new DeviceConfigForm(device) )
			{
				form.Show();
				Get<TextBox>( form, "_CellCountEdit" ).Text = "40";
				Press( form, "_CancelButton" );
				Assert.Equal( DialogResult.Cancel, form.DialogResult );
				Assert.Same( device, form.DeviceConfig );
			}
			Assert.Equal( 32, device.CellCount );

			var braille = new BrailleConfig();
			using( var form = new BrailleConfigForm(braille) )
			{
				form.Show();
				Get<TextBox>( form, "_TabWidthEdit" ).Text = "4";
				Press( form, "_CancelButton" );
				Assert.Equal( DialogResult.Cancel, form.DialogResult );
				Assert.Same( braille, form.BrailleConfig );
			}
			Assert.Equal( 8, braille.TabWidth );
		}

		[Fact]
		public void NumberOutOfRangeOrNotANumberKeepsTheFormOpen()
		{
			var original = new DeviceConfig();
			using( var form = new DeviceConfigForm(original) )
			{
				form.Show();
				TextBox cells = Get<TextBox>( form, "_CellCountEdit" );
				foreach( string text in new[]{ "65", "0", "4x" } )
				{
					cells.Text = text;
					Press( form, "_OkButton" );
					Assert.NotEqual( DialogResult.OK, form.DialogResult );
					Assert.Same( original, form.DeviceConfig );
				}
				cells.Text = "64";
				Press( form, "_OkButton" );
				Assert.Equal( 64, form.DeviceConfig.CellCount );
			}
		}

		class TypedNumTextBox : NumTextBox
		{
			public TypedNumTextBox() : base( 1, 5, 64 )
			{}

			public void Type( string keys )
			{
				foreach( char ch in keys )
				{
					Message msg = Message.Create( Handle, 0x0102 /*WM_CHAR*/, (IntPtr)ch, IntPtr.Zero );
					WndProc( ref msg );
				}
			}
		}

		[Fact]
		public void NumTextBoxTakesOnlyTypedDigits()
		{
			using( var box = new TypedNumTextBox() )
			{
				Assert.Equal( "5", box.Text );
				box.Text = "";
				box.Type( "a1-b2 " );
				Assert.Equal( "12", box.Text );
				box.Type( "\b" );
				Assert.Equal( "1", box.Text );
			}
		}
	}
}
