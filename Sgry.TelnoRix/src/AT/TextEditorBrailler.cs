using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Shows the caret line of the focused registered text editor on the braille display,
	/// and moves the caret by the display's touch cursors and line-shift keys.
	/// </summary>
	public class TextEditorBrailler : IControlBrailler<ITextEditor>
	{
		#region Fields
		static TextEditorBrailler _Inst;
		List<ITextEditor> _Editors = new List<ITextEditor>( 4 );
		ITextEditor _ActiveEditor;
		#endregion

		#region Init / Dispose
		/// <summary>
		/// Gets the brailler that the whole program shares. It is made on first use.
		/// </summary>
		public static TextEditorBrailler Inst
		{
			get
			{
				if( _Inst == null )
					_Inst = new TextEditorBrailler();
				return _Inst;
			}
		}

		TextEditorBrailler()
		{
			NbsEngine.Instance.WinPinMessageReceived += NbsEngine_WinPinMessageReceived;
			NbsEngine.Instance.TouchCursorPressed += NbsEngine_TouchCursorPressed;
			NbsEngine.Instance.ShiftToNextLine += NbsEngine_ShiftToNextLine;
			NbsEngine.Instance.ShiftToPreviousLine += NbsEngine_ShiftToPreviousLine;
			NbsEngine.Instance.KeyDown += NbsEngine_KeyDown;
		}

		/// <summary>
		/// Un-registers every editor and the engine's event handlers; the next Inst makes a new one.
		/// </summary>
		public void Dispose()
		{
			NbsEngine.Instance.WinPinMessageReceived -= NbsEngine_WinPinMessageReceived;
			NbsEngine.Instance.TouchCursorPressed -= NbsEngine_TouchCursorPressed;
			NbsEngine.Instance.ShiftToNextLine -= NbsEngine_ShiftToNextLine;
			NbsEngine.Instance.ShiftToPreviousLine -= NbsEngine_ShiftToPreviousLine;
			NbsEngine.Instance.KeyDown -= NbsEngine_KeyDown;
			Clear();
			if( _Inst == this )
				_Inst = null;
		}
		#endregion

		#region Registration
		public void Add( ITextEditor editor )
		{
			Control control = (Control)editor;
			_Editors.Add( editor );
			control.GotFocus += Editor_GotFocus;
			control.Leave += Editor_Leave;
			control.KeyUp += Editor_KeyUp;
			control.MouseUp += Editor_MouseUp;
			control.TextChanged += Editor_TextChanged;
			if( editor.Focused )
				Editor_GotFocus( editor, EventArgs.Empty );
		}

		public void Remove( ITextEditor editor )
		{
			Control control = (Control)editor;
			control.GotFocus -= Editor_GotFocus;
			control.Leave -= Editor_Leave;
			control.KeyUp -= Editor_KeyUp;
			control.MouseUp -= Editor_MouseUp;
			control.TextChanged -= Editor_TextChanged;
			_Editors.Remove( editor );
			if( _ActiveEditor == editor )
				_ActiveEditor = null;
		}

		public void Clear()
		{
			while( 0 < _Editors.Count )
			{
				Remove( _Editors[_Editors.Count - 1] );
			}
		}
		#endregion

		#region Display
		/// <summary>
		/// Writes the caret line of the active editor, when it has the focus and the display is
		/// attached; the display is locked for this program first.
		/// </summary>
		public void UpdateDisplay()
		{
			if( CanHandleEvent() == false )
				return;

			ITextEditor editor = _ActiveEditor;
			int lineIndex, caretColumn;
			editor.GetCaretIndex( out lineIndex, out caretColumn );
			int lineHead = editor.GetLineHeadIndex( lineIndex );
			string line = editor.GetLineContent( lineIndex );

			// the selection as columns on the caret line
			int begin, end;
			editor.GetSelection( out begin, out end );
			int selBegin = Math.Max( begin - lineHead, 0 );
			int selEnd = Math.Min( end - lineHead, line.Length );
			if( begin == end || selEnd < selBegin )
			{
				selBegin = selEnd = caretColumn;
			}

			LineEndMark endMark = (lineIndex + 1 < editor.GetLineCount())
				? LineEndMark.HardLineBreak
				: LineEndMark.PageEnd;
			NbsEngine.Instance.CursorMode = CursorMode.Underline;
			NbsEngine.Instance.Write( line, selBegin, selEnd, null, endMark );
		}

		bool CanHandleEvent()
		{
			if( NbsEngine.Instance.IsAttached == false )
				return false;
			if( _ActiveEditor == null || _ActiveEditor.Focused == false )
				return false;
			if( NbsEngine.Instance.IsLocked == false )
				NbsEngine.Instance.Lock();
			return true;
		}
		#endregion

		#region Editor events
		void Editor_GotFocus( object sender, EventArgs e )
		{
			_ActiveEditor = (ITextEditor)sender;
			UpdateDisplay();
		}

		void Editor_Leave( object sender, EventArgs e )
		{
			if( _ActiveEditor == sender )
				_ActiveEditor = null;
		}

		void Editor_KeyUp( object sender, KeyEventArgs e )
		{
			UpdateDisplay();
		}

		void Editor_MouseUp( object sender, MouseEventArgs e )
		{
			UpdateDisplay();
		}

		void Editor_TextChanged( object sender, EventArgs e )
		{
			UpdateDisplay();
		}
		#endregion

		#region Engine events
		void NbsEngine_WinPinMessageReceived( object sender, NbsEngine.WinPinMessageEventArgs e )
		{
			if( CanHandleEvent() == false )
				return;
			int begin, end;
			_ActiveEditor.GetSelection( out begin, out end );
			NbsEngine.Instance.SendDataToDll( e.WParam, begin, end );
		}

		/// <summary>
		/// Moves the caret to the touched character of the caret line; with Shift, extends the
		/// selection to it.
		/// </summary>
		void NbsEngine_TouchCursorPressed( object sender, NbsEngine.TouchCursorPressedEventArgs e )
		{
			if( CanHandleEvent() == false )
				return;
			ITextEditor editor = _ActiveEditor;
			int lineIndex, caretColumn;
			editor.GetCaretIndex( out lineIndex, out caretColumn );
			string line = editor.GetLineContent( lineIndex );
			int newCaret = editor.GetLineHeadIndex( lineIndex )
				+ NbsEngine.SjisByteIndexToUnicodeIndex( line, e.ByteIndex );
			int anchor = newCaret;
			if( e.IsShiftDown )
			{
				int begin, end;
				editor.GetSelection( out begin, out end );
				anchor = (editor.GetCaretIndex() == begin) ? end : begin;
			}
			editor.SetSelection( anchor, newCaret );
			editor.ScrollToCaret();
			UpdateDisplay();
		}

		void NbsEngine_ShiftToNextLine( object sender, EventArgs e )
		{
			if( CanHandleEvent() == false )
				return;
			int lineIndex, caretColumn;
			_ActiveEditor.GetCaretIndex( out lineIndex, out caretColumn );
			if( lineIndex + 1 < _ActiveEditor.GetLineCount() )
				_ActiveEditor.SetCaretIndex( lineIndex + 1, 0 );
			else
				_ActiveEditor.SetCaretIndex( lineIndex, _ActiveEditor.GetLineLength(lineIndex) );
			_ActiveEditor.ScrollToCaret();
			UpdateDisplay();
		}

		void NbsEngine_ShiftToPreviousLine( object sender, EventArgs e )
		{
			if( CanHandleEvent() == false )
				return;
			int lineIndex, caretColumn;
			_ActiveEditor.GetCaretIndex( out lineIndex, out caretColumn );
			if( 0 < lineIndex )
				_ActiveEditor.SetCaretIndex( lineIndex - 1, _ActiveEditor.GetLineLength(lineIndex - 1) );
			else
				_ActiveEditor.SetCaretIndex( 0, 0 );
			_ActiveEditor.ScrollToCaret();
			UpdateDisplay();
		}

		/// <summary>
		/// The braille key is replayed as a real key press to the focused editor.
		/// </summary>
		void NbsEngine_KeyDown( object sender, KeyEventArgs e )
		{
			if( CanHandleEvent() == false )
				return;
			Win32.SendKeyDownEvent( e.KeyCode );
			Win32.SendKeyUpEvent( e.KeyCode );
			UpdateDisplay();
		}
		#endregion
	}
}
