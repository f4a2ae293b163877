/*
 * Edits a BrailleConfig without changing the object passed in. The constructor loads each field
 * into its control; the OK handler validates, builds a fresh BrailleConfig from the controls and
 * stores it, so the BrailleConfig property returns the original after Cancel and the new object
 * after OK. Combo positions turn into enum values by casting for Japanese coding and cursor mode,
 * and through the _EnglishCodings table for English coding. Braillers for all inputs and buttons
 * are registered in InstallBraillers and disposed in UninstallBraillers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Edits a BrailleConfig: how text is shown on the braille display.
	/// </summary>
	public class BrailleConfigForm : AiBDialogBase
	{
		// English codings in the order of the combo's items
		static readonly EnglishCoding[] _EnglishCodings = {
			EnglishCoding.Grade1, EnglishCoding.Grade2, EnglishCoding.NABCC,
			EnglishCoding.JouhouNatural, EnglishCoding.JouhouKomoji, EnglishCoding.JouhouOhmoji
		};

		/// <summary>
		/// The passed-in config until OK replaces it with the edited copy.
		/// </summary>
		BrailleConfig _BrailleConfig;
		Localizer _Localizer = new Localizer();
		ControlBrailler _ControlBrailler = new ControlBrailler();
		TextBoxBrailler _TextBoxBrailler = new TextBoxBrailler();
		ComboBoxBrailler _ComboBoxBrailler = new ComboBoxBrailler();

		private Label _JapaneseCodingLabel;
		private ComboBox _JapaneseCodingCombo;
		private Label _EnglishCodingLabel;
		private ComboBox _EnglishCodingCombo;
		private CheckBox _TenyakuModeCheck;
		private Label _TenyakuMaxWidthLabel;
		private NumTextBox _TenyakuMaxWidthEdit;
		private Label _TabWidthLabel;
		private NumTextBox _TabWidthEdit;
		private Label _CursorModeLabel;
		private ComboBox _CursorModeCombo;
		private Label _StatusWidthLabel;
		private ComboBox _StatusWidthCombo;
		private Button _OkButton;
		private Button _CancelButton;

		/// <summary>
		/// Creates a form showing the given settings; the object itself is not changed.
		/// </summary>
		public BrailleConfigForm( BrailleConfig config )
		{
			InitializeComponent();
			_Localizer.LoadResourceFile( "CommonUtl" );
			_Localizer.Localize( this );
			_BrailleConfig = config;

			// Japanese codings and cursor modes are listed in the order of their values
			_JapaneseCodingCombo.SelectedIndex = (int)config.JapaneseCoding;
			// Found through the table because the item order need not follow the enum values; for
			// NABCC the lookup gives 2.
			_EnglishCodingCombo.SelectedIndex = Array.IndexOf( _EnglishCodings, config.EnglishCoding );
			_TenyakuModeCheck.Checked = config.IsTenyakuMode;
			_TenyakuMaxWidthEdit.Text = config.TenyakuMaxWidth.ToString();
			_TabWidthEdit.Text = config.TabWidth.ToString();
			_CursorModeCombo.SelectedIndex = (int)config.CursorMode;
			// the engine takes any negative width as -5 and any positive one as 5
			_StatusWidthCombo.SelectedItem = Math.Sign( config.StatusWidth ) * 5;
		}

		/// <summary>
		/// Gets the settings: the given ones, or after OK a new object of the edited ones.
		/// </summary>
		public BrailleConfig BrailleConfig
		{
			get{ return _BrailleConfig; }
		}

		void _OkButton_Click( object sender, EventArgs e )
		{
			// a number box out of its range keeps the form open
			if( ValidateChildren() == false )
				return;

			// A new object, so whoever still holds the passed-in config sees no change.
			BrailleConfig config = new BrailleConfig();
			config.JapaneseCoding = (JapaneseCoding)_JapaneseCodingCombo.SelectedIndex;
			config.EnglishCoding = _EnglishCodings[_EnglishCodingCombo.SelectedIndex];
			config.IsTenyakuMode = _TenyakuModeCheck.Checked;
			config.TenyakuMaxWidth = int.Parse( _TenyakuMaxWidthEdit.Text );
			config.TabWidth = int.Parse( _TabWidthEdit.Text );
			config.CursorMode = (CursorMode)_CursorModeCombo.SelectedIndex;
			// The items are boxed ints 0, 5 and -5, so the cast unboxes; picking the third item
			// stores -5.
			config.StatusWidth = (int)_StatusWidthCombo.SelectedItem;
			_BrailleConfig = config;
			// OK has no DialogResult of its own, so only this line closes the form, and a failed
			// check above leaves it open.
			DialogResult = DialogResult.OK;
		}

		#region Accessibility
		protected override void InstallBraillers()
		{
			_ControlBrailler.Init();
			_TextBoxBrailler.Init();
			_ComboBoxBrailler.Init();

			_ComboBoxBrailler.Add( _JapaneseCodingCombo );
			_ComboBoxBrailler.Add( _EnglishCodingCombo );
			_ControlBrailler.Add( _TenyakuModeCheck );
			_TextBoxBrailler.Add( _TenyakuMaxWidthEdit );
			_TextBoxBrailler.Add( _TabWidthEdit );
			_ComboBoxBrailler.Add( _CursorModeCombo );
			_ComboBoxBrailler.Add( _StatusWidthCombo );
			_ControlBrailler.Add( _OkButton );
			_ControlBrailler.Add( _CancelButton );
		}

		protected override void UninstallBraillers()
		{
			_ControlBrailler.Dispose();
			_TextBoxBrailler.Dispose();
			_ComboBoxBrailler.Dispose();
		}
		#endregion

		#region Designer
		private void InitializeComponent()
		{
			this._JapaneseCodingLabel = new Label();
			this._JapaneseCodingCombo = new ComboBox();
			this._EnglishCodingLabel = new Label();
			this._EnglishCodingCombo = new ComboBox();
			this._TenyakuModeCheck = new CheckBox();
			this._TenyakuMaxWidthLabel = new Label();
			this._TenyakuMaxWidthEdit = new NumTextBox( 1, 32, 64 );
			this._TabWidthLabel = new Label();
			this._TabWidthEdit = new NumTextBox( 1, 8, 16 );
			this._CursorModeLabel = new Label();
			this._CursorModeCombo = new ComboBox();
			this._StatusWidthLabel = new Label();
			this._StatusWidthCombo = new ComboBox();
			this._OkButton = new Button();
			this._CancelButton = new Button();
			this.SuspendLayout();
			//
			// _JapaneseCodingLabel
			//
			this._JapaneseCodingLabel.Location = new Point( 12, 15 );
			this._JapaneseCodingLabel.Name = "_JapaneseCodingLabel";
			this._JapaneseCodingLabel.Size = new Size( 150, 19 );
			this._JapaneseCodingLabel.TabIndex = 0;
			this._JapaneseCodingLabel.Text = "&Japanese coding";
			//
			// _JapaneseCodingCombo
			//
			this._JapaneseCodingCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this._JapaneseCodingCombo.Items.AddRange( new object[] {
				"Kana", "Kantenji", "Six-dotted Kanji", "Detailed" } );
			this._JapaneseCodingCombo.Location = new Point( 168, 12 );
			this._JapaneseCodingCombo.Name = "_JapaneseCodingCombo";
			this._JapaneseCodingCombo.Size = new Size( 160, 20 );
			this._JapaneseCodingCombo.TabIndex = 1;
			//
			// _EnglishCodingLabel
			//
			this._EnglishCodingLabel.Location = new Point( 12, 41 );
			this._EnglishCodingLabel.Name = "_EnglishCodingLabel";
			this._EnglishCodingLabel.Size = new Size( 150, 19 );
			this._EnglishCodingLabel.TabIndex = 2;
			this._EnglishCodingLabel.Text = "&English coding";
			//
			// _EnglishCodingCombo
			//
			this._EnglishCodingCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this._EnglishCodingCombo.Items.AddRange( new object[] {
				"Grade 1", "Grade 2", "NABCC", "Natural (Jouhou)", "Komoji (Jouhou)", "Ohmoji (Jouhou)" } );
			this._EnglishCodingCombo.Location = new Point( 168, 38 );
			this._EnglishCodingCombo.Name = "_EnglishCodingCombo";
			this._EnglishCodingCombo.Size = new Size( 160, 20 );
			this._EnglishCodingCombo.TabIndex = 3;
			//
			// _TenyakuModeCheck
			//
			this._TenyakuModeCheck.Location = new Point( 12, 64 );
			this._TenyakuModeCheck.Name = "_TenyakuModeCheck";
			this._TenyakuModeCheck.Size = new Size( 316, 20 );
			this._TenyakuModeCheck.TabIndex = 4;
			this._TenyakuModeCheck.Text = "&Tenyaku mode";
			//
			// _TenyakuMaxWidthLabel
			//
			this._TenyakuMaxWidthLabel.Location = new Point( 12, 93 );
			this._TenyakuMaxWidthLabel.Name = "_TenyakuMaxWidthLabel";
			this._TenyakuMaxWidthLabel.Size = new Size( 150, 19 );
			this._TenyakuMaxWidthLabel.TabIndex = 5;
			this._TenyakuMaxWidthLabel.Text = "Tenyaku &width";
			//
			// _TenyakuMaxWidthEdit
			//
			this._TenyakuMaxWidthEdit.Location = new Point( 168, 90 );
			this._TenyakuMaxWidthEdit.Name = "_TenyakuMaxWidthEdit";
			this._TenyakuMaxWidthEdit.Size = new Size( 160, 19 );
			this._TenyakuMaxWidthEdit.TabIndex = 6;
			//
			// _TabWidthLabel
			//
			this._TabWidthLabel.Location = new Point( 12, 119 );
			this._TabWidthLabel.Name = "_TabWidthLabel";
			this._TabWidthLabel.Size = new Size( 150, 19 );
			this._TabWidthLabel.TabIndex = 7;
			this._TabWidthLabel.Text = "T&ab width";
			//
			// _TabWidthEdit
			//
			this._TabWidthEdit.Location = new Point( 168, 116 );
			this._TabWidthEdit.Name = "_TabWidthEdit";
			this._TabWidthEdit.Size = new Size( 160, 19 );
			this._TabWidthEdit.TabIndex = 8;
			//
			// _CursorModeLabel
			//
			this._CursorModeLabel.Location = new Point( 12, 145 );
			this._CursorModeLabel.Name = "_CursorModeLabel";
			this._CursorModeLabel.Size = new Size( 150, 19 );
			this._CursorModeLabel.TabIndex = 9;
			this._CursorModeLabel.Text = "C&ursor";
			//
			// _CursorModeCombo
			//
			this._CursorModeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this._CursorModeCombo.Items.AddRange( new object[] {
				"None", "Underline", "Blink" } );
			this._CursorModeCombo.Location = new Point( 168, 142 );
			this._CursorModeCombo.Name = "_CursorModeCombo";
			this._CursorModeCombo.Size = new Size( 160, 20 );
			this._CursorModeCombo.TabIndex = 10;
			//
			// _StatusWidthLabel
			//
			this._StatusWidthLabel.Location = new Point( 12, 171 );
			this._StatusWidthLabel.Name = "_StatusWidthLabel";
			this._StatusWidthLabel.Size = new Size( 150, 19 );
			this._StatusWidthLabel.TabIndex = 11;
			this._StatusWidthLabel.Text = "&Status width";
			//
			// _StatusWidthCombo
			//
			this._StatusWidthCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this._StatusWidthCombo.Items.AddRange( new object[] {
				0, 5, -5 } );
			this._StatusWidthCombo.Location = new Point( 168, 168 );
			this._StatusWidthCombo.Name = "_StatusWidthCombo";
			this._StatusWidthCombo.Size = new Size( 160, 20 );
			this._StatusWidthCombo.TabIndex = 12;
			//
			// _OkButton
			//
			this._OkButton.Location = new Point( 154, 202 );
			this._OkButton.Name = "_OkButton";
			this._OkButton.Size = new Size( 84, 24 );
			this._OkButton.TabIndex = 13;
			this._OkButton.Text = "OK";
			this._OkButton.Click += new EventHandler( this._OkButton_Click );
			//
			// _CancelButton
			//
			this._CancelButton.CausesValidation = false;
			this._CancelButton.DialogResult = DialogResult.Cancel;
			this._CancelButton.Location = new Point( 244, 202 );
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Size = new Size( 84, 24 );
			this._CancelButton.TabIndex = 14;
			this._CancelButton.Text = "Cancel";
			//
			// BrailleConfigForm
			//
			this.AcceptButton = this._OkButton;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new Size( 340, 238 );
			this.Controls.Add( this._JapaneseCodingLabel );
			this.Controls.Add( this._JapaneseCodingCombo );
			this.Controls.Add( this._EnglishCodingLabel );
			this.Controls.Add( this._EnglishCodingCombo );
			this.Controls.Add( this._TenyakuModeCheck );
			this.Controls.Add( this._TenyakuMaxWidthLabel );
			this.Controls.Add( this._TenyakuMaxWidthEdit );
			this.Controls.Add( this._TabWidthLabel );
			this.Controls.Add( this._TabWidthEdit );
			this.Controls.Add( this._CursorModeLabel );
			this.Controls.Add( this._CursorModeCombo );
			this.Controls.Add( this._StatusWidthLabel );
			this.Controls.Add( this._StatusWidthCombo );
			this.Controls.Add( this._OkButton );
			this.Controls.Add( this._CancelButton );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BrailleConfigForm";
			this.ShowInTaskbar = false;
			this.Text = "Braille settings";
			this.ResumeLayout( false );
		}
		#endregion
	}
}
