using System;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Searches text in an editor and finds matched brackets.
	/// </summary>
	internal static class FindLogic
	{
		const string _Brackets = "([{)]}";

		/// <summary>
		/// Finds the pattern after the end of the selection. The match is case sensitive.
		/// </summary>
		/// <returns>false when it is not found there.</returns>
		public static bool FindNext( ITextEditor editor, FindCondition cond, out int index, out int length )
		{
			int begin, end;
			editor.GetSelection( out begin, out end );
			length = cond.Pattern.Length;
			index = editor.Text.IndexOf( cond.Pattern, end, StringComparison.Ordinal );
			return (0 <= index);
		}

		/// <summary>
		/// Finds the pattern before the start of the selection, nearest first.
		/// </summary>
		/// <returns>false when it is not found there.</returns>
		public static bool FindPrevious( ITextEditor editor, FindCondition cond, out int index, out int length )
		{
			int begin, end;
			editor.GetSelection( out begin, out end );
			index = -1;
			length = cond.Pattern.Length;
			// the whole match must end at or before the selection's start
			if( length <= begin )
				index = editor.Text.LastIndexOf( cond.Pattern, begin - 1, StringComparison.Ordinal );
			return (0 <= index);
		}

		/// <summary>
		/// Finds the bracket matching the one at the caret: the caret must be just before the
		/// bracket (on it, for a block caret), or else just after it, as after typing it. An
		/// opening bracket is matched forwards and a closing one backwards, counting nested
		/// brackets of the same kind. The caret put at the returned index is before the matched
		/// bracket, so doing it again goes back.
		/// </summary>
		/// <returns>The matched bracket's index, or -1 when there is no bracket or no match.</returns>
		public static int FindMatchedBracket( string text, int caretIndex )
		{
			int idx = caretIndex;
			if( IsBracket(text, idx) == false )
				idx--;
			if( IsBracket(text, idx) == false )
				return -1;

			// the first three are the opening brackets, the last three the closing ones
			int kind = _Brackets.IndexOf( text[idx] );
			char opening = _Brackets[kind % 3];
			char closing = _Brackets[kind % 3 + 3];
			int step = (kind < 3) ? 1 : -1;
			int depth = 0;
			for( int i = idx; 0 <= i && i < text.Length; i += step )
			{
				if( text[i] == opening )
					depth += step;
				else if( text[i] == closing )
					depth -= step;
				if( depth == 0 )
					return i;
			}
			return -1;
		}

		static bool IsBracket( string text, int index )
		{
			return (0 <= index && index < text.Length && 0 <= _Brackets.IndexOf(text[index]));
		}
	}
}
