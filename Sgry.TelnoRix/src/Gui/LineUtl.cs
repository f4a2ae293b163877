using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// Logical-line arithmetic on a text whose lines end with LF (as the editing controls hold it).
	/// </summary>
	static class LineUtl
	{
		public static int GetLineCount( string text )
		{
			int count = 1;
			for( int i = 0; i < text.Length; i++ )
			{
				if( text[i] == '\n' )
					count++;
			}
			return count;
		}

		/// <summary>
		/// Gets the index of the line's first character; a line past the last gives -1.
		/// </summary>
		public static int GetLineHeadIndex( string text, int lineIndex )
		{
			int head = 0;
			for( int i = 0; i < lineIndex; i++ )
			{
				int lf = text.IndexOf( '\n', head );
				if( lf < 0 )
					return -1;
				head = lf + 1;
			}
			return head;
		}

		public static int GetLineIndexFromCharIndex( string text, int charIndex )
		{
			int lineIndex = 0;
			int end = Math.Min( charIndex, text.Length );
			for( int i = 0; i < end; i++ )
			{
				if( text[i] == '\n' )
					lineIndex++;
			}
			return lineIndex;
		}

		public static int GetLineLength( string text, int lineIndex )
		{
			int head = GetLineHeadIndex( text, lineIndex );
			if( head < 0 )
				return 0;
			int lf = text.IndexOf( '\n', head );
			return ((lf < 0) ? text.Length : lf) - head;
		}

		public static string GetLineContent( string text, int lineIndex )
		{
			int head = GetLineHeadIndex( text, lineIndex );
			if( head < 0 )
				return String.Empty;
			return text.Substring( head, GetLineLength(text, lineIndex) );
		}

		/// <summary>
		/// Gets the character index of a line and column; both are clamped into the text.
		/// </summary>
		public static int GetCharIndex( string text, int lineIndex, int columnIndex )
		{
			int lineCount = GetLineCount( text );
			if( lineCount <= lineIndex )
				lineIndex = lineCount - 1;
			if( lineIndex < 0 )
				lineIndex = 0;
			int length = GetLineLength( text, lineIndex );
			if( length < columnIndex )
				columnIndex = length;
			if( columnIndex < 0 )
				columnIndex = 0;
			return GetLineHeadIndex( text, lineIndex ) + columnIndex;
		}

		/// <summary>
		/// Gets the word (letters, digits and underscores) that contains or ends at the index.
		/// </summary>
		public static string GetWordAt( string text, int charIndex )
		{
			int begin = Math.Min( Math.Max(charIndex, 0), text.Length );
			int end = begin;
			while( 0 < begin && IsWordChar(text[begin - 1]) )
				begin--;
			while( end < text.Length && IsWordChar(text[end]) )
				end++;
			return text.Substring( begin, end - begin );
		}

		static bool IsWordChar( char ch )
		{
			return Char.IsLetterOrDigit( ch ) || ch == '_';
		}

		/// <summary>
		/// Gets the text with its line ends (LF) turned into the given code.
		/// </summary>
		public static string ConvertEol( string text, EolCode eolCode )
		{
			switch( eolCode )
			{
			case EolCode.CRLF:	return text.Replace( "\r\n", "\n" ).Replace( "\n", "\r\n" );
			case EolCode.CR:	return text.Replace( "\r\n", "\n" ).Replace( '\n', '\r' );
			case EolCode.LF:	return text.Replace( "\r\n", "\n" );
			default:			return text;
			}
		}

		/// <summary>
		/// Gets the indent to put on a new line broken at the index: the current line's leading
		/// blanks, and for Smart one more tab after an opening brace.
		/// </summary>
		public static string GetNewLineIndent( string text, int charIndex, AutoIndentMode mode )
		{
			if( mode == AutoIndentMode.None )
				return String.Empty;
			int head = GetLineHeadIndex( text, GetLineIndexFromCharIndex(text, charIndex) );
			int end = head;
			while( end < charIndex && (text[end] == ' ' || text[end] == '\t') )
				end++;
			string indent = text.Substring( head, end - head );
			if( mode == AutoIndentMode.Smart
			 && text.Substring(head, charIndex - head).TrimEnd().EndsWith("{") )
			{
				indent += "\t";
			}
			return indent;
		}

		/// <summary>
		/// Gets where smart Home moves the caret: the first non-blank character of the line,
		/// or the line head when the caret is already there.
		/// </summary>
		public static int GetSmartHomeIndex( string text, int caretIndex )
		{
			int head = GetLineHeadIndex( text, GetLineIndexFromCharIndex(text, caretIndex) );
			int firstChar = head;
			while( firstChar < text.Length && (text[firstChar] == ' ' || text[firstChar] == '\t') )
				firstChar++;
			return (caretIndex == firstChar) ? head : firstChar;
		}

		/// <summary>
		/// Handles Enter with auto-indent and Home with smart Home on an editor; returns whether
		/// the key was handled (and so suppressed).
		/// </summary>
		public static bool HandleEditingKey( ITextEditor editor, KeyEventArgs e, AutoIndentMode autoIndentMode, bool useSmartHome )
		{
			int begin, end;
			if( e.KeyCode == Keys.Return && e.Modifiers == Keys.None && autoIndentMode != AutoIndentMode.None )
			{
				editor.GetSelection( out begin, out end );
				editor.Replace( "\n" + GetNewLineIndent(editor.Text, begin, autoIndentMode) );
			}
			else if( e.KeyCode == Keys.Home && useSmartHome && (e.Modifiers & ~Keys.Shift) == Keys.None )
			{
				editor.GetSelection( out begin, out end );
				int caret = editor.GetCaretIndex();
				int newCaret = GetSmartHomeIndex( editor.Text, caret );
				int anchor = (caret == begin) ? end : begin;
				editor.SetSelection( e.Shift ? anchor : newCaret, newCaret );
			}
			else
			{
				return false;
			}
			e.Handled = e.SuppressKeyPress = true;
			return true;
		}

		/// <summary>
		/// Gets the caret of a selection: the end of the selection last set (anchor, caret) when
		/// the selection is still that one, else the selection's end.
		/// </summary>
		public static int GetCaretIndex( int begin, int end, int anchor, int caret )
		{
			if( begin != end && Math.Min(anchor, caret) == begin && Math.Max(anchor, caret) == end )
				return caret;
			return end;
		}
	}
}
