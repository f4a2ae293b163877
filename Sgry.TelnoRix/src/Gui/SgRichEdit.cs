/*
 * A RichTextBox that implements ITextEditor by running LineUtl's line arithmetic directly on the
 * control's Text and indexes, with no line-end conversion. Any text change marks it dirty. Enter
 * and Home go through LineUtl.HandleEditingKey before the base handler. SetSelection records the
 * anchor and caret it was given, so that GetCaretIndex can tell which end of a selection holds the
 * caret, something the control does not report.
 */
using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// The suite's text editor control, built on RichTextBox, with auto-indent and smart Home.
	/// </summary>
	public class SgRichEdit : RichTextBox, ITextEditor
	{
		#region Fields
		bool _IsDirty;
		bool _UseSmartHome;
		AutoIndentMode _AutoIndentMode = AutoIndentMode.None;
		int _Anchor, _Caret; // the selection last set, to know on which end the caret is
		#endregion

		public SgRichEdit()
		{
			AcceptsTab = true;
			DetectUrls = false;
			HideSelection = false;
			WordWrap = false;
		}

		#region Dirty state
		public event EventHandler DirtyStateChanged;

		public bool IsDirty
		{
			get{ return _IsDirty; }
			set
			{
				// Returning early means DirtyStateChanged fires only on a real change, so a run of
				// edits raises it once.
				if( _IsDirty == value )
					return;
				_IsDirty = value;
				if( DirtyStateChanged != null )
					DirtyStateChanged( this, EventArgs.Empty );
			}
		}

		protected override void OnTextChanged( EventArgs e )
		{
			// Assigning Text from code also raises TextChanged, so a caller that loads text must
			// set IsDirty back to false afterwards.
			IsDirty = true;
			base.OnTextChanged( e );
		}
		#endregion

		#region Editing options
		public bool UseSmartHome
		{
			set{ _UseSmartHome = value; }
		}

		public void SetFileType( string fileTypeName, AutoIndentMode autoIndentMode )
		{
			_AutoIndentMode = autoIndentMode;
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			// Auto-indent is turned off when the box is read-only or single-line, so Enter there
			// is not replaced by a line break and indent; smart Home still applies.
			LineUtl.HandleEditingKey( this, e, (ReadOnly || Multiline == false) ? AutoIndentMode.None : _AutoIndentMode, _UseSmartHome );
			base.OnKeyDown( e );
		}
		#endregion

		#region Caret and selection
		public int GetCaretIndex()
		{
			int begin, end;
			GetSelection( out begin, out end );
			// After SetSelection(10, 4) the selection is 4..10 and this returns 4. Once the user
			// changes it to 4..12, the recorded pair no longer matches and the end, 12, is
			// returned.
			return LineUtl.GetCaretIndex( begin, end, _Anchor, _Caret );
		}

		public void GetCaretIndex( out int lineIndex, out int columnIndex )
		{
			int caret = GetCaretIndex();
			lineIndex = GetLineIndexFromCharIndex( caret );
			columnIndex = caret - GetLineHeadIndex( lineIndex );
		}

		public void SetCaretIndex( int lineIndex, int columnIndex )
		{
			int index = LineUtl.GetCharIndex( Text, lineIndex, columnIndex );
			SetSelection( index, index );
		}

		public void GetSelection( out int begin, out int end )
		{
			begin = SelectionStart;
			end = begin + SelectedText.Length; // Mono's SelectionLength counts a line break as two
		}

		public void SetSelection( int anchor, int caret )
		{
			_Anchor = anchor;
			_Caret = caret;
			Select( Math.Min(anchor, caret), 0 ); // else Mono may keep a wrong end over a line break
			// The length is the same whichever end holds the caret.
			Select( Math.Min(anchor, caret), Math.Abs(caret - anchor) );
		}
		#endregion

		#region Lines
		public int GetLineCount()
		{
			return LineUtl.GetLineCount( Text );
		}

		public int GetLineHeadIndex( int lineIndex )
		{
			return LineUtl.GetLineHeadIndex( Text, lineIndex );
		}

		public int GetLineIndexFromCharIndex( int charIndex )
		{
			return LineUtl.GetLineIndexFromCharIndex( Text, charIndex );
		}

		public int GetLineLength( int lineIndex )
		{
			return LineUtl.GetLineLength( Text, lineIndex );
		}

		public string GetLineContent( int lineIndex )
		{
			return LineUtl.GetLineContent( Text, lineIndex );
		}

		public string GetWordAt( int charIndex )
		{
			return LineUtl.GetWordAt( Text, charIndex );
		}

		public string GetText( EolCode eolCode )
		{
			return LineUtl.ConvertEol( Text, eolCode );
		}

		/// <summary>
		/// Replaces the selection with the text and puts the caret after it.
		/// </summary>
		public void Replace( string text )
		{
			// The start is read before the text is assigned, because assigning moves the
			// selection. Replacing at 5 with "ab" leaves the caret at 7.
			int begin = SelectionStart;
			SelectedText = text;
			SetSelection( begin + text.Length, begin + text.Length );
		}
		#endregion
	}
}
