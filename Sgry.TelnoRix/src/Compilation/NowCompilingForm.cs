/*
 * Modal progress window that runs the compilation. Once shown, it announces its title through
 * speech and the braille engine, calls Compile on the UI thread, and then closes itself, which
 * ends the caller's ShowDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Sgry.TelnoRix;
using Sgry.TelnoRix.AT;

namespace Sgry.TelnoRix.Compilation
{
	public class NowCompilingForm : Form
	{
		// Fields
		Compiler _Compiler;
		Label _Label = new Label();
		Localizer _Localizer = new Localizer();

		// Constructor
		public NowCompilingForm( Compiler compiler )
		{
			InitializeComponent();
			// Localization runs after InitializeComponent so the label and title exist to receive
			// text.
			LocalizeComponents();

			Activated += Form_Activated;
			Deactivate += Form_Deactivate;
			Shown += Form_Shown;

			_Compiler = compiler;
		}

		void Form_Activated( object sender, EventArgs e )
		{
			// tell the screen readers what the form is
			if( JawsSpeaker.IsAlive() )
			{
				ISpeaker spkr = JawsSpeaker.Instance;
				spkr.Stop();
				spkr.Speak( Text );
			}
			// The braille engine is attached and locked while this form is active, with the title
			// written at its start; Form_Deactivate unlocks it.
			NbsEngine.Instance.AttachToServer();
			NbsEngine.Instance.Lock();
			NbsEngine.Instance.CursorMode = CursorMode.None;
			NbsEngine.Instance.Write( Text, 0, 0, null, LineEndMark.None );
		}

		void Form_Deactivate( object sender, EventArgs e )
		{
			NbsEngine.Instance.Unlock();
		}

		void Form_Shown( object sender, EventArgs e )
		{
			// Windows activates the form before Shown; where it is not active yet (Mono), the title
			// is shown and spoken here, as on activation.
			if( ActiveForm != this )
				Form_Activated( sender, e );
			// Repainting now lets the label show before Compile runs on this thread.
			this.Refresh();
			_Compiler.Compile();
			this.Close();
		}

		#region Localization
		private void LocalizeComponents()
		{
			_Localizer.LoadResourceFile( "CommonUtl" );

			// localize controls
			_Localizer.TryGetString( "NowCompilingForm.Text",			this );
			_Localizer.TryGetString( "NowCompilingForm._Label.Text",	_Label );
		}
		#endregion



		// designer's code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// _Label
			// 
			this._Label.Dock = DockStyle.Fill;
			this._Label.Name = "_Label";
			this._Label.TabIndex = 0;
			this._Label.Text = "Now compiling...";
			this._Label.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// NowCompilingForm
			// 
			this.ClientSize = new System.Drawing.Size(232, 88);
			this.ControlBox = false;
			this.Text = "Now compiling...";
			this.Controls.Add(this._Label);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NowCompilingForm";
			this.ResumeLayout(false);

		}
	}
}
