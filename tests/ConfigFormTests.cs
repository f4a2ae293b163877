/*
 * Drives the device and braille settings dialogs through their named child controls, presses OK,
 * and checks that each dialog's result property carries the edits while the config object passed
 * in keeps its values. Number fields are checked two ways. Through the OK path, bad input keeps
 * the dialog open. NumTextBox is also fed WM_CHAR messages directly, so its key filtering runs
 * without a real keyboard.
 */
using System;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// Shares the xUnit collection with the tests that drive NbsEngine, so none of them run in
	/// parallel with these.
	/// </summary>
	[Collection( "NbsEngine" )]
	public class ConfigFormTests
	{
		/// <summary>
		/// Looks only at the form's direct children by Name. A name that is missing gives null from
		/// the indexer, so the failure shows at the first use.
		/// </summary>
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
				// The form is shown before any clicks, since PerformClick does nothing on a button
				// that cannot be selected, such as one on a hidden form.
				form.Show();
				ComboBox port = Get<ComboBox>( form, "_PortCombo" );
				Assert.Equal( "COM1", port.Text );
				port.SelectedIndex = port.Items.Count - 1; // USB
				Get<ComboBox>( form, "_PortSpeedCombo" ).SelectedItem = 19200;
				Press( form, "_OkButton" );

				DeviceConfig edited = form.DeviceConfig;
				Assert.Equal( NbsEngine.UsbPortID, edited.ComPort );
				Assert.Equal( 19200, edited.PortSpeed );
			}
			// Edits land only in form.DeviceConfig; the object passed in still holds port 1, shown
			// as COM1 above.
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
				Get<TextBox>( form, "_TabWidthEdit" ).Text = "4";
				Get<ComboBox>( form, "_CursorModeCombo" ).SelectedIndex = 2;
				Get<ComboBox>( form, "_StatusWidthCombo" ).SelectedItem = 5;
				Press( form, "_OkButton" );

				BrailleConfig edited = form.BrailleConfig;
				Assert.Equal( JapaneseCoding.RokuTenKanji, edited.JapaneseCoding );
				Assert.Equal( EnglishCoding.JouhouOhmoji, edited.EnglishCoding );
				Assert.True( edited.IsTenyakuMode );
				Assert.Equal( 4, edited.TabWidth );
				Assert.Equal( CursorMode.Blink, edited.CursorMode );
				Assert.Equal( 5, edited.StatusWidth );
			}
			Assert.Equal( EnglishCoding.NABCC, original.EnglishCoding );
			Assert.False( original.IsTenyakuMode );
		}

		[Fact]
		public void NumberOutOfRangeOrNotANumberKeepsTheFormOpen()
		{
			var original = new DeviceConfig();
			using( var form = new DeviceConfigForm(original) )
			{
				form.Show();
				TextBox cells = Get<TextBox>( form, "_CellCountEdit" );
				foreach( string text in new[]{ "65", "4x" } )
				{
					cells.Text = text;
					Press( form, "_OkButton" );
					// Both the over-range "65" and the non-number "4x" are refused. The result is
					// not OK, and DeviceConfig is still the very object passed in, so nothing is
					// taken until the field parses.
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
					// Each char goes straight into WndProc, so the box's own character filtering
					// runs as if the key were typed.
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
				// Letters, minus and space are dropped and the digits kept, so "a1-b2 " leaves
				// "12". A backspace must still get through, leaving "1".
				box.Type( "a1-b2 " );
				Assert.Equal( "12", box.Text );
				box.Type( "\b" );
				Assert.Equal( "1", box.Text );
			}
		}
	}
}
