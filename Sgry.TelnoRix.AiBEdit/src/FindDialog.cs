/*
 * Asks for the text to find and the direction. The condition passed in is kept by reference, and
 * only the OK click writes the typed text into it, so the caller's object changes in place. The
 * backward choice is not stored; the caller reads it through FindBackward.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Asks for the text to find and the direction. OK stores the typed text into the
	/// condition; Cancel leaves the condition as it was.
	/// </summary>
	internal class FindDialog : AiBDialogBase
	{
		/// <summary>
		/// The caller's own object, not a copy.
		/// </summary>
		FindCondition	_Condition;
		Label		_PatternLabel;
		TextBox		_PatternEdit;
		CheckBox	_BackwardCheck;
		Button		_OkButton;
		Button		_CancelButton;

		ControlBrailler	_ControlBrailler = new ControlBrailler();
		TextBoxBrailler	_TextBoxBrailler = new TextBoxBrailler();
		TextBoxReader	_TextBoxReader = new TextBoxReader();
		CheckBoxReader	_CheckBoxReader = new CheckBoxReader();

		/// <summary>
		/// Makes the dialog showing the condition's pattern.
		/// </summary>
		public FindDialog( ref FindCondition cond )
		{
			InitializeComponent();
			AppLogic.Localizer.Localize( this );
			Font = SystemInformation.MenuFont;

			_Condition = cond;
			_PatternEdit.Text = cond.Pattern;
			// Selected so that typing replaces the previous pattern.
			_PatternEdit.SelectAll();
		}

		/// <summary>
		/// Gets whether the user chose to find backward.
		/// </summary>
		public bool FindBackward
		{
			get{ return _BackwardCheck.Checked; }
		}

		/// <summary>
		/// Runs on the OK click, and Enter through AcceptButton clicks it too. Empty text is stored
		/// as it is.
		/// </summary>
		void _OkButton_Click( object sender, EventArgs e )
		{
			_Condition.Pattern = _PatternEdit.Text;
		}

		#region Accessibility
		protected override void InstallBraillers()
		{
			_ControlBrailler.Init();
			_TextBoxBrailler.Init();
			_TextBoxBrailler.Add( _PatternEdit );
			_ControlBrailler.Add( _BackwardCheck );
			_ControlBrailler.Add( _OkButton );
			_ControlBrailler.Add( _CancelButton );
		}

		/// <summary>
		/// Only the text box and the check box get readers; the buttons get braille only.
		/// </summary>
		protected override void InstallReaders()
		{
			_TextBoxReader.Add( _PatternEdit );
			_CheckBoxReader.Add( _BackwardCheck );
		}

		protected override void UninstallBraillers()
		{
			_ControlBrailler.Dispose();
			_TextBoxBrailler.Dispose();
		}

		protected override void UninstallReaders()
		{
			_TextBoxReader.Dispose();
			_CheckBoxReader.Dispose();
		}
		#endregion

		#region Init
		/// <summary>
		/// Builds the controls and wires OK's Click to _OkButton_Click. The buttons' DialogResult
		/// values close the dialog.
		/// </summary>
		private void InitializeComponent()
		{
			this._PatternLabel = new Label();
			this._PatternEdit = new TextBox();
			this._BackwardCheck = new CheckBox();
			this._OkButton = new Button();
			this._CancelButton = new Button();
			this.SuspendLayout();
			//
			// _PatternLabel
			//
			this._PatternLabel.Location = new Point( 12, 15 );
			this._PatternLabel.Name = "_PatternLabel";
			this._PatternLabel.Size = new Size( 90, 19 );
			this._PatternLabel.TabIndex = 0;
			this._PatternLabel.Text = "Find &what";
			//
			// _PatternEdit
			//
			this._PatternEdit.Location = new Point( 108, 12 );
			this._PatternEdit.Name = "_PatternEdit";
			this._PatternEdit.Size = new Size( 280, 19 );
			this._PatternEdit.TabIndex = 1;
			//
			// _BackwardCheck
			//
			this._BackwardCheck.Location = new Point( 108, 40 );
			this._BackwardCheck.Name = "_BackwardCheck";
			this._BackwardCheck.Size = new Size( 200, 20 );
			this._BackwardCheck.TabIndex = 2;
			this._BackwardCheck.Text = "Find &backward";
			//
			// _OkButton
			//
			this._OkButton.DialogResult = DialogResult.OK;
			this._OkButton.Location = new Point( 204, 72 );
			this._OkButton.Name = "_OkButton";
			this._OkButton.Size = new Size( 84, 24 );
			this._OkButton.TabIndex = 3;
			this._OkButton.Text = "OK";
			this._OkButton.Click += new EventHandler( this._OkButton_Click );
			//
			// _CancelButton
			//
			this._CancelButton.DialogResult = DialogResult.Cancel;
			this._CancelButton.Location = new Point( 304, 72 );
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Size = new Size( 84, 24 );
			this._CancelButton.TabIndex = 4;
			this._CancelButton.Text = "Cancel";
			//
			// FindDialog
			//
			this.AcceptButton = this._OkButton;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new Size( 400, 108 );
			this.Controls.Add( this._PatternLabel );
			this.Controls.Add( this._PatternEdit );
			this.Controls.Add( this._BackwardCheck );
			this.Controls.Add( this._OkButton );
			this.Controls.Add( this._CancelButton );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Find";
			this.ResumeLayout( false );
		}
		#endregion
	}
}
