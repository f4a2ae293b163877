using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Speaks what the keyboard does in registered AzukiEdits: moving the caret to another line
	/// speaks that line, and extending a selection speaks the part added to it.
	/// </summary>
	public class AzukiEditReader : IDisposable
	{
		#region Fields
		List<AzukiEdit> _Editors = new List<AzukiEdit>( 4 );
		AzukiEdit _LastEditor; // the editor whose state the fields below hold
		int _LastLine, _LastAnchor, _LastCaret;
		bool _SpeaksAfterCaretOnLineChange, _SpeaksChangedPartOnSelect;
		#endregion

		/// <summary>
		/// Gets or sets whether a line reached is spoken from the caret rather than whole.
		/// </summary>
		public bool SpeaksAfterCaretOnLineChange
		{
			get{ return _SpeaksAfterCaretOnLineChange; }
			set{ _SpeaksAfterCaretOnLineChange = value; }
		}

		/// <summary>
		/// Gets or sets whether extending a selection speaks the part added to it.
		/// </summary>
		public bool SpeaksChangedPartOnSelect
		{
			get{ return _SpeaksChangedPartOnSelect; }
			set{ _SpeaksChangedPartOnSelect = value; }
		}

		#region Registration
		public void Add( AzukiEdit editor )
		{
			_Editors.Add( editor );
			editor.GotFocus += Editor_GotFocus;
			editor.KeyUp += Editor_KeyUp;
		}

		public void Remove( AzukiEdit editor )
		{
			editor.GotFocus -= Editor_GotFocus;
			editor.KeyUp -= Editor_KeyUp;
			_Editors.Remove( editor );
			if( _LastEditor == editor )
				_LastEditor = null;
		}

		public void Dispose()
		{
			while( 0 < _Editors.Count )
				Remove( _Editors[_Editors.Count - 1] );
		}
		#endregion

		#region Event handlers
		void Editor_GotFocus( object sender, EventArgs e )
		{
			AzukiEdit editor = (AzukiEdit)sender;
			int caret = editor.GetCaretIndex();
			Remember( editor, caret, caret );
		}

		void Editor_KeyUp( object sender, KeyEventArgs e )
		{
			AzukiEdit editor = (AzukiEdit)sender;
			int begin, end, anchor, caret;
			editor.GetSelection( out begin, out end );
			if( begin != end && editor == _LastEditor && (_LastAnchor == begin || _LastAnchor == end) )
			{
				// the control does not tell on which end its caret is; the anchor stayed
				anchor = _LastAnchor;
				caret = (anchor == begin) ? end : begin;
			}
			else
			{
				caret = editor.GetCaretIndex();
				anchor = (caret == begin) ? end : begin;
			}
			if( editor != _LastEditor )
			{
				Remember( editor, anchor, caret );
				return;
			}

			string text = null;
			int lineIndex = editor.GetLineIndexFromCharIndex( caret );
			if( begin != end )
			{
				// extended when the anchor stays and the caret moves on away from it
				if( SpeaksChangedPartOnSelect && anchor == _LastAnchor
				 && Math.Abs(_LastCaret - anchor) < Math.Abs(caret - anchor)
				 && 0 <= (_LastCaret - anchor) * (caret - anchor) )
				{
					text = ((ITextEditor)editor).Text.Substring( Math.Min(_LastCaret, caret),
																 Math.Abs(caret - _LastCaret) );
				}
			}
			else if( lineIndex != _LastLine )
			{
				text = editor.GetLineContent( lineIndex );
				if( SpeaksAfterCaretOnLineChange )
					text = text.Substring( caret - editor.GetLineHeadIndex(lineIndex) );
			}
			Remember( editor, anchor, caret );

			if( text != null )
			{
				AutoSpeaker.Instance.Stop();
				AutoSpeaker.Instance.Speak( text );
			}
		}

		void Remember( AzukiEdit editor, int anchor, int caret )
		{
			_LastEditor = editor;
			_LastAnchor = anchor;
			_LastCaret = caret;
			_LastLine = editor.GetLineIndexFromCharIndex( caret );
		}
		#endregion
	}
}
