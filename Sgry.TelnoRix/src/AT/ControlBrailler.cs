/*
 * Shows any control's Text as one braille line, with mnemonic ampersands removed. The line redraws
 * when the text changes while the control has focus and the engine is attached and locked. Line
 * shifts and keys from the engine are ignored.
 */
using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.AT
{
	public class ControlBrailler : ControlBraillerBase<Control>
	{
		public override void OnUpdateDisplay()
		{
			// RemoveAmpersands drops each '&' and lowercases the character after it, so "&Open"
			// becomes "open" and "A&&B" becomes "A&B".
			string displayStr = RemoveAmpersands( ActiveControl.Text );

			// update display
			NbsEngine.Instance.CursorMode = CursorMode.None;
			NbsEngine.Instance.Write( NbsEngine.ToSjisEncoding(displayStr),
			                          _CaretByteIndex, _CaretByteIndex,
			                          null, LineEndMark.None );
		}

		protected override void InstallSpecialEventHandlers( Control control )
		{
			control.TextChanged += Control_TextChanged;
		}

		protected override void UninstallSpecialEventHandlers( Control control )
		{
			control.TextChanged -= Control_TextChanged;
		}

		protected override void GetSelectionRange( out int begin, out int end )
		{
			begin = end = _CaretByteIndex;
		}

		protected override void OnTouchCursorPressed( NbsEngine.TouchCursorPressedEventArgs e )
		{
			// The caret byte was already set from the touch by the base handler.
			UpdateDisplay();
		}

		protected override void OnShiftToNextLine()
		{
			// do nothing
		}

		protected override void OnShiftToPreviousLine()
		{
			// do nothing
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			// do nothing
		}

		void Control_TextChanged( object sender, EventArgs e )
		{
			if( !CanHandleEvent() )
			{
				return;
			}
			UpdateDisplay();
		}
	}
}
