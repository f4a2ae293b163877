/*
 * A small modal dialog that asks for a line number. The caller sets LineNumber, shows the dialog
 * and reads LineNumber back after OK. The number box is a NumTextBox, and the OK handler forces
 * validation before closing; Cancel skips validation, so it closes even while the box holds bad
 * text. The accessibility overrides hand the box and buttons to the braille and reader helpers,
 * and dispose those helpers when uninstalled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Asks for the line number to go to. OK refuses text that is not a number of 1 or more.
	/// </summary>
	internal class GotoLineDialog : AiBDialogBase
	{
		Label		_LineLabel;
		TextBox		_LineEdit;
		Button		_OkButton;
		Button		_CancelButton;

		ControlBrailler	_ControlBrailler = new ControlBrailler();
		TextBoxBrailler	_TextBoxBrailler = new TextBoxBrailler();
		TextBoxReader	_TextBoxReader = new TextBoxReader();

		public GotoLineDialog()
		{
			InitializeComponent();
			AppLogic.Localizer.Localize( this );
			Font = SystemInformation.MenuFont;
		}

		/// <summary>
		/// Gets or sets the 1-based line number.
		/// </summary>
		public int LineNumber
		{
			// Parses the box's text as it stands; once OK has passed validation, the text is a
			// number of 1 or more.
			get{ return int.Parse( _LineEdit.Text ); }
			set
			{
				_LineEdit.Text = value.ToString();
				// Selects the whole number so that typing a new one replaces it.
				_LineEdit.SelectAll();
			}
		}

		void _OkButton_Click( object sender, EventArgs e )
		{
			// The number box refuses what is not a number in range when it is validated; Enter
			// does not move the focus out of it, so it is validated here.
			if( ValidateChildren() == false )
				return;
			DialogResult = DialogResult.OK;
		}

		#region Accessibility
		protected override void InstallBraillers()
		{
			_ControlBrailler.Init();
			_TextBoxBrailler.Init();
			_TextBoxBrailler.Add( _LineEdit );
			_ControlBrailler.Add( _OkButton );
			_ControlBrailler.Add( _CancelButton );
		}

		protected override void InstallReaders()
		{
			_TextBoxReader.Add( _LineEdit );
		}

		protected override void UninstallBraillers()
		{
			_ControlBrailler.Dispose();
			_TextBoxBrailler.Dispose();
		}

		protected override void UninstallReaders()
		{
			_TextBoxReader.Dispose();
		}
		#endregion

		#region Init
		private void InitializeComponent()
		{
			this._LineLabel = new Label();
			this._LineEdit = new NumTextBox( 1, 1, int.MaxValue );
			this._OkButton = new Button();
			this._CancelButton = new Button();
			this.SuspendLayout();
			//
			// _LineLabel
			//
			this._LineLabel.Location = new Point( 12, 15 );
			this._LineLabel.Name = "_LineLabel";
			this._LineLabel.Size = new Size( 100, 19 );
			this._LineLabel.TabIndex = 0;
			this._LineLabel.Text = "&Line number";
			//
			// _LineEdit
			//
			this._LineEdit.Location = new Point( 118, 12 );
			this._LineEdit.Name = "_LineEdit";
			this._LineEdit.Size = new Size( 150, 19 );
			this._LineEdit.TabIndex = 1;
			//
			// _OkButton
			//
			this._OkButton.Location = new Point( 84, 44 );
			this._OkButton.Name = "_OkButton";
			this._OkButton.Size = new Size( 84, 24 );
			this._OkButton.TabIndex = 2;
			this._OkButton.Text = "OK";
			this._OkButton.Click += new EventHandler( this._OkButton_Click );
			//
			// _CancelButton
			//
			this._CancelButton.CausesValidation = false;
			this._CancelButton.DialogResult = DialogResult.Cancel;
			this._CancelButton.Location = new Point( 184, 44 );
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Size = new Size( 84, 24 );
			this._CancelButton.TabIndex = 3;
			this._CancelButton.Text = "Cancel";
			//
			// GotoLineDialog
			//
			this.AcceptButton = this._OkButton;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new Size( 280, 80 );
			this.Controls.Add( this._LineLabel );
			this.Controls.Add( this._LineEdit );
			this.Controls.Add( this._OkButton );
			this.Controls.Add( this._CancelButton );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GotoLineDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Go to line";
			this.ResumeLayout( false );
		}
		#endregion
	}
}
