/*
 * Builds its controls in code and fills them from AppConfig: the engine, smart Home and
 * auto-indent settings at the top, and below them a group of six Azuki check boxes plus a tab
 * width box. The caller reads the chosen settings back through the properties after the dialog
 * closes with OK; nothing is written to AppConfig here. OK closes only when every child validates,
 * while Cancel skips validation. The accessibility overrides register each control with the
 * braille and reader helpers and dispose those helpers when uninstalled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Edits the editor settings: the engine of new documents, smart Home, auto-indent and the
	/// Azuki engine's options. It starts with the current settings of AppConfig.
	/// </summary>
	class OptionDialog : AiBDialogBase
	{
		#region Fields
		CheckBox _UseAzukiCheck = new CheckBox();
		CheckBox _SmartHomeCheck = new CheckBox();
		Label _AutoIndentLabel = new Label();
		ComboBox _AutoIndentCombo = new ComboBox();
		GroupBox _AzukiGroup = new GroupBox();
		CheckBox[] _AzukiChecks = new CheckBox[6];
		Label _TabWidthLabel = new Label();
		/// <summary>
		/// Created in the constructor rather than here, because it needs the tab width from
		/// AppConfig's Azuki options.
		/// </summary>
		NumTextBox _TabWidthEdit;
		Button _OkButton = new Button();
		Button _CancelButton = new Button();
		ControlBrailler _ControlBrailler = new ControlBrailler();
		ComboBoxBrailler _ComboBoxBrailler = new ComboBoxBrailler();
		TextBoxBrailler _TextBoxBrailler = new TextBoxBrailler();
		CheckBoxReader _CheckBoxReader = new CheckBoxReader();
		ComboBoxReader _ComboBoxReader = new ComboBoxReader();
		TextBoxReader _TextBoxReader = new TextBoxReader();
		#endregion

		public OptionDialog()
		{
			AzukiOption option = AppConfig.AzukiOption;
			_TabWidthEdit = new NumTextBox( 1, option.TabWidth, 32 );
			// names, values and _AzukiChecks are parallel: check i shows names[i], starts at
			// values[i] and is read back into the same option by the AzukiOption getter, so the
			// order must match in all three places.
			string[] names = { "&Speak the line from the caret", "Speak the &changed part of a selection",
							   "Convert &full-width spaces to spaces", "Convert &tabs to spaces",
							   "&Highlight the current line", "Show line &numbers" };
			bool[] values = { option.SpeaksLineFromCaret, option.SpeaksChangedPartOnSelect,
							  option.ConvertsFullWidthSpaceToSpaces, option.ConvertsTabToSpaces,
							  option.HighlightsCurrentLine, option.ShowsLineNumber };
			for( int i = 0; i < _AzukiChecks.Length; i++ )
			{
				_AzukiChecks[i] = new CheckBox();
				// Each check sits 24 pixels below the previous one inside the group; i = 5 gives y
				// = 140, so the tab width row at 168 to 172 falls below the sixth check.
				_AzukiChecks[i].SetBounds( 12, 20 + 24*i, 320, 20 );
				_AzukiChecks[i].Text = names[i];
				_AzukiChecks[i].Checked = values[i];
				_AzukiChecks[i].Name = "_AzukiCheck" + i;
				_AzukiGroup.Controls.Add( _AzukiChecks[i] );
			}
			_TabWidthLabel.SetBounds( 12, 172, 100, 16 );
			_TabWidthLabel.Text = "Tab &width:";
			_TabWidthEdit.SetBounds( 116, 168, 48, 20 );
			_AzukiGroup.Controls.AddRange( new Control[]{ _TabWidthLabel, _TabWidthEdit } );
			_AzukiGroup.SetBounds( 8, 88, 344, 200 );
			_AzukiGroup.Text = "Azuki engine";

			_UseAzukiCheck.SetBounds( 8, 8, 344, 20 );
			_UseAzukiCheck.Text = "Use the &Azuki engine for new documents";
			// The engine is stored as a name, and only the exact string "Azuki" checks the box.
			_UseAzukiCheck.Checked = (AppConfig.EngineType == "Azuki");
			_SmartHomeCheck.SetBounds( 8, 32, 344, 20 );
			_SmartHomeCheck.Text = "Smart &Home";
			_SmartHomeCheck.Checked = AppConfig.UseSmartHome;
			_AutoIndentLabel.SetBounds( 8, 60, 100, 16 );
			_AutoIndentLabel.Text = "Auto &indent:";
			_AutoIndentCombo.SetBounds( 112, 56, 160, 20 );
			_AutoIndentCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			_AutoIndentCombo.Items.AddRange( new object[]{ "None", "General", "Smart" } ); // in AutoIndentMode's order
			// The enum value is used as the list index, and the AutoIndentMode getter casts the
			// index back.
			_AutoIndentCombo.SelectedIndex = (int)AppConfig.AutoIndentMode;

			_OkButton.SetBounds( 184, 296, 80, 24 );
			_OkButton.Text = "OK";
			// OK closes only when ValidateChildren passes, so a refused tab width keeps the dialog
			// open.
			_OkButton.Click += delegate{ if( ValidateChildren() ) DialogResult = DialogResult.OK; };
			_CancelButton.SetBounds( 272, 296, 80, 24 );
			_CancelButton.Text = "Cancel";
			_CancelButton.DialogResult = DialogResult.Cancel;
			// Without validation, Cancel can close the dialog even while the tab width box holds
			// text it refuses.
			_CancelButton.CausesValidation = false;
			Controls.AddRange( new Control[]{ _UseAzukiCheck, _SmartHomeCheck, _AutoIndentLabel, _AutoIndentCombo,
											  _AzukiGroup, _OkButton, _CancelButton } );
			AcceptButton = _OkButton;
			CancelButton = _CancelButton;
			ClientSize = new Size( 360, 328 );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "OptionDialog";
			Text = "Options";
			// Localizing comes last, after every control has its text and name.
			AppLogic.Localizer.Localize( this );
		}

		#region Settings
		public bool UseAzuki
		{
			get{ return _UseAzukiCheck.Checked; }
		}

		public bool UseSmartHome
		{
			get{ return _SmartHomeCheck.Checked; }
		}

		public AutoIndentMode AutoIndentMode
		{
			get{ return (AutoIndentMode)_AutoIndentCombo.SelectedIndex; }
		}

		/// <summary>
		/// Gets the Azuki engine's options as set in the dialog.
		/// </summary>
		public AzukiOption AzukiOption
		{
			get
			{
				AzukiOption option = new AzukiOption();
				option.SpeaksLineFromCaret = _AzukiChecks[0].Checked;
				option.SpeaksChangedPartOnSelect = _AzukiChecks[1].Checked;
				option.ConvertsFullWidthSpaceToSpaces = _AzukiChecks[2].Checked;
				option.ConvertsTabToSpaces = _AzukiChecks[3].Checked;
				option.HighlightsCurrentLine = _AzukiChecks[4].Checked;
				option.ShowsLineNumber = _AzukiChecks[5].Checked;
				// Parses the box's text as it stands; when read after OK, it holds the validated
				// number.
				option.TabWidth = Int32.Parse( _TabWidthEdit.Text );
				return option;
			}
		}
		#endregion

		#region Accessibility
		protected override void InstallBraillers()
		{
			// Each brailler is initialized before any control is added to it.
			_ControlBrailler.Init();
			_ComboBoxBrailler.Init();
			_TextBoxBrailler.Init();
			_ControlBrailler.Add( _UseAzukiCheck );
			_ControlBrailler.Add( _SmartHomeCheck );
			_ComboBoxBrailler.Add( _AutoIndentCombo );
			foreach( CheckBox check in _AzukiChecks )
				_ControlBrailler.Add( check );
			_TextBoxBrailler.Add( _TabWidthEdit );
			_ControlBrailler.Add( _OkButton );
			_ControlBrailler.Add( _CancelButton );
		}

		protected override void InstallReaders()
		{
			_CheckBoxReader.Add( _UseAzukiCheck );
			_CheckBoxReader.Add( _SmartHomeCheck );
			_ComboBoxReader.Add( _AutoIndentCombo );
			foreach( CheckBox check in _AzukiChecks )
				_CheckBoxReader.Add( check );
			_TextBoxReader.Add( _TabWidthEdit );
		}

		protected override void UninstallBraillers()
		{
			// Disposes the three braillers that InstallBraillers filled.
			_ControlBrailler.Dispose();
			_ComboBoxBrailler.Dispose();
			_TextBoxBrailler.Dispose();
		}

		protected override void UninstallReaders()
		{
			_CheckBoxReader.Dispose();
			_ComboBoxReader.Dispose();
			_TextBoxReader.Dispose();
		}
		#endregion
	}
}
