/*
 * Shows the focused row of a focused ListView as one braille line: the item text, then ",
 * header:value" for each further column that has a matching subitem. _ActiveItem holds the row
 * being shown. It is read from FocusedItem when the list gains focus and on selection changes, and
 * switching rows resets the caret to byte 0. Up/Down keys from the engine move focus and selection
 * one row, and the resulting SelectedIndexChanged updates _ActiveItem and the display.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace Sgry.TelnoRix.AT
{
	public class ListViewBrailler : ControlBraillerBase<ListView>
	{
		/// <summary>
		/// The row shown on the display. When it is null, an empty line is written.
		/// </summary>
		ListViewItem _ActiveItem;

		#region Overrided method
		public override void OnUpdateDisplay()
		{
			string text = ListViewItemToString( _ActiveItem );
			
			// update display
			NbsEngine.Instance.CursorMode = CursorMode.None;
			NbsEngine.Instance.Write( NbsEngine.ToSjisEncoding(text),
			                          _CaretByteIndex, _CaretByteIndex,
			                          null, LineEndMark.None );
		}

		protected override void InstallSpecialEventHandlers( ListView control )
		{
			control.SelectedIndexChanged += ListView_SelectedIndexChanged;
		}

		protected override void UninstallSpecialEventHandlers( ListView control )
		{
			control.SelectedIndexChanged -= ListView_SelectedIndexChanged;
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
			// With no focused row, keys are ignored without notification.
			if( _ActiveControl.FocusedItem == null )
			{
				return;
			}

			int idx = _ActiveControl.FocusedItem.Index;
			if( e.KeyCode == Keys.Down )
			{
				if( idx + 1 < _ActiveControl.Items.Count )
				{
					// The old row is deselected first so it does not stay selected alongside the
					// new one.
					_ActiveControl.Items[idx].Selected = false;
					_ActiveControl.Items[idx + 1].Focused = true;
					_ActiveControl.Items[idx + 1].Selected = true;
				}
				else
				{
					Win32.MessageBeep_Notify();
				}
			}
			else if( e.KeyCode == Keys.Up )
			{
				if( 0 < idx )
				{
					_ActiveControl.Items[idx].Selected = false;
					_ActiveControl.Items[idx - 1].Focused = true;
					_ActiveControl.Items[idx - 1].Selected = true;
				}
				else
				{
					Win32.MessageBeep_Notify();
				}
			}
		}

		protected override void Control_GotFocus( object sender, EventArgs e )
		{
			ListView listView = (ListView)sender;
			// This is set before the base call because the base redraws from _ActiveItem right
			// away.
			_ActiveItem = listView.FocusedItem;

			base.Control_GotFocus( sender, e );
		}
		#endregion

		#region Event handler
		void ListView_SelectedIndexChanged( object sender, EventArgs e )
		{
			ListView listView = (ListView)sender;

			// only the focused list's item is shown; another list's change waits for its focus
			if( listView != _ActiveControl )
			{
				return;
			}
			// Changes that leave nothing selected keep the last shown row on the display.
			if( listView.SelectedItems.Count == 0 )
			{
				return;
			}
			if( listView.FocusedItem == null )
			{
				return;
			}

			// update _ActiveItem if focused item was changed.
			if( _ActiveItem == null || _ActiveItem != listView.FocusedItem )
			{
				_CaretByteIndex = 0;
				_ActiveItem = listView.FocusedItem;
			}

			UpdateDisplay();
		}
		#endregion

		#region Conversion routine
		static string ListViewItemToString( ListViewItem listViewItem )
		{
			if( listViewItem == null )
			{
				return String.Empty;
			}
			// An item that is not in a list has no column headers to label subitems with.
			if( listViewItem.ListView == null )
			{
				return String.Empty;
			}

			StringBuilder str = new StringBuilder( 256 );
			str.Append( listViewItem.Text );
			// Column 0 is the item's own Text, so labelling starts at 1. For example, with columns
			// Name, Size and Type and an item "a.txt" with one subitem "5KB", SubItems.Count is 2.
			// The loop appends ", Size:5KB" at i=1 and breaks at i=2, giving "a.txt, Size:5KB".
			for( int i = 1; i < listViewItem.ListView.Columns.Count; i++ )
			{
				// if the item doesn't have such subitem
				if( listViewItem.SubItems.Count <= i )
				{
					break;
				}

				str.Append( ", " );
				str.Append( listViewItem.ListView.Columns[i].Text );
				str.Append( ":" );
				str.Append( listViewItem.SubItems[i].Text );
			}
			return str.ToString();
		}
		#endregion
	}
}
