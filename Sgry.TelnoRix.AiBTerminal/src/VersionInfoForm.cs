/*
 * Shows the product name and version, joined by a space, in a read-only text box, with one OK
 * button serving as both AcceptButton and CancelButton so that Enter and Escape both close it.
 */
namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Sgry.TelnoRix.AT;
	using Sgry.TelnoRix.Gui;

	/// <summary>
	/// Shows the product name and version of the program.
	/// </summary>
	class VersionInfoForm : AiBDialogBase {

		#region Fields
		private TextBox _Text_Info = new TextBox();
		private Button _Button_OK = new Button();
		private ControlBrailler _ControlBrailler = new ControlBrailler();
		#endregion

		public VersionInfoForm()
		{
			InitializeComponent();
			AppLogic.Localizer.Localize( this );
			// Set after Localize, so this text is what the box keeps.
			_Text_Info.Text = Application.ProductName + " " + Application.ProductVersion;
		}

		#region Accessibility
		protected override void InstallBraillers()
		{
			_ControlBrailler.Init();
			_ControlBrailler.Add( _Text_Info );
			_ControlBrailler.Add( _Button_OK );
		}

		protected override void UninstallBraillers()
		{
			_ControlBrailler.Dispose();
		}
		#endregion

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// a read-only text box, so that screen readers and the display can read the text
			_Text_Info.Location = new Point( 12, 12 );
			_Text_Info.Name = "_Text_Info";
			_Text_Info.ReadOnly = true;
			_Text_Info.Size = new Size( 296, 24 );
			_Text_Info.TabIndex = 0;
			_Button_OK.DialogResult = DialogResult.OK;
			_Button_OK.Location = new Point( 220, 48 );
			_Button_OK.Name = "_Button_OK";
			_Button_OK.Size = new Size( 88, 26 );
			_Button_OK.TabIndex = 1;
			_Button_OK.Text = "OK";
			this.AcceptButton = _Button_OK;
			this.CancelButton = _Button_OK;
			this.ClientSize = new Size( 320, 84 );
			this.Controls.Add( _Text_Info );
			this.Controls.Add( _Button_OK );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.Name = "VersionInfoForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Version information";
			this.ResumeLayout( false );
		}
	}
}
