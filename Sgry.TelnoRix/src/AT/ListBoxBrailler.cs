/*
 * Shows the list box item that has the focus rectangle as one braille line.
 * Win32.ListBox_GetFocusedItemIndex finds that item, which can differ from SelectedIndex. Up/Down
 * keys from the engine move SelectedIndex one step, and the resulting SelectedIndexChanged redraws
 * with the caret at byte 0.
 */
using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.AT
{
	public class ListBoxBrailler : ControlBraillerBase<ListBox>
	{
		#region Overrided method
		public override void OnUpdateDisplay()
		{
			string text;
			int idx = Win32.ListBox_GetFocusedItemIndex( ActiveControl.Handle );
			// A negative index means no item has focus, and an empty line is written.
			if( 0 <= idx )
			{
				// The shown text is the item object's ToString, not any display-member formatting.
				text = ActiveControl.Items[idx].ToString();
			}
			else
			{
				text = "";
			}

			// update display
			NbsEngine.Instance.CursorMode = CursorMode.None;
			NbsEngine.Instance.Write( NbsEngine.ToSjisEncoding(text),
			                          _CaretByteIndex, _CaretByteIndex,
			                          null, LineEndMark.None );
		}

		protected override void InstallSpecialEventHandlers( ListBox control )
		{
			control.SelectedIndexChanged += ListBox_SelectedIndexChanged;
		}

		protected override void UninstallSpecialEventHandlers( ListBox control )
		{
			control.SelectedIndexChanged -= ListBox_SelectedIndexChanged;
		}

		protected override void GetSelectionRange( out int begin, out int end )
		{
			begin = end = _CaretByteIndex;
		}

		protected override void OnTouchCursorPressed( NbsEngine.TouchCursorPressedEventArgs e )
		{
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
				// Moving down from the last item is refused. For example, with 4 items at index 3,
				// 3+1<4 is false.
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
				// Index 0 or -1 has nothing above it.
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
		#endregion

		#region Event handler
		void ListBox_SelectedIndexChanged( object sender, EventArgs e )
		{
			// A change made while this controller cannot handle events leaves the caret offset
			// untouched.
			if( !CanHandleEvent() )
			{
				return;
			}
			_CaretByteIndex = 0; // another item: the touched position was in the old one
			UpdateDisplay();
		}
		#endregion
	}
}
