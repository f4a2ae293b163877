using System;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.Azuki;

namespace Sgry.TelnoRix.AT
{
	public class TextBoxBrailler : ControlBraillerBase<TextBox>
	{
		#region Fields
			static EditUtl NativeApi = new TextBoxEditUtl();
		#endregion

		#region Event handlers
			/// <summary>
			/// Redraws on key release, after the text box has already moved the caret or changed
			/// the text.
			/// </summary>
			void TextBox_KeyUp( object sender, KeyEventArgs e )
			{
				TextBox textBox = (TextBox)sender;
				Keys key = e.KeyCode;

				// handle cursor moving events
				if( key == Keys.Left
				 || key == Keys.Up
				 || key == Keys.Right
				 || key == Keys.Down
				 || key == Keys.Home
				 || key == Keys.End
				 || key == Keys.Prior
				 || key == Keys.Next
				 || key == Keys.Delete
				 || key == Keys.Back )
				{
					UpdateDisplay();
					return;
				}

				// handle printable chars
				char c = (char)e.KeyCode;
				if( Char.IsControl( c ) && c != '\\' && c != '|' && key != Keys.Tab && key != Keys.Return )
				{
					return; // this block is required to handle '\' and '|' as a printable chars
				}

				// handle TAB key
				if( textBox.AcceptsTab && key == Keys.Tab
				 && !e.Alt && !e.Control )
				{
					UpdateDisplay();
				}
				else if( textBox.AcceptsReturn	&& key == Keys.Return )
				{
					UpdateDisplay();
				}

				UpdateDisplay();
			}
		#endregion

		#region Overrided methods
			/// <summary>
			/// Only the caret's line is written. The selection is converted to columns within that
			/// line, and the cursor is drawn as an underline.
			/// </summary>
			public override void OnUpdateDisplay()
			{
				TextBox textBox = _ActiveControl;
				
				// prepare optimized data
				int curLineIndex, caretColumn;
				NativeApi.GetCaretIndex( textBox, out curLineIndex, out caretColumn );
				
				int curLineHeadIndex;
				int selStart, selEnd;
				string line = NativeApi.GetLine( textBox.Handle, curLineIndex );
				curLineHeadIndex = NativeApi.GetLineHeadIndex( textBox.Handle, curLineIndex );
				if( NativeApi.IsSelectingToEnd(textBox) )
				{   // when selecting to head
					Utl.GetSelectionState_WhenSelectingToEnd( textBox, caretColumn, out selStart, out selEnd );
				}
				else
				{   // when selecting to tail
					Utl.GetSelectionState_WhenNotSelectingToEnd( textBox, caretColumn, line.Length, out selStart, out selEnd );
				}

				// get line end type
				LineEndMark endType = Utl.GetLineEndType( textBox, curLineHeadIndex, line, line.Length );

				// update display
				NbsEngine.Instance.CursorMode = CursorMode.Underline;
				NbsEngine.Instance.Write( line, selStart, selEnd, null, endType );
			}

			protected override void InstallSpecialEventHandlers( TextBox control )
			{
				control.KeyUp += TextBox_KeyUp;
			}

			protected override void UninstallSpecialEventHandlers( TextBox control )
			{
				control.KeyUp -= TextBox_KeyUp;
			}

			/// <summary>
			/// Unlike the other braillers, this reports the text box's real character selection. A
			/// start of 4 with length 3 gives 4 and 7.
			/// </summary>
			protected override void GetSelectionRange( out int begin, out int end )
			{
				begin = ActiveControl.SelectionStart;
				end = begin + ActiveControl.SelectionLength;
			}

			/// <summary>
			/// The touched byte offset is relative to the displayed line. It is first converted to
			/// a character column through Shift-JIS, then line head plus column gives the absolute
			/// index. For example, with line head 20 and line "ab漢字x", byte 6 is column 4, so the
			/// index is 24.
			/// </summary>
			protected override void OnTouchCursorPressed( NbsEngine.TouchCursorPressedEventArgs e )
			{
				// get index of caret and selection anchor
				int curLineIndex = NativeApi.GetLineIndexFromCharIndex(
				                    _ActiveControl.Handle,
				                    NativeApi.GetCaretIndex(_ActiveControl) );
				int curLineHeadIndex = NativeApi.GetLineHeadIndex( _ActiveControl.Handle, curLineIndex );
				
				// convert byte index to char index
				string curLine;
				int lineCharIndex, caretCharIndex;
				curLine = NativeApi.GetLine( _ActiveControl.Handle, curLineIndex );
				lineCharIndex = NbsEngine.SjisByteIndexToUnicodeIndex( curLine, e.ByteIndex );
				caretCharIndex = curLineHeadIndex + lineCharIndex;

				// move caret and selection
				if( e.IsShiftDown )
				{   // if selecting
					NativeApi.GetSelectionAnchor( _ActiveControl );
					Utl.SetSelectionTo( _ActiveControl, caretCharIndex );
				}
				else
				{   // if not selecting
					// Without Shift, the selection collapses to the touched character.
					NativeApi.SetSelection( _ActiveControl.Handle, caretCharIndex, caretCharIndex );
				}

				// update display
				UpdateDisplay();
			}

			/// <summary>
			/// On the last line there is no next line, so the caret goes to the end of the whole
			/// text instead.
			/// </summary>
			protected override void OnShiftToNextLine()
			{
				int curLineIndex, caretColIndex;
				NativeApi.GetCaretIndex( _ActiveControl, out curLineIndex, out caretColIndex );
				if( curLineIndex != NativeApi.GetLineCount(_ActiveControl.Handle)-1 )
				{   // カレット行が最終行じゃなかったら
					NativeApi.SetCaretIndex( _ActiveControl.Handle, curLineIndex + 1, 0 );
				}
				else
				{   // カレット行が最終行だったら, テキストの末尾へ移動
					int textLen = _ActiveControl.Text.Length;
					NativeApi.SetSelection( _ActiveControl.Handle, textLen, textLen );
				}

				UpdateDisplay();
			}

			/// <summary>
			/// Moves to the previous line's end column, or to the start of the text when already on
			/// the first line.
			/// </summary>
			protected override void OnShiftToPreviousLine()
			{
				int curLineIndex, caretColIndex;
				NativeApi.GetCaretIndex( _ActiveControl, out curLineIndex, out caretColIndex );
				if( curLineIndex != 0 )
				{   // カレット行が先頭行じゃなかったら
					int prevLineLength = NativeApi.GetLineLength( _ActiveControl.Handle, curLineIndex - 1 );
					NativeApi.SetCaretIndex( _ActiveControl.Handle, curLineIndex - 1, prevLineLength );
				}
				else
				{   // カレット行が先頭行だったら, テキストの先頭へ移動
					NativeApi.SetCaretIndex( _ActiveControl.Handle, 0, 0 );
				}

				UpdateDisplay();
			}

			/// <summary>
			/// The braille key is replayed as a real key press and release to the focused text box,
			/// so the text box handles it natively before the redraw.
			/// </summary>
			protected override void OnKeyDown( KeyEventArgs e )
			{
				Win32.SendKeyDownEvent( e.KeyCode );
				Win32.SendKeyUpEvent( e.KeyCode );
				UpdateDisplay();
			}
		#endregion

		#region Internal utility
			class Utl
			{
				#region GetLineEndType
				/// <summary>
				/// Returns PageEnd when the line reaches the end of the text. Otherwise the
				/// character right after the line decides: '\r' means a hard break, anything else a
				/// wrap. With "ab\r\ncd", head 0 and length 2 give HardLineBreak, and head 4 and
				/// length 2 give PageEnd.
				/// </summary>
				public static LineEndMark GetLineEndType(
					TextBox textBox, int lineHeadIndex, string lineContent,
					int lineLength )
				{
					string text = textBox.Text;

					// if the line is located at end of text, treat it as the end of a page.
					if( text.Length <= lineHeadIndex + lineLength )
					{
						return LineEndMark.PageEnd;
					}

					// when the line is not located at end,
					// if it ends with return code, it's hard line break.
					// else, it has soft line break.
					if( text[lineHeadIndex+lineLength] == '\r' )
					{
						return LineEndMark.HardLineBreak;
					}
					return LineEndMark.SoftLineBreak;
				}
				#endregion

				#region GetSelectionState_WhenSelectingToEnd
				/// <summary>
				/// Results are columns within the caret's line, and the end is inclusive, so with a
				/// selection it is one less than the caret column. For example, start 12 on a line
				/// with head 10, length 5 and caret column 7 gives start 2 and end 6.
				/// </summary>
				public static void GetSelectionState_WhenSelectingToEnd(
					TextBox textBox, int caretColumnIndex,
					out int selectionStart, out int selectionEnd )
				{
					// get index of the line where selection starts
					int selLineIndex
						= NativeApi.GetLineIndexFromCharIndex( textBox.Handle, textBox.SelectionStart );
					
					// get head char-index of that line
					int selLineHeadIndex = NativeApi.GetLineHeadIndex( textBox.Handle, selLineIndex );
					
					// process if 「anchor-position は前 or 上の行にある」
					{
						int anchorColumn = (textBox.SelectionStart - selLineHeadIndex);
						if( caretColumnIndex < textBox.SelectionLength ) // when this condition becomes true, "earlier" part of the line is shown
						{   // caret's line will be displayed from top to caret is selected
							
							// selection head is set to top of caret's line
							selectionStart = 0;
						}
						else
						{   // selection starts at the anchor
							selectionStart = anchorColumn;
						}
						if( 0 < textBox.SelectionLength )
						{
							selectionEnd = caretColumnIndex - 1;
						}
						else
						{
							selectionEnd = caretColumnIndex;
						}
					}
				}
				#endregion

				#region GetSelectionState_WhenNotSelectingToEnd
				/// <summary>
				/// The caret sits at the selection start. The end is the inclusive column of the
				/// selection end, clipped to the last column of the caret's line when the selection
				/// continues past it. With head 10, start 12 and length 3, this gives an end of 4.
				/// </summary>
				public static void GetSelectionState_WhenNotSelectingToEnd(
					TextBox textBox, int caretColumnIndex, int caretLineLength,
					out int selectionStart, out int selectionEnd )
				{
					// get index of the line where selection ends
					int selEnd = textBox.SelectionStart + textBox.SelectionLength;
					int selLineIndex
						= NativeApi.GetLineIndexFromCharIndex( textBox.Handle, selEnd );
					
					// get head char-index of that line
					int selLineHeadIndex = NativeApi.GetLineHeadIndex( textBox.Handle, selLineIndex );
					
					int selLength;
					selLength = selEnd - selLineHeadIndex;
					
					selectionStart = caretColumnIndex;
					if( selLength < textBox.SelectionLength )
					{   // if selection span of caret's line is too wide to be displayed
						selectionEnd = caretLineLength - 1;
					}
					else
					{
						selectionEnd = selLength - 1;
					}
				}
				#endregion

				#region SetSelectionTo
				/// <summary>TextBox のキャレットと選択範囲アンカーの位置を調整し、 <paramref name="textBox"/>のキャレット位置を更新します</summary>
				/// <param name="textBox">キャレット、選択範囲の基となるTextBoxコントロール</param>
				/// <param name="newCaretIndex">新しいキャレットのインデックス</param>
				public static void SetSelectionTo( TextBox textBox, int newCaretIndex )
				{
					int anchor;
					anchor = NativeApi.GetSelectionAnchor( textBox );

					// The anchor stays fixed and only the caret side moves. When the caret ends up
					// before the anchor, its screen position is set explicitly.
					if( newCaretIndex <= anchor )
					{   // if need to extend selection toward head
						NativeApi.SetSelection( textBox.Handle, newCaretIndex, anchor );
						NativeApi.SetCaretPos( NativeApi.GetPositionFromCharIndex(textBox.Handle, newCaretIndex) );
					}
					else
					{   // if need to extend selection toward tail
						NativeApi.SetSelection( textBox.Handle, anchor, newCaretIndex );
						// caret position will be set automatically
					}
				}
				#endregion
			}
		#endregion
	}
}
