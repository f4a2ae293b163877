using System;
using System.Windows.Forms;
using Sgry.Azuki.WinForms;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// The suite's text editor control on the Azuki editor component, with auto-indent and
	/// smart Home. The control may hold CRLF line ends; as an ITextEditor it shows its text and
	/// indexes with LF line ends.
	/// </summary>
	public class AzukiEdit : AzukiControl, ITextEditor
	{
		#region Fields
		bool _IsDirty;
		bool _UseSmartHome;
		AutoIndentMode _AutoIndentMode = AutoIndentMode.None;
		int _Anchor, _Caret; // the selection last set, to know on which end the caret is
		#endregion

		public AzukiEdit()
		{
			HideSelection = false;
		}

		#region Text
		string ITextEditor.Text
		{
			get{ return LfText; }
			set{ base.Text = value.Replace( "\n", Environment.NewLine ); }
		}

		string ITextEditor.SelectedText
		{
			get{ return base.SelectedText.Replace( "\r\n", "\n" ); }
			set{ base.SelectedText = value.Replace( "\n", Environment.NewLine ); }
		}

		string LfText
		{
			get{ return base.Text.Replace( "\r\n", "\n" ); }
		}

		/// <summary>
		/// Converts an index of the control's text into one of the LF text.
		/// </summary>
		int ToLfIndex( int index )
		{
			string text = base.Text;
			int lfIndex = index;
			for( int i = 0; i < index && i + 1 < text.Length; i++ )
			{
				if( text[i] == '\r' && text[i + 1] == '\n' )
					lfIndex--;
			}
			return lfIndex;
		}

		/// <summary>
		/// Converts an index of the LF text into one of the control's text.
		/// </summary>
		int ToNativeIndex( int lfIndex )
		{
			string text = base.Text;
			int index = 0;
			for( int n = 0; n < lfIndex && index < text.Length; n++ )
			{
				if( text[index] == '\r' && index + 1 < text.Length && text[index + 1] == '\n' )
					index++;
				index++;
			}
			return index;
		}
		#endregion

		#region Dirty state
		public event EventHandler DirtyStateChanged;

		public bool IsDirty
		{
			get{ return _IsDirty; }
			set
			{
				if( _IsDirty == value )
					return;
				_IsDirty = value;
				if( DirtyStateChanged != null )
					DirtyStateChanged( this, EventArgs.Empty );
			}
		}

		protected override void OnTextChanged( EventArgs e )
		{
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
			LineUtl.HandleEditingKey( this, e, ReadOnly ? AutoIndentMode.None : _AutoIndentMode, _UseSmartHome );
			base.OnKeyDown( e );
		}
		#endregion

		#region Caret and selection
		public int GetCaretIndex()
		{
			int begin, end;
			GetSelection( out begin, out end );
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
			int index = LineUtl.GetCharIndex( LfText, lineIndex, columnIndex );
			SetSelection( index, index );
		}

		public void GetSelection( out int begin, out int end )
		{
			begin = ToLfIndex( SelectionStart );
			end = begin + ((ITextEditor)this).SelectedText.Length; // Mono's SelectionLength miscounts line breaks
		}

		public void SetSelection( int anchor, int caret )
		{
			_Anchor = anchor;
			_Caret = caret;
			int begin = ToNativeIndex( Math.Min(anchor, caret) );
			Select( begin, 0 ); // else Mono may keep a wrong end over a line break
			Select( begin, ToNativeIndex(Math.Max(anchor, caret)) - begin );
		}
		#endregion

		#region Lines
		public int GetLineCount()
		{
			return LineUtl.GetLineCount( LfText );
		}

		public int GetLineHeadIndex( int lineIndex )
		{
			return LineUtl.GetLineHeadIndex( LfText, lineIndex );
		}

		public int GetLineIndexFromCharIndex( int charIndex )
		{
			return LineUtl.GetLineIndexFromCharIndex( LfText, charIndex );
		}

		public int GetLineLength( int lineIndex )
		{
			return LineUtl.GetLineLength( LfText, lineIndex );
		}

		public string GetLineContent( int lineIndex )
		{
			return LineUtl.GetLineContent( LfText, lineIndex );
		}

		public string GetWordAt( int charIndex )
		{
			return LineUtl.GetWordAt( LfText, charIndex );
		}

		public string GetText( EolCode eolCode )
		{
			return LineUtl.ConvertEol( LfText, eolCode );
		}

		/// <summary>
		/// Replaces the selection with the text and puts the caret after it.
		/// </summary>
		public void Replace( string text )
		{
			int begin, end;
			GetSelection( out begin, out end );
			((ITextEditor)this).SelectedText = text;
			SetSelection( begin + text.Length, begin + text.Length );
		}
		#endregion
	}
}
