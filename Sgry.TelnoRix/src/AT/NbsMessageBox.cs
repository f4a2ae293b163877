using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// A message box whose text also goes to the braille display and the screen reader.
	/// </summary>
	public static class NbsMessageBox
	{
		public static DialogResult Show( string text )
		{
			return Show( null, text, MessageBoxButtons.OK, MessageBoxIcon.None );
		}

		public static DialogResult Show( IWin32Window owner, string text )
		{
			return Show( owner, text, MessageBoxButtons.OK, MessageBoxIcon.None );
		}

		public static DialogResult Show( IWin32Window owner, string text, MessageBoxButtons buttons )
		{
			return Show( owner, text, buttons, MessageBoxIcon.None );
		}

		public static DialogResult Show( IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon )
		{
			// show the text on the braille display while the box is open
			if( NbsEngine.Instance.IsAttached )
			{
				NbsEngine.Instance.Lock();
				NbsEngine.Instance.CursorMode = CursorMode.None;
				NbsEngine.Instance.Write( text.Replace("\r", "").Replace('\n', ' '), 0, 0, null, LineEndMark.None );
			}

			// speak it
			ISpeaker speaker = AutoSpeaker.Instance;
			speaker.Stop();
			speaker.Speak( text );

			return MessageBox.Show( owner, text, Application.ProductName, buttons, icon );
		}
	}
}
