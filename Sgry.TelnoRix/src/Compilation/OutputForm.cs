/*
 * Read-only dialog showing a block of text, such as the compiler log, with the caret at the start.
 * A Close button serves as both accept and cancel button, so Enter or Escape closes it.
 */
using System;
using System.Windows.Forms;

using Sgry.TelnoRix;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.Compilation
{
	public class OutputForm : AiBDialogBase
	{
		// Field
		SgRichEdit _Edit_Output = new SgRichEdit();
		private Button _Button_Close;
		ControlBrailler _ControlBrailler = new ControlBrailler();

		// Constructor
		public OutputForm( string output )
		{
			InitializeComponent();

			// localize
			Localizer localizer = new Localizer();
			localizer.LoadResourceFile( "CommonUtl" );
			// Callers may replace this title after construction, as ErrorListForm does.
			this.Text = localizer.TryGetString( "OutputForm.Text", "_csc output" );

			// set output text
			_Edit_Output.Text = output;
			_Edit_Output.SetSelection( 0, 0 );
		}

		void Form_Shown( object sender, EventArgs e )
		{
			// stop current speech
			if( JawsSpeaker.IsAlive() )
			{
				// Speech still running from the previous window is stopped when this one appears.
				JawsSpeaker.Instance.Stop();
			}
		}

		#region Accessibility
		protected override void InstallBraillers()
		{
			// The text box goes to the shared editor brailler and is removed again in
			// UninstallBraillers.
			TextEditorBrailler.Inst.Add( _Edit_Output );
			_ControlBrailler.Init();
			_ControlBrailler.Add( _Button_Close );
		}

		protected override void UninstallBraillers()
		{
			TextEditorBrailler.Inst.Remove( _Edit_Output );
			_ControlBrailler.Dispose();
		}

		protected override void InstallReaders()
		{
		}

		protected override void UninstallReaders()
		{
		}
		#endregion

		// Designer
		private void InitializeComponent()
		{
			this._Button_Close = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _Edit_Output
			// 
			this._Edit_Output.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._Edit_Output.Font = new System.Drawing.Font("MS Gothic", 10F);
			this._Edit_Output.Location = new System.Drawing.Point(0, 0);
			this._Edit_Output.Multiline = true;
			this._Edit_Output.AcceptsTab = false;
			this._Edit_Output.Name = "_Edit_Output";
			this._Edit_Output.ReadOnly = true;
			this._Edit_Output.Size = new System.Drawing.Size(632, 416);
			this._Edit_Output.TabIndex = 0;
			this._Edit_Output.Text = "";
			// 
			// _Button_Close
			// 
			this._Button_Close.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._Button_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._Button_Close.Location = new System.Drawing.Point(268, 424);
			this._Button_Close.Name = "_Button_Close";
			this._Button_Close.Size = new System.Drawing.Size(104, 23);
			this._Button_Close.TabIndex = 1;
			this._Button_Close.Text = "&Close";
			// 
			// OutputForm
			// 
			this.AcceptButton = this._Button_Close;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this._Button_Close;
			this.ClientSize = new System.Drawing.Size(632, 453);
			this.Controls.Add(this._Edit_Output);
			this.Controls.Add(this._Button_Close);
			this.Name = "OutputForm";
			this.Text = "OutputForm";
			this.Shown += new System.EventHandler(Form_Shown);
			this.ResumeLayout(false);

		}
	}
}
