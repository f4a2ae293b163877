using System;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// Base of the suite's dialogs: installs the braillers and readers of its controls while
	/// it is open, and takes the braille display when it becomes active.
	/// </summary>
	public class AiBDialogBase : Form
	{
		#region Accessibility
		/// <summary>
		/// Registers the controls to the braillers; called when the dialog loads.
		/// </summary>
		protected virtual void InstallBraillers()
		{}

		/// <summary>
		/// Un-registers what InstallBraillers registered; called when the dialog closes.
		/// </summary>
		protected virtual void UninstallBraillers()
		{}

		/// <summary>
		/// Registers the controls to the speech readers; called when the dialog loads.
		/// </summary>
		protected virtual void InstallReaders()
		{}

		/// <summary>
		/// Un-registers what InstallReaders registered; called when the dialog closes.
		/// </summary>
		protected virtual void UninstallReaders()
		{}
		#endregion

		protected override void OnLoad( EventArgs e )
		{
			InstallBraillers();
			InstallReaders();
			base.OnLoad( e );
		}

		protected override void OnActivated( EventArgs e )
		{
			if( NbsEngine.Instance.IsAttached && NbsEngine.Instance.IsLocked == false )
				NbsEngine.Instance.Lock();
			base.OnActivated( e );
		}

		protected override void OnFormClosed( FormClosedEventArgs e )
		{
			UninstallBraillers();
			UninstallReaders();
			base.OnFormClosed( e );
		}
	}
}
