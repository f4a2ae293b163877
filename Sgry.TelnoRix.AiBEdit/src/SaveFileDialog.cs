/*
 * Adds encoding, BOM and line-end controls to the shared file dialog's custom panel, using the
 * same encoding list as the open dialog but with no detection entry. The caller sets the
 * properties from the document before showing the dialog and reads them back afterwards.
 * ValidateFileName confirms before overwriting an existing file. Localized texts replace the
 * English ones that are set first.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// AiBEdit's dialog to choose where to save a document, and its encoding, BOM and line end.
	/// </summary>
	class SaveFileDialog : AiBFileDialog
	{
		Label _EncodingLabel = new Label();
		ComboBox _EncodingCombo = new ComboBox();
		CheckBox _BomCheck = new CheckBox();
		Label _EolLabel = new Label();
		ComboBox _EolCombo = new ComboBox();

		public Encoding Encoding
		{
			// The combo has no Auto detect item, so its index maps straight onto
			// OpenFileDialog.Encodings; an index of -1 falls back to the first encoding.
			get{ return OpenFileDialog.Encodings[Math.Max(_EncodingCombo.SelectedIndex, 0)]; }
			// Matches by code page; an encoding not in the list makes FindIndex return -1, which
			// becomes 0, the first encoding.
			set{ _EncodingCombo.SelectedIndex = Math.Max( Array.FindIndex(OpenFileDialog.Encodings, delegate( Encoding e ) { return e.CodePage == value.CodePage; }), 0 ); }
		}

		public bool WithBom
		{
			get{ return _BomCheck.Checked; }
			set{ _BomCheck.Checked = value; }
		}

		public EolCode EolCode
		{
			// The list index is the EolCode value, so the items must stay in the enum's order.
			get{ return (EolCode)_EolCombo.SelectedIndex; }
			set{ _EolCombo.SelectedIndex = (int)value; }
		}

		/// <summary>
		/// Asks before overwriting a file; No keeps the dialog open.
		/// </summary>
		protected override bool ValidateFileName( string path )
		{
			if( File.Exists(path) == false )
				return true;
			// The localized format keeps {0} for the file name; the English text is used when
			// there is no translation.
			string format = Localizer.TryGetString( "SaveFileDialog.Msg_Overwrite", "{0} already exists. Overwrite?" );
			return NbsMessageBox.Show( this, string.Format(format, Path.GetFileName(path)),
									   MessageBoxButtons.YesNo ) == DialogResult.Yes;
		}

		protected override void SetupCustomPanel()
		{
			_EncodingLabel.SetBounds( 0, 4, 96, 16 );
			_EncodingLabel.Text = "&Encoding:";
			_EncodingCombo.SetBounds( 100, 0, 240, 20 );
			_EncodingCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach( Encoding encoding in OpenFileDialog.Encodings )
				_EncodingCombo.Items.Add( encoding.EncodingName );
			// Both lists start on their first entry until the caller sets Encoding and EolCode.
			_EncodingCombo.SelectedIndex = 0;
			_BomCheck.SetBounds( 352, 0, 112, 20 );
			_BomCheck.Text = "With &BOM";
			_EolLabel.SetBounds( 0, 32, 96, 16 );
			_EolLabel.Text = "&Line end:";
			_EolCombo.SetBounds( 100, 28, 240, 20 );
			_EolCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			_EolCombo.Items.AddRange( new object[]{ "CR+LF (Windows)", "CR", "LF (Unix)" } ); // in EolCode's order
			_EolCombo.SelectedIndex = 0;
			_CustomPanel.Controls.AddRange( new Control[]{ _EncodingLabel, _EncodingCombo, _BomCheck, _EolLabel, _EolCombo } );
			_CustomPanel.Height = 52;
		}

		protected override void LocalizeComponent()
		{
			base.LocalizeComponent();
			Text = "Save As";
			_OkButton.Text = "&Save";
			Localizer.TryGetString( "SaveFileDialog.Text", this );
			Localizer.TryGetString( "SaveFileDialog._OkButton.Text", _OkButton );
			Localizer.TryGetString( "SaveFileDialog._EncodingLabel.Text", _EncodingLabel );
			Localizer.TryGetString( "SaveFileDialog._BomCheck.Text", _BomCheck );
			Localizer.TryGetString( "SaveFileDialog._EolLabel.Text", _EolLabel );
		}

		protected override void InstallBraillers()
		{
			base.InstallBraillers();
			_ControlBrailler.Add( _EncodingCombo );
			_ControlBrailler.Add( _BomCheck );
			_ControlBrailler.Add( _EolCombo );
		}
	}
}
