using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Sgry.TelnoRix.Gui;
using Sgry.TelnoRix.IO;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// AiBEdit's dialog to choose a file to open, and its encoding (or detection) and BOM.
	/// </summary>
	class OpenFileDialog : AiBFileDialog
	{
		/// <summary>
		/// The encodings offered by AiBEdit's file dialogs.
		/// </summary>
		internal static readonly Encoding[] Encodings = {
			TextFile.ShiftJis, new UTF8Encoding( false ), Encoding.Unicode, Encoding.BigEndianUnicode,
			Encoding.GetEncoding( 51932 ),
		};

		Label _EncodingLabel = new Label();
		ComboBox _EncodingCombo = new ComboBox();
		CheckBox _BomCheck = new CheckBox();

		/// <summary>
		/// Gets the encoding chosen, null for detection.
		/// </summary>
		public Encoding Encoding
		{
			get{ return (_EncodingCombo.SelectedIndex <= 0) ? null : Encodings[_EncodingCombo.SelectedIndex - 1]; }
		}

		/// <summary>
		/// Gets whether to write a BOM on save, as chosen.
		/// </summary>
		public bool WithBom
		{
			get{ return _BomCheck.Checked; }
		}

		protected override void SetupCustomPanel()
		{
			_EncodingLabel.SetBounds( 0, 4, 96, 16 );
			_EncodingLabel.Text = "&Encoding:";
			_EncodingCombo.SetBounds( 100, 0, 240, 20 );
			_EncodingCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			_EncodingCombo.Items.Add( "Auto detect" );
			foreach( Encoding encoding in Encodings )
				_EncodingCombo.Items.Add( encoding.EncodingName );
			_EncodingCombo.SelectedIndex = 0;
			_BomCheck.SetBounds( 352, 0, 112, 20 );
			_BomCheck.Text = "With &BOM";
			_CustomPanel.Controls.AddRange( new Control[]{ _EncodingLabel, _EncodingCombo, _BomCheck } );
			_CustomPanel.Height = 24;
		}

		protected override void LocalizeComponent()
		{
			base.LocalizeComponent();
			Text = "Open";
			_OkButton.Text = "&Open";
			Localizer.TryGetString( "OpenFileDialog.Text", this );
			Localizer.TryGetString( "OpenFileDialog._OkButton.Text", _OkButton );
			Localizer.TryGetString( "OpenFileDialog._EncodingLabel.Text", _EncodingLabel );
			Localizer.TryGetString( "OpenFileDialog._BomCheck.Text", _BomCheck );
		}

		protected override void InstallBraillers()
		{
			base.InstallBraillers();
			_ControlBrailler.Add( _EncodingCombo );
			_ControlBrailler.Add( _BomCheck );
		}
	}
}
