/*
 * Shows one option, whether resetting the caret puts it on the output line, seeded from an
 * AppConfig; the caller reads the choice back through CursorOnOutputLine once the dialog closes.
 * Nothing here writes to the config, so applying the value is left to the caller.
 */
namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Sgry.TelnoRix.AT;
	using Sgry.TelnoRix.Gui;

	/// <summary>
	/// The dialog of the terminal's options.
	/// </summary>
	class OptionDialog : AiBDialogBase {

		#region Fields
		private CheckBox _Check_CursorOnOutputLine = new CheckBox();
		private Button _Button_OK = new Button();
		private Button _Button_Cancel = new Button();
		private ControlBrailler _ControlBrailler = new ControlBrailler();
		#endregion

		/// <summary>
		/// Makes the dialog showing the options of the config.
		/// </summary>
		public OptionDialog( AppConfig config )
		{
			InitializeComponent();
			AppLogic.Localizer.Localize( this );
			_Check_CursorOnOutputLine.Checked = config.CursorOnOutputLine;
		}

		/// <summary>
		/// Gets whether resetting the caret puts it on the output line, as the user chose.
		/// </summary>
		public bool CursorOnOutputLine {
			// Reads the box as it stands, even after Cancel, so check the dialog result first.
			get { return _Check_CursorOnOutputLine.Checked; }
		}

		#region Accessibility
		protected override void InstallBraillers()
		{
			_ControlBrailler.Init();
			_ControlBrailler.Add( _Check_CursorOnOutputLine );
			_ControlBrailler.Add( _Button_OK );
			_ControlBrailler.Add( _Button_Cancel );
		}

		protected override void UninstallBraillers()
		{
			_ControlBrailler.Dispose();
		}
		#endregion

		private void InitializeComponent()
		{
			this.SuspendLayout();
			_Check_CursorOnOutputLine.Location = new Point( 12, 12 );
			_Check_CursorOnOutputLine.Name = "_Check_CursorOnOutputLine";
			_Check_CursorOnOutputLine.Size = new Size( 336, 24 );
			_Check_CursorOnOutputLine.TabIndex = 0;
			_Check_CursorOnOutputLine.Text = "Put the &cursor on the output line";
			_Button_OK.DialogResult = DialogResult.OK;
			_Button_OK.Location = new Point( 164, 48 );
			_Button_OK.Name = "_Button_OK";
			_Button_OK.Size = new Size( 88, 26 );
			_Button_OK.TabIndex = 1;
			_Button_OK.Text = "OK";
			_Button_Cancel.DialogResult = DialogResult.Cancel;
			_Button_Cancel.Location = new Point( 260, 48 );
			_Button_Cancel.Name = "_Button_Cancel";
			_Button_Cancel.Size = new Size( 88, 26 );
			_Button_Cancel.TabIndex = 2;
			_Button_Cancel.Text = "Cancel";
			this.AcceptButton = _Button_OK;
			this.CancelButton = _Button_Cancel;
			this.ClientSize = new Size( 360, 84 );
			this.Controls.Add( _Check_CursorOnOutputLine );
			this.Controls.Add( _Button_OK );
			this.Controls.Add( _Button_Cancel );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.Name = "OptionDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Options";
			this.ResumeLayout( false );
		}
	}
}
