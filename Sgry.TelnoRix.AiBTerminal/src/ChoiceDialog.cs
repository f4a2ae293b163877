/*
 * Lets the user pick one string from a list in a modal dialog: the caller assigns Choices, shows
 * the dialog, and reads SelectedChoice after it closes with OK. OK, Enter and a double click on
 * the list all end it with OK; Cancel and Escape end it with Cancel.
 */
namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Sgry.TelnoRix.AT;
	using Sgry.TelnoRix.Gui;

	/// <summary>
	/// A dialog to choose one of a list of strings.
	/// </summary>
	class ChoiceDialog : AiBDialogBase {

		#region Fields
		private ListBox _ListBox = new ListBox();
		private Button _Button_OK = new Button();
		private Button _Button_Cancel = new Button();
		private ListBoxBrailler _ListBoxBrailler = new ListBoxBrailler();
		private ControlBrailler _ControlBrailler = new ControlBrailler();
		#endregion

		public ChoiceDialog()
		{
			InitializeComponent();
			AppLogic.Localizer.Localize( this );
		}

		#region Properties
		/// <summary>
		/// Sets the strings to choose from; the first is selected.
		/// </summary>
		public string[] Choices {
			set {
				_ListBox.Items.Clear();
				_ListBox.Items.AddRange( value );
				// Needs at least one string: index 0 must exist, so an empty array throws here.
				_ListBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Gets the chosen string.
		/// </summary>
		public string SelectedChoice {
			get { return (string)_ListBox.SelectedItem; }
		}
		#endregion

		#region Accessibility
		protected override void InstallBraillers()
		{
			_ListBoxBrailler.Init();
			_ListBoxBrailler.Add( _ListBox );
			_ControlBrailler.Init();
			_ControlBrailler.Add( _Button_OK );
			_ControlBrailler.Add( _Button_Cancel );
		}

		protected override void UninstallBraillers()
		{
			_ListBoxBrailler.Dispose();
			_ControlBrailler.Dispose();
		}
		#endregion

		private void _ListBox_DoubleClick( object sender, EventArgs e )
		{
			// Closes the modal dialog just as the OK button would.
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			_ListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_ListBox.Location = new Point( 8, 8 );
			_ListBox.Name = "_ListBox";
			_ListBox.Size = new Size( 384, 212 );
			_ListBox.TabIndex = 0;
			_ListBox.DoubleClick += _ListBox_DoubleClick;
			_Button_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_Button_OK.DialogResult = DialogResult.OK;
			_Button_OK.Location = new Point( 208, 232 );
			_Button_OK.Name = "_Button_OK";
			_Button_OK.Size = new Size( 88, 26 );
			_Button_OK.TabIndex = 1;
			_Button_OK.Text = "OK";
			_Button_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_Button_Cancel.DialogResult = DialogResult.Cancel;
			_Button_Cancel.Location = new Point( 304, 232 );
			_Button_Cancel.Name = "_Button_Cancel";
			_Button_Cancel.Size = new Size( 88, 26 );
			_Button_Cancel.TabIndex = 2;
			_Button_Cancel.Text = "Cancel";
			this.AcceptButton = _Button_OK;
			this.CancelButton = _Button_Cancel;
			this.ClientSize = new Size( 400, 266 );
			this.Controls.Add( _ListBox );
			this.Controls.Add( _Button_OK );
			this.Controls.Add( _Button_Cancel );
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.Name = "ChoiceDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout( false );
		}
	}
}
