/*
 * Shows one BrlCvtParam in text boxes, a checkbox and three combos, and reads it back. The
 * ConversionParam setter fills the controls through SetConversionParam, and the getter rebuilds a
 * value from the defaults through GetConversionParam. The OK button range-checks the three numeric
 * fields first. A failing field gets focus and a warning box, and the dialog stays open; otherwise
 * it closes with DialogResult.OK. The Install and Uninstall overrides register the input controls
 * with brailler and reader helpers and later dispose those helpers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Sgry.Azuki;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Edits one BrlCvtParam: line width, page length, page numbering and character types for the
	/// chosen export format.
	/// </summary>
	class ExportFileOptionDialog : AiBDialogBase
	{
		private	IContainer		components;
		private	Label			_CplLabel;
		private	TextBox			_CplEdit;
		private	Label			_LppLabel;
		private	Button			_OkButton;
		private	Button			_CancelButton;
		private	TextBox			_LppEdit;
		private	GroupBox		_PageNumGroup;
		private	TextBox			_FirstPageNumEdit;
		private	Label			_FirstPageNumLabel;
		private	ComboBox		_EnglishCharTypeCombo;
		private	Label			_EnglishCharTypeLabel;
		private	ComboBox		_JapaneseCharTypeCombo;
		private	Label			_JapaneseCharTypeLabel;
		private	ComboBox		_DispCharTypeCombo;
		private	Label			_DispCharTypeLabel;
		private	CheckBox		_UsePageNumCheck;
		private	GroupBox		_CharTypeGroup;

		/// <summary>
		/// These helpers live as long as the dialog. The Install overrides give them controls, and
		/// the Uninstall overrides dispose them.
		/// </summary>
		private	ControlBrailler		_ControlBrailler = new ControlBrailler();
		private	TextBoxBrailler		_TextBoxBrailler = new TextBoxBrailler();
		private	ComboBoxBrailler	_ComboBoxBrailler = new ComboBoxBrailler();
		private	TextBoxReader		_TextBoxReader = new TextBoxReader();
		private	CheckBoxReader		_CheckBoxReader = new CheckBoxReader();
		private	ComboBoxReader		_ComboBoxReader = new ComboBoxReader();

		private	string			_Text = "Conversion option";
		/// <summary>
		/// Filled by string.Format with the label text without its mnemonic, then the minimum, then
		/// the maximum.
		/// </summary>
		private	string			_Msg_MustBeInteger = "{0} must be between {1} and {2}.";

		public ExportFileOptionDialog()
		{
			InitializeComponent();

			// localize all controls in this dialog
			AppLogic.Localizer.Localize( this );

			// set static strings
			Text = _Text;

			// setup for operation
			Font = SystemInformation.MenuFont;
			// The anonymous delegate ignores sender and arguments. It only re-syncs the first-page
			// field.
			_UsePageNumCheck.CheckedChanged += delegate { UpdateControlAvailability(); };
			// Called once here so the first-page field starts in step with the checkbox before the
			// user changes it.
			UpdateControlAvailability();
		}

		/// <summary>
		/// Reading can show an error box when a field does not parse, and it still returns a value.
		/// </summary>
		public BrlCvtParam ConversionParam
		{
			get{ return this.GetConversionParam(); }
			set{ this.SetConversionParam( value ); }
		}

		/// <summary>
		/// Write-only. It changes only whether the display-type controls are enabled, not their
		/// selection.
		/// </summary>
		public FileFormat FileFormat
		{
			set
			{
				// Only Braille Star 3 uses the display character type, so the control is disabled
				// for every other format.
				if( value == FileFormat.SbStar3 )
				{
					_DispCharTypeLabel.Enabled = _DispCharTypeCombo.Enabled = true;
				}
				else
				{
					_DispCharTypeLabel.Enabled = _DispCharTypeCombo.Enabled = false;
				}
			}
		}

		private BrlCvtParam GetConversionParam( )
		{
			// Starts from the defaults, so any field not set before a parse failure keeps its
			// default value.
			BrlCvtParam param = BrlCvtParam.Default;

			try
			{
				// A FormatException here skips every later assignment. For example, an empty
				// lines-per-page field leaves maxLine, usePageNum, startPageNum and all three
				// character types at their defaults.
				param.maxColumn = int.Parse( _CplEdit.Text );
				param.maxLine = int.Parse( _LppEdit.Text );

				// Stored as an int flag, 1 or 0, not a bool.
				param.usePageNum = _UsePageNumCheck.Checked ? 1 : 0;
				// Parsed even when page numbering is off, so this field must still hold an
				// integer.
				param.startPageNum = int.Parse( _FirstPageNumEdit.Text );

				// Combo positions do not follow enum order: position 0 is JohoNatural and 3 is Grade1.
				// Keep this in sync with SetConversionParam and the combo items.
				switch( _EnglishCharTypeCombo.SelectedIndex )
				{
				case 1:		param.alnumCharType = AlnumCharType.JohoSmall;		break;
				case 2:		param.alnumCharType = AlnumCharType.JohoLarge;	break;
				case 3:		param.alnumCharType = AlnumCharType.Grade1;	break;
				case 4:		param.alnumCharType = AlnumCharType.Grade2;	break;
				case 5:		param.alnumCharType = AlnumCharType.NABCC;	break;
				default:	param.alnumCharType = AlnumCharType.JohoNatural;	break;
				}
				// These two combos are cast straight to the enums, so item order must match the
				// enum values.
				param.jaCharType = (JaCharType) _JapaneseCharTypeCombo.SelectedIndex;
				// Read even when the combo is disabled for a non-Star 3 format, so the stored
				// selection is still returned.
				param.tenjiMode = (TenjiMode) _DispCharTypeCombo.SelectedIndex;
			}
			catch( FormatException ex )
			{
				// The message is shown, then control falls through and returns the partly filled
				// param.
				NbsMessageBox.Show( this,
									ex.Message,
									MessageBoxButtons.OK,
									MessageBoxIcon.Error );
			}
			return param;
		}

		private void SetConversionParam( BrlCvtParam value )
		{
			_CplEdit.Text = value.maxColumn.ToString();
			_LppEdit.Text = value.maxLine.ToString();
			// Setting Checked can raise CheckedChanged, which enables or disables the first-page
			// field to match.
			_UsePageNumCheck.Checked = (value.usePageNum != 0);
			_FirstPageNumEdit.Text = value.startPageNum.ToString();
			switch( value.alnumCharType )
			{
			case AlnumCharType.JohoSmall:		_EnglishCharTypeCombo.SelectedIndex = 1;	break;
			case AlnumCharType.JohoLarge:	_EnglishCharTypeCombo.SelectedIndex = 2;	break;
			case AlnumCharType.Grade1:	_EnglishCharTypeCombo.SelectedIndex = 3;	break;
			case AlnumCharType.Grade2:	_EnglishCharTypeCombo.SelectedIndex = 4;	break;
			case AlnumCharType.NABCC:	_EnglishCharTypeCombo.SelectedIndex = 5;	break;
			// Unlisted values, JohoNatural included, select position 0.
			default: /* JohoNatural */			_EnglishCharTypeCombo.SelectedIndex = 0;	break;
			}
			// The index is the enum value itself. A value with no matching combo item makes
			// SelectedIndex throw ArgumentOutOfRangeException.
			_JapaneseCharTypeCombo.SelectedIndex = (int) value.jaCharType;
			_DispCharTypeCombo.SelectedIndex = (int) value.tenjiMode;
		}

		/// <summary>
		/// Each brailler is initialised, then given its controls. The checkbox and both buttons go
		/// to the generic control brailler, not a type-specific one.
		/// </summary>
		protected override void InstallBraillers()
		{
			_ControlBrailler.Init();
			_TextBoxBrailler.Init();
			_ComboBoxBrailler.Init();

			_TextBoxBrailler.Add( _CplEdit );
			_TextBoxBrailler.Add( _LppEdit );

			_ControlBrailler.Add( _UsePageNumCheck );
			_TextBoxBrailler.Add( _FirstPageNumEdit );

			_ComboBoxBrailler.Add( _EnglishCharTypeCombo );
			_ComboBoxBrailler.Add( _JapaneseCharTypeCombo );
			_ComboBoxBrailler.Add( _DispCharTypeCombo );

			_ControlBrailler.Add( _OkButton );
			_ControlBrailler.Add( _CancelButton );
		}

		/// <summary>
		/// The readers get no Init call here, and the buttons are not registered with any reader.
		/// </summary>
		protected override void InstallReaders()
		{
			_TextBoxReader.Add( _CplEdit );
			_TextBoxReader.Add( _LppEdit );

			_CheckBoxReader.Add( _UsePageNumCheck );
			_TextBoxReader.Add( _FirstPageNumEdit );

			_ComboBoxReader.Add( _EnglishCharTypeCombo );
			_ComboBoxReader.Add( _JapaneseCharTypeCombo );
			_ComboBoxReader.Add( _DispCharTypeCombo );
		}

		protected override void UninstallBraillers()
		{
			_ControlBrailler.Dispose();
			_TextBoxBrailler.Dispose();
			_ComboBoxBrailler.Dispose();
		}

		protected override void UninstallReaders()
		{
			_TextBoxReader.Dispose();
			_CheckBoxReader.Dispose();
			_ComboBoxReader.Dispose();
		}

		#region Event Handlers
		private void _OkButton_Click( object sender, EventArgs e)
		{
			// Validation keeps the dialog open, with focus on the bad field, until every number is
			// in range.
			if( !IsValidInput() )
				return;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void _FoldingLineNumbersEdit_GotFocus( object sender, EventArgs e)
		{
			((TextBox)sender).SelectAll();
		}
		#endregion

		private void UpdateControlAvailability()
		{
			_FirstPageNumEdit.Enabled =	_UsePageNumCheck.Checked;
		}

		/// <summary>
		/// The checks run top to bottom and the first failure throws, so only one message appears
		/// per click. Later fields are not checked until the earlier ones pass.
		/// </summary>
		private bool IsValidInput()
		{
			try
			{
				// Same ranges as the NumTextBox limits in InitializeComponent; change both
				// together.
				ValidateInput_Int( _CplEdit, _CplLabel, 15, 45 );
				ValidateInput_Int( _LppEdit, _LppLabel, 4, 64 );
				ValidateInput_Int( _FirstPageNumEdit, _FirstPageNumLabel, 1, 10000 );
				return true;
			}
			catch( Exception ex )
			{
				MessageBoxIcon icon;
				// Range errors raised by ValidateInput_Int arrive as ApplicationException and get
				// a warning icon; anything else counts as an error.
				if( ex is ApplicationException )
					icon = MessageBoxIcon.Warning;
				else
					icon = MessageBoxIcon.Error;

				NbsMessageBox.Show( this,
									ex.Message,
									MessageBoxButtons.OK,
									icon );
				return false;
			}
		}

		#region Validation Utl
		/// <summary>
		/// Returns normally only when the text parses and min &lt;= value &lt;= max, inclusive at
		/// both ends. For example, 15 and 45 both pass against 15..45.
		/// </summary>
		private	void ValidateInput_Int(
					Control	target,
					Label	label,
					int		min,
					int		max )
		{
			int input_value;
			bool result = int.TryParse( target.Text, out input_value );
			// Fails on empty or non-numeric text as well as out-of-range values. For example, "50"
			// against 15..45 fails.
			if( !result || input_value < min || max < input_value )
			{
				// Focus moves to the bad field before the exception is thrown, so after the
				// message box closes the user is back on that field.
				target.Focus();
				if( target is TextBox )
					((TextBox)target).SelectAll();
				// Strips the mnemonic so the message shows "Characters per line" rather than
				// "&Characters per line".
				string text = string.Format( _Msg_MustBeInteger,
											 Utl.RemoveMnemonic(label.Text),
											 min,
											 max );
				throw new ApplicationException( text );
			}
		}
		#endregion

		#region Init/Dispose
		/// <summary>
		/// Releases the designer container, if one exists, and then lets the base class dispose the
		/// form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The combo item orders set here must match the mappings in GetConversionParam and
		/// SetConversionParam. OK and Cancel set CausesValidation to false, so focus-change
		/// validation does not run when they are pressed.
		/// </summary>
		private void InitializeComponent()
		{
			this._CplLabel = new Label();
			this._CplEdit = new NumTextBox( 15, 32, 45 );
			this._LppLabel = new Label();
			this._LppEdit = new NumTextBox( 4, 18, 64 );
			this._PageNumGroup = new GroupBox();
			this._UsePageNumCheck = new CheckBox();
			this._FirstPageNumLabel = new Label();
			this._FirstPageNumEdit = new NumTextBox( 1, 1, 10000 );
			this._CharTypeGroup = new GroupBox();
			this._EnglishCharTypeLabel = new Label();
			this._EnglishCharTypeCombo = new ComboBox();
			this._JapaneseCharTypeLabel = new Label();
			this._JapaneseCharTypeCombo = new ComboBox();
			this._DispCharTypeLabel = new Label();
			this._DispCharTypeCombo = new ComboBox();
			this._OkButton = new Button();
			this._CancelButton = new Button();
			this._PageNumGroup.SuspendLayout();
			this._CharTypeGroup.SuspendLayout();
			this.SuspendLayout();
			//
			// _CplLabel
			//
			this._CplLabel.Location = new Point( 12, 9 );
			this._CplLabel.Name = "_CplLabel";
			this._CplLabel.Size = new Size( 161, 19 );
			this._CplLabel.TabIndex = 0;
			this._CplLabel.Text = "&Characters per line";
			//
			// _CplEdit
			//
			this._CplEdit.Location = new Point( 189, 6 );
			this._CplEdit.MaxLength = 2;
			this._CplEdit.Name = "_CplEdit";
			this._CplEdit.Size = new Size( 208, 19 );
			this._CplEdit.TabIndex = 1;
			//
			// _LppLabel
			//
			this._LppLabel.Location = new Point( 12, 34 );
			this._LppLabel.Name = "_LppLabel";
			this._LppLabel.Size = new Size( 161, 19 );
			this._LppLabel.TabIndex = 2;
			this._LppLabel.Text = "&Lines per page";
			//
			// _LppEdit
			//
			this._LppEdit.Location = new Point( 189, 31 );
			this._LppEdit.Name = "_LppEdit";
			this._LppEdit.Size = new Size( 208, 19 );
			this._LppEdit.TabIndex = 3;
			//
			// _PageNumGroup
			//
			this._PageNumGroup.Controls.Add( this._UsePageNumCheck );
			this._PageNumGroup.Controls.Add( this._FirstPageNumLabel );
			this._PageNumGroup.Controls.Add( this._FirstPageNumEdit );
			this._PageNumGroup.Location = new Point( 12, 56 );
			this._PageNumGroup.Name = "_PageNumGroup";
			this._PageNumGroup.Size = new Size( 385, 72 );
			this._PageNumGroup.TabIndex = 4;
			this._PageNumGroup.TabStop = false;
			this._PageNumGroup.Text = "Page number";
			//
			// _UsePageNumCheck
			//
			this._UsePageNumCheck.Location = new Point( 13, 18 );
			this._UsePageNumCheck.Name = "_UsePageNumCheck";
			this._UsePageNumCheck.Size = new Size( 189, 20 );
			this._UsePageNumCheck.TabIndex = 0;
			this._UsePageNumCheck.Text = "Use &Page Number";
			this._UsePageNumCheck.UseVisualStyleBackColor = true;
			//
			// _FirstPageNumLabel
			//
			this._FirstPageNumLabel.Location = new Point( 28, 44 );
			this._FirstPageNumLabel.Name = "_FirstPageNumLabel";
			this._FirstPageNumLabel.Size = new Size( 133, 19 );
			this._FirstPageNumLabel.TabIndex = 1;
			this._FirstPageNumLabel.Text = "First page &number";
			//
			// _FirstPageNumEdit
			//
			this._FirstPageNumEdit.Location = new Point( 177, 41 );
			this._FirstPageNumEdit.Name = "_FirstPageNumEdit";
			this._FirstPageNumEdit.Size = new Size( 193, 19 );
			this._FirstPageNumEdit.TabIndex = 2;
			//
			// _CharTypeGroup
			//
			this._CharTypeGroup.Controls.Add( this._EnglishCharTypeLabel );
			this._CharTypeGroup.Controls.Add( this._EnglishCharTypeCombo );
			this._CharTypeGroup.Controls.Add( this._JapaneseCharTypeLabel );
			this._CharTypeGroup.Controls.Add( this._JapaneseCharTypeCombo );
			this._CharTypeGroup.Controls.Add( this._DispCharTypeLabel );
			this._CharTypeGroup.Controls.Add( this._DispCharTypeCombo );
			this._CharTypeGroup.Location = new Point( 12, 134 );
			this._CharTypeGroup.Name = "_CharTypeGroup";
			this._CharTypeGroup.Size = new Size( 385, 104 );
			this._CharTypeGroup.TabIndex = 6;
			this._CharTypeGroup.TabStop = false;
			this._CharTypeGroup.Text = "Character types";
			//
			// _EnglishCharTypeLabel
			//
			this._EnglishCharTypeLabel.Location = new Point( 9, 21 );
			this._EnglishCharTypeLabel.Name = "_EnglishCharTypeLabel";
			this._EnglishCharTypeLabel.Size = new Size( 158, 19 );
			this._EnglishCharTypeLabel.TabIndex = 0;
			this._EnglishCharTypeLabel.Text = "&English characters";
			//
			// _EnglishCharTypeCombo
			//
			this._EnglishCharTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this._EnglishCharTypeCombo.Items.AddRange( new object[] {
				"Natural (Jouhou)",
				"Komoji (Jouhou)",
				"Ohmoji (Jouhou)",
				"Grade 1",
				"Grade 2",
				"NABCC"
			});
			this._EnglishCharTypeCombo.Location = new Point( 175, 18 );
			this._EnglishCharTypeCombo.Name = "_EnglishCharTypeCombo";
			this._EnglishCharTypeCombo.Size = new Size( 193, 20 );
			this._EnglishCharTypeCombo.TabIndex = 1;
			//
			// _JapaneseCharTypeLabel
			//
			this._JapaneseCharTypeLabel.Location = new Point( 9, 47 );
			this._JapaneseCharTypeLabel.Name = "_JapaneseCharTypeLabel";
			this._JapaneseCharTypeLabel.Size = new Size( 158, 19 );
			this._JapaneseCharTypeLabel.TabIndex = 2;
			this._JapaneseCharTypeLabel.Text = "&Japanese characters";
			//
			// _JapaneseCharTypeCombo
			//
			this._JapaneseCharTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this._JapaneseCharTypeCombo.Items.AddRange( new object[] {
				"Kana",
				"Six-dotted Kanji"
			});
			this._JapaneseCharTypeCombo.Location = new Point( 175, 44 );
			this._JapaneseCharTypeCombo.Name = "_JapaneseCharTypeCombo";
			this._JapaneseCharTypeCombo.Size = new Size( 193, 20 );
			this._JapaneseCharTypeCombo.TabIndex = 3;
			//
			// _DispCharTypeLabel
			//
			this._DispCharTypeLabel.Location = new Point( 9, 73 );
			this._DispCharTypeLabel.Name = "_DispCharTypeLabel";
			this._DispCharTypeLabel.Size = new Size( 158, 19 );
			this._DispCharTypeLabel.TabIndex = 6;
			this._DispCharTypeLabel.Text = "&Display character type";
			//
			// _DispCharTypeCombo
			//
			this._DispCharTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this._DispCharTypeCombo.FormattingEnabled = true;
			this._DispCharTypeCombo.Items.AddRange( new object[] {
				"Braille",
				"Kana+Braille",
				"Kana"
			});
			this._DispCharTypeCombo.Location = new Point( 175, 70 );
			this._DispCharTypeCombo.Name = "_DispCharTypeCombo";
			this._DispCharTypeCombo.Size = new Size( 193, 20 );
			this._DispCharTypeCombo.TabIndex = 7;
			//
			// _OkButton
			//
			this._OkButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this._OkButton.Location = new Point( 213, 249 );
			this._OkButton.Name = "_OkButton";
			this._OkButton.Size = new Size( 84, 24 );
			this._OkButton.TabIndex = 7;
			this._OkButton.Text = "OK";
			this._OkButton.UseVisualStyleBackColor = true;
			this._OkButton.CausesValidation = false;
			this._OkButton.Click += new EventHandler( this._OkButton_Click );
			//
			// _CancelButton
			//
			this._CancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this._CancelButton.DialogResult = DialogResult.Cancel;
			this._CancelButton.Location = new Point( 313, 249 );
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Size = new Size( 84, 24 );
			this._CancelButton.TabIndex = 8;
			this._CancelButton.Text = "Cancel";
			this._CancelButton.UseVisualStyleBackColor = true;
			this._CancelButton.CausesValidation = false;
			//
			// ExportFileOptionDialog
			//
			this.AcceptButton = this._OkButton;
			this.AutoScaleDimensions = new SizeF( 6F, 12F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new Size( 409, 287 );
			this.Controls.Add( this._CplLabel );
			this.Controls.Add( this._CplEdit );
			this.Controls.Add( this._LppLabel );
			this.Controls.Add( this._LppEdit );
			this.Controls.Add( this._PageNumGroup );
			this.Controls.Add( this._CharTypeGroup );
			this.Controls.Add( this._OkButton );
			this.Controls.Add( this._CancelButton );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportFileOptionDialog";
			this._PageNumGroup.ResumeLayout( false );
			this._PageNumGroup.PerformLayout();
			this._CharTypeGroup.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout();
		}
		#endregion

		#region Utilities
		class Utl
		{
			/// <summary>
			/// Returns the text with the mnemonic marker removed, or the text unchanged when it has
			/// none.
			/// </summary>
			public static string RemoveMnemonic( string text )
			{
				string label, mnemonic;
				ParseMnemonic( text, out label, out mnemonic );
				return label;
			}

			/// <summary>
			/// Tries the trailing "(&amp;X)" form first, then the first embedded "&amp;X". The
			/// label and mnemonic are returned through out parameters.
			/// </summary>
			public static void ParseMnemonic( string text, out string label, out string mnemonic )
			{
				// mnemonic written after the label, like "Save(&S)"
				Match match = Regex.Match( text, @"\(&(.)\)$" );
				if( match.Success )
				{
					// Removes the four-character "(&X)" suffix, so "Save(&S)" becomes "Save" and
					// the mnemonic is "S".
					label = text.Substring( 0, text.Length - 4 );
					mnemonic = match.Groups[1].ToString();
					return;
				}

				// mnemonic embedded in the label, like "&Save"
				match = Regex.Match( text, "&([^&])" );
				if( match.Success )
				{
					int ampIndex = match.Index;
					// Drops only the ampersand and keeps the mnemonic character, so "&Lines per
					// page" becomes "Lines per page".
					label = text.Substring( 0, ampIndex ) + text.Substring( ampIndex + 1 );
					mnemonic = match.Groups[1].ToString();
					return;
				}

				// No marker found: the label is the input text and the mnemonic is null.
				label = text;
				mnemonic = null;
			}
		}
		#endregion
	}
}
