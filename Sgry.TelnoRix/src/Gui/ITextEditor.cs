using System;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// A text editing control of the suite. Indexes are 0-based; a line is a logical line,
	/// and its content and length are without its line end.
	/// </summary>
	public interface ITextEditor
	{
		string Text { get; set; }
		string SelectedText { get; set; }
		object Tag { get; set; }
		bool Focused { get; }

		/// <summary>
		/// Gets or sets whether the text was changed since it was last marked clean.
		/// </summary>
		bool IsDirty { get; set; }
		event EventHandler DirtyStateChanged;

		/// <summary>
		/// Sets whether Home moves to the first non-blank character of the line first.
		/// </summary>
		bool UseSmartHome { set; }
		void SetFileType( string fileTypeName, AutoIndentMode autoIndentMode );

		int GetCaretIndex();
		void GetCaretIndex( out int lineIndex, out int columnIndex );
		void SetCaretIndex( int lineIndex, int columnIndex );
		void GetSelection( out int begin, out int end );
		void SetSelection( int anchor, int caret );
		void ScrollToCaret();

		int GetLineCount();
		int GetLineHeadIndex( int lineIndex );
		int GetLineIndexFromCharIndex( int charIndex );
		int GetLineLength( int lineIndex );
		string GetLineContent( int lineIndex );
		string GetWordAt( int charIndex );
		string GetText( EolCode eolCode );
		void Replace( string text );

		void Show();
		void Hide();
		void Select();
		bool Focus();
	}
}
