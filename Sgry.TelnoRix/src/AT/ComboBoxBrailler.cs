/*
 * Shows the focused ComboBox's text as one line on the braille display, with the cursor at the
 * last touched byte. The base class passes engine events on only while CanHandleEvent holds. Text
 * edits and selection changes redraw the line. Up/Down keys from the engine step SelectedIndex,
 * which raises SelectedIndexChanged and so redraws with the caret back at byte 0.
 */
using System;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.Azuki;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Controller which dispalys content of ComboBox control of WinForms.
	/// </summary>
	public class ComboBoxBrailler : ControlBraillerBase<ComboBox>
	{
		public override void OnUpdateDisplay()
		{
			NbsEngine.Instance.CursorMode = CursorMode.None;
			// The text is sent as Shift JIS bytes because _CaretByteIndex is a byte offset.
			// Passing it as both ends marks a caret with no selected span.
			NbsEngine.Instance.Write( NbsEngine.ToSjisEncoding(_ActiveControl.Text),
			                          _CaretByteIndex, _CaretByteIndex,
			                          null, LineEndMark.None );
		}

		protected override void InstallSpecialEventHandlers( ComboBox control )
		{
			control.TextChanged += ComboBox_EventInvoked;
			control.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
		}

		protected override void UninstallSpecialEventHandlers( ComboBox control )
		{
			control.TextChanged -= ComboBox_EventInvoked;
			control.SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
		}

		protected override void GetSelectionRange( out int begin, out int end )
		{
			// A combo box has no braille selection here, so the touched byte position is both
			// ends.
			begin = end = _CaretByteIndex;
		}

		protected override void OnTouchCursorPressed( NbsEngine.TouchCursorPressedEventArgs e )
		{
			// The base handler has already stored e.ByteIndex in _CaretByteIndex, so redrawing is
			// enough.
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
			if( e.KeyCode == Keys.Down )
			{
				// With 3 items at index 2, 2+1<3 fails and the list stays put. With nothing
				// selected (-1), Down moves to item 0 when the list is not empty.
				if( ActiveControl.SelectedIndex + 1 < ActiveControl.Items.Count )
				{
					_CaretByteIndex = 0;
					ActiveControl.SelectedIndex += 1;
				}
				else
				{
					Win32.MessageBeep_Notify();
				}
			}
			else if( e.KeyCode == Keys.Up )
			{
				// At index 0 or -1 there is no earlier item.
				if( 0 < ActiveControl.SelectedIndex )
				{
					_CaretByteIndex = 0;
					ActiveControl.SelectedIndex -= 1;
				}
				else
				{
					Win32.MessageBeep_Notify();
				}
			}
		}

		void ComboBox_EventInvoked( object sender, EventArgs e )
		{
			if( !CanHandleEvent() )
			{
				return;
			}
			UpdateDisplay();
		}

		/// <summary>
		/// Another item starts at byte 0: the touched position was in the old one.
		/// </summary>
		void ComboBox_SelectedIndexChanged( object sender, EventArgs e )
		{
			// The reset runs before the CanHandleEvent check, so it applies even when no redraw
			// follows.
			_CaretByteIndex = 0;
			ComboBox_EventInvoked( sender, e );
		}
	}
}
