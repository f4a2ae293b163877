// Stand-in for Windows' edit control, which answers EditUtl's EM_* messages for a TextBox. Mono's
// TextBox is no Win32 edit control, so this EditUtl answers for the box found by its handle from
// the box's own members, in only the methods that TextBoxBrailler uses. The box cannot tell the
// caret from the anchor: the caret is taken at the end of the selection.
using System;
using System.Windows.Forms;
using Sgry.TelnoRix.Gui;

namespace Sgry
{
	/// <summary>
	/// EditUtl answering from the TextBox's members instead of edit control messages.
	/// </summary>
	class TextBoxEditUtl : EditUtl
	{
		static TextBox Box( IntPtr hWnd )
		{
			return (TextBox)Control.FromHandle( hWnd );
		}

		public override int GetCaretIndex( TextBox textBox )
		{
			return textBox.SelectionStart + textBox.SelectionLength;
		}

		public override int GetTextLength( IntPtr hWnd )
		{
			return Box( hWnd ).TextLength;
		}

		public override string GetLine( IntPtr hWnd, int lineIndex )
		{
			string[] lines = Box( hWnd ).Lines;
			return (lineIndex < lines.Length) ? lines[lineIndex] : String.Empty;
		}

		public override int GetLineCount( IntPtr hWnd )
		{
			return LineUtl.GetLineCount( Box( hWnd ).Text );
		}

		public override int GetLineIndexFromCharIndex( IntPtr hWnd, int charIndex )
		{
			return LineUtl.GetLineIndexFromCharIndex( Box( hWnd ).Text, charIndex );
		}

		public override void GetSelection( IntPtr hWnd, out int start, out int end )
		{
			start = Box( hWnd ).SelectionStart;
			end = start + Box( hWnd ).SelectionLength;
		}

		public override void SetSelection( IntPtr hWnd, int anchor, int caretIndex )
		{
			Box( hWnd ).Select( Math.Min(anchor, caretIndex), Math.Abs(caretIndex - anchor) );
		}

		/// <summary>
		/// A line past the last gives -1, as EM_LINEINDEX does.
		/// </summary>
		public override int GetLineHeadIndex( IntPtr hWnd, int lineIndex )
		{
			return LineUtl.GetLineHeadIndex( Box( hWnd ).Text, lineIndex );
		}

		public override int GetLineLength( IntPtr hWnd, int lineIndex )
		{
			return GetLine( hWnd, lineIndex ).Length;
		}
	}
}
