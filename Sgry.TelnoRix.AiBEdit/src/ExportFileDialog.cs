/*
 * Exports braille through a save dialog offering four file formats. The selected filter entry
 * decides the format, and the format is the key for the conversion settings stored in
 * AppConfig.BrlCvtParams. An extra Option button opens an options dialog on those settings.
 * Choosing an existing file asks before overwriting it. The UI strings and filter text switch to
 * Japanese when the UI culture name starts with "ja".
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Sgry.Azuki;
using Sgry.TelnoRix.Gui;
using Sgry.TelnoRix.AT;

namespace Sgry.TelnoRix.AiBEdit
{
	class ExportFileDialog : AiBFileDialog
	{
		/// <summary>
		/// Entries keep the same order in both languages, so a given FilterIndex picks the same
		/// format whichever string is in use.
		/// </summary>
		private	const string	FilterString_en = "NABCC format (*.brl)|*.brl"
												+ "|Braille Star 3 (*.bs)|*.bs"
												+ "|BASE format (*.bse)|*.bse"
												+ "|IBM-BES format (*.bes)|*.bes";
		private	const string	FilterString_ja = "NABCC形式 (*.brl)|*.brl"
												+ "|ブレイルスターⅢ形式 (*.bs)|*.bs"
												+ "|ＢＡＳＥ形式 (*.bse)|*.bse"
												+ "|ＩＢＭ－ＢＥＳ形式 (*.bes)|*.bes";

		/// <summary>
		/// Starts as the English filter; LocalizeComponent swaps it for Japanese when needed and
		/// then passes it to the base Filter.
		/// </summary>
		private	string	_FilterString = FilterString_en;
		private	Button	_ConvOptionButton = new Button();

		public FileFormat FileFormat
		{
			get
			{
				// FilterIndex counts filter entries from zero in the order listed: 0 NABCC, 1
				// Braille Star 3, 2 BASE, 3 IBM-BES; any other index also yields NabCC.
				switch( FilterIndex )
				{
				case 1:		return FileFormat.SbStar3;
				case 2:		return FileFormat.Base;
				case 3:		return FileFormat.IbmBes;
				default:	return FileFormat.NabCC;
				}
			}
			set
			{
				switch( value )
				{
				case FileFormat.SbStar3:	FilterIndex = 1;			break;
				case FileFormat.Base:		FilterIndex = 2;			break;
				case FileFormat.IbmBes:		FilterIndex = 3;			break;
				// NabCC, and any format not listed above, selects the first filter entry.
				default:	FilterIndex = 0;			break;
				}
			}
		}

		public BrlCvtParam ConversionParam
		{
			// Reads the stored settings for whichever format the filter selects right now, so
			// changing FilterIndex changes what this returns.
			get{ return AppConfig.BrlCvtParams[FileFormat]; }
		}

		protected override void InstallBraillers()
		{
			base.InstallBraillers();
			// Adds the option button after the base has installed its own controls.
			_ControlBrailler.Add( _ConvOptionButton );
		}

		protected override bool ValidateFileName( string path )
		{
			// A path that does not exist yet needs no confirmation.
			if( !File.Exists(path) )
			{	// return true if selected file doesn't exist
				return true;
			}

			// confirm overwriting
			DialogResult result;
			string msg_fmt;
			if( CultureInfo.CurrentUICulture.Name.StartsWith("ja") )
			{
				msg_fmt = "{0} は既に存在します。上書きしますか？";
			}
			else
			{
				msg_fmt = "{0} already exists. overwrite?";
			}
			result = NbsMessageBox.Show( this,
										 string.Format(msg_fmt, Path.GetFileName(path)),
										 MessageBoxButtons.YesNo );
			// Only an explicit Yes accepts the name; any other answer returns false and keeps the
			// dialog from using it.
			if( result != DialogResult.Yes )
			{	// return false if overwritting is not permitted
				return false;
			}
			return true;
		}

		protected override void SetupCustomPanel()
		{
			_CustomPanel.Controls.AddRange( new Control[] {
				_ConvOptionButton
			});

			//
			// _ConvOptionButton
			//
			_ConvOptionButton.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
			_ConvOptionButton.Location = new System.Drawing.Point( 136, 0 );
			_ConvOptionButton.Name = "_ConvOptionButton";
			_ConvOptionButton.Size = new System.Drawing.Size( 120, 24 );
			_ConvOptionButton.Text = "&Option...";
			_ConvOptionButton.Click += new EventHandler( _ConvOptionButton_Click );

			// Panel height follows the button's bottom edge, 0 + 24 = 24, so the panel is just
			// tall enough for the button.
			_CustomPanel.Height = _ConvOptionButton.Bottom;
		}

		protected override void LocalizeComponent()
		{
			base.LocalizeComponent();

			// localize
			Localizer.TryGetString( "ExportFileDialog._ConvOptionButton.Text", _ConvOptionButton );

			// set current UI's string resources
			if( CultureInfo.CurrentUICulture.Name.StartsWith("ja") )
			{
				_OkButton.Text = "保存(&S)";
				_CancelButton.Text = "キャンセル";
				_FilterString = FilterString_ja;
				Text = "ファイルのエクスポート";
			}
			else
			{	// other than Japanese
				// Only the OK button text is set in this branch; the cancel button keeps the text
				// it already had.
				_OkButton.Text = "&Save";
				Text = "Export file as";
			}
			// Assigned after the culture branch so the filter shows the chosen language.
			base.Filter = _FilterString;
		}
		#region Event Handlers
		private void _ConvOptionButton_Click( object sender, EventArgs e )
		{
			this.ShowExportOptionDialog();
		}
		#endregion

		private void ShowExportOptionDialog()
		{
			using( var dlg = new ExportFileOptionDialog() )
			{
				dlg.StartPosition = FormStartPosition.CenterParent;
				// The options dialog edits the settings of the format selected when the button is
				// clicked.
				dlg.ConversionParam = AppConfig.BrlCvtParams[this.FileFormat];
				dlg.FileFormat = this.FileFormat;

				DialogResult result = dlg.ShowDialog( this );
				// Cancelling leaves the stored settings untouched; only OK writes the edited
				// settings back under the same format key.
				if( result != DialogResult.OK )
					return;
				AppConfig.BrlCvtParams[this.FileFormat] = dlg.ConversionParam;
			}
		}
	}
}
