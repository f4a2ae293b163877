/*
 * Editor commands, each a delegate taking the application object that reads the active document's
 * editor and acts on it. Most begin by fetching the active document and either beep or return
 * quietly when there is none. Results are shown by moving the caret or selection and then calling
 * ScrollToCaret, or by speaking through AutoSpeaker. Find writes the chosen condition into
 * AppConfig.FindCondition, which FindNext and FindPrevious then read, so a search pattern must be
 * stored there before either can find anything.
 */
namespace Sgry.TelnoRix.AiBEdit
{
	using System.IO;
	using System.Windows.Forms;
	using Sgry.Azuki;
	using Sgry.Azuki.WinForms;
	using Sgry.TelnoRix.AT;
	using Sgry.TelnoRix.Gui;
	
	static class Actions
	{
		/// <summary>
		/// Converts between the editor's 0-based line index and the 1-based number shown in the
		/// dialog: caret on line index 4 shows 5, and entering 10 puts the caret at line index 9,
		/// column 0.
		/// </summary>
		public static readonly AiBEditAction GoToLine = delegate( AppLogic appLogic )
		{
			Document doc = appLogic.ActiveDocument;
			if( doc == null )
			{
				Sgry.Win32.MessageBeep_Notify();
				return;
			}

			int lineIdx, colIdx;
			doc.Editor.GetCaretIndex( out lineIdx, out colIdx );

			using( var dlg = new GotoLineDialog() )
			{
				dlg.StartPosition = FormStartPosition.CenterParent;
				dlg.LineNumber = (lineIdx + 1);
				// The main form is passed as owner so CenterParent centres the dialog over it.
				var result = dlg.ShowDialog( appLogic.MainForm );
				if( result != DialogResult.OK )
					return;

				// moves the caret and update screen
				doc.Editor.SetCaretIndex( dlg.LineNumber - 1, 0 );
				doc.Editor.ScrollToCaret();
			}
		};

		public static readonly AiBEditAction GoToMatchedBracket = delegate( AppLogic appLogic )
		{
			var doc = appLogic.ActiveDocument;
			if( doc == null )
			{
				Sgry.Win32.MessageBeep_Notify();
				return;
			}
			var editor = doc.Editor;

			// The caret is taken as a character offset into the whole text, which is what
			// FindMatchedBracket searches; -1 from it means no matching bracket, answered with a
			// beep.
			int charIdx = editor.GetCaretIndex();
			int newIdx = FindLogic.FindMatchedBracket( editor.Text, charIdx );
			if( -1 == newIdx )
			{
				Sgry.Win32.MessageBeep_Notify();
				return;
			}

			// Equal start and end move the caret to the bracket without selecting anything.
			editor.SetSelection( newIdx, newIdx );
			editor.ScrollToCaret();

			int lineIdx, colIdx;
			editor.GetCaretIndex( out lineIdx, out colIdx );
			// This English format is only the fallback used when the localizer has no string for
			// the key.
			var fmt = "line {0} column {1}";
			fmt = AppLogic.Localizer.TryGetString( "AiBEditForm.Msg_SayCurrentLine", fmt );
			string msg = string.Format( fmt, lineIdx+1, colIdx+1 );
			AutoSpeaker.Instance.Speak( msg );
		};

		public static readonly AiBEditAction SpeakCaretPos = delegate( AppLogic appLogic )
		{
			var doc = appLogic.ActiveDocument;
			if( doc == null )
				return;

			int lineIdx, colIdx;
			doc.Editor.GetCaretIndex( out lineIdx, out colIdx );

			string msg;
			string msgFmt = AppLogic.Localizer.TryGetString( "AiBEditForm.Msg_SayCurrentLine", "line {0}  column {1}" );
			msg = string.Format( msgFmt, (lineIdx + 1), (colIdx + 1) );
			// Without a live speech engine the same position text is shown in a message box
			// instead.
			if( AutoSpeaker.IsAlive() )
				AutoSpeaker.Instance.Speak( msg );
			else
				NbsMessageBox.Show( appLogic.MainForm, msg );
		};

		public static readonly AiBEditAction SpeakSelection = delegate( AppLogic appLogic )
		{
			var doc = appLogic.ActiveDocument;
			if( doc == null )
				return;

			// The selection is spoken as it is, so an empty selection passes an empty string.
			AutoSpeaker.Instance.Speak( doc.Editor.SelectedText );
		};

		public static readonly AiBEditAction SpeakLine = delegate( AppLogic appLogic )
		{
			var doc = appLogic.ActiveDocument;
			if( doc == null )
				return;

			// The caret's character offset is turned into a line index so the whole line's content
			// can be fetched.
			int charIdx = doc.Editor.GetCaretIndex();
			int lineIdx = doc.Editor.GetLineIndexFromCharIndex( charIdx );
			string str = doc.Editor.GetLineContent( lineIdx );

			// Stop comes first so speech already in progress is cut off before the line is read.
			AutoSpeaker.Instance.Stop();
			AutoSpeaker.Instance.Speak( str );
		};

		public static readonly AiBEditAction Find = delegate( AppLogic appLogic )
		{
			var editor = appLogic.ActiveDocument.Editor;

			// A new condition is built from the stored one and written back only when the dialog
			// is not cancelled.
			var cond = new FindCondition( AppConfig.FindCondition );

			//  initializes the pattern to find.
			if( editor.SelectedText.Length == 0 )
			{
				// With no selection the word at the caret seeds the pattern; a null word becomes
				// an empty pattern.
				cond.Pattern = editor.GetWordAt( editor.GetCaretIndex() );
				if( cond.Pattern == null )
					cond.Pattern = "";
			}
			else
				cond.Pattern = editor.SelectedText;

			//  shows dialog and starts the search if required.
			using( var dlg = new FindDialog(ref cond) )
			{
				var result = dlg.ShowDialog( appLogic.MainForm );
				if( result == DialogResult.Cancel )
					return;

				// Stored before searching because FindNext and FindPrevious read
				// AppConfig.FindCondition, not the local copy.
				AppConfig.FindCondition = cond;
				if( dlg.FindBackward )
					FindPrevious( appLogic );
				else
					FindNext( appLogic );
			}
		};

		public static readonly AiBEditAction FindNext = delegate( AppLogic appLogic )
		{
			var editor = appLogic.ActiveDocument.Editor;

			//  if no word registered, do nothing.
			if( AppConfig.FindCondition.Pattern == string.Empty )
			{
				Sgry.Win32.MessageBeep_Notify();
				return;
			}

			//  try find
			int newCaretIdx;  int matchLen;
			// On success the out values give the match start and length; a match at offset 20 with
			// length 5 selects 20 to 25.
			bool found = FindLogic.FindNext( editor, AppConfig.FindCondition,
			                                 out newCaretIdx, out matchLen );

			//  if nothing was found, notifies it.
			if( !found )
			{
				Sgry.Win32.MessageBeep_Notify();
				return;
			}

			//  selects the word found and move caret to there.
			editor.SetSelection( newCaretIdx, newCaretIdx+matchLen );
			editor.ScrollToCaret();
		};

		public static readonly AiBEditAction FindPrevious = delegate( AppLogic appLogic )
		{
			var editor = appLogic.ActiveDocument.Editor;

			//  if no word registered, do nothing.
			if( AppConfig.FindCondition.Pattern == string.Empty )
			{
				Sgry.Win32.MessageBeep_Notify();
				return;
			}

			//  try find
			int newCaretIdx;  int matchLen;
			// Mirror of FindNext searching backwards, with the same empty-pattern beep and
			// selection of the match.
			bool found = FindLogic.FindPrevious( editor, AppConfig.FindCondition,
			                                     out newCaretIdx, out matchLen );

			//  if nothing was found, notifies it.
			if( !found )
			{
				Sgry.Win32.MessageBeep_Notify();
				return;
			}

			//  selects the word found and move caret to there.
			editor.SetSelection( newCaretIdx, newCaretIdx+matchLen );
			editor.ScrollToCaret();
		};

		public static readonly AiBEditAction ShowDocumentList = delegate( AppLogic app )
		{
			// With no open documents there is nothing to list, so the command only beeps.
			if( app.Documents.Count == 0 )
			{
				Sgry.Win32.MessageBeep_Notify();
				return;
			}

			using( var dlg = new DocumentListDialog(app.Documents, app.ActiveDocument) )
			{
				var dlgResult = dlg.ShowDialog( app.MainForm );

				//  because resize event is unexpectedly fired when the form is destroyed,
				//  updates the screen here.
				if( dlgResult != DialogResult.OK )
				{
					TextEditorBrailler.Inst.UpdateDisplay();
					return;
				}

				// selects
				app.DocViewMan_Activate( dlg.SelectedDocument );
			}
		};

		public static readonly AiBEditAction ShowOutlineDialog = delegate( AppLogic app )
		{
			var doc = app.ActiveDocument;
			if( doc == null )
				return;

			ITextEditor editor = doc.Editor;
			int newCaret = doc.FileType.ShowOutline( app.MainForm,
			                                         editor.Text, editor.GetCaretIndex() );
			// A negative return means no selection; 0 is an entry at the very start of the text.
			if( 0 <= newCaret )
			{
				editor.SetCaretIndex( editor.GetLineIndexFromCharIndex(newCaret), 0 );
				editor.ScrollToCaret();
			}
			else
			{
				//  because resize event is unexpectedly fired when the form is destroyed,
				//  updates the screen here.
				TextEditorBrailler.Inst.UpdateDisplay();
			}
		};

		public static readonly AiBEditAction LaunchAiBTerminal = delegate( AppLogic app )
		{
			var launcher = new System.Diagnostics.Process();
			try
			{
				// determines directory where AiBTerminal is installed.
				string execDir = Path.GetDirectoryName( Application.ExecutablePath );
				string docDir;
				// The executable's folder is the default working directory; it is replaced by the
				// active document's folder only when that folder exists.
				string wd = execDir;
				if( app.ActiveDocument != null )
				{
					docDir = Path.GetDirectoryName( app.ActiveDocument.Path );
					if( Directory.Exists(docDir) )
						wd = docDir;
				}

				// launch
				launcher.StartInfo.FileName = Path.Combine( execDir, "AiBTerminal.exe" );
				launcher.StartInfo.WorkingDirectory = wd;
				// With ErrorDialog off, a failed start surfaces as a Win32Exception, which is
				// caught below to show a localized message.
				launcher.StartInfo.ErrorDialog = false;
				launcher.Start();
			}
			catch( System.ComponentModel.Win32Exception )
			{
				string msg = AppLogic.Localizer.TryGetString( "AiBEditForm.Msg_FailedToLaunchAiBTerminal",
				                                              "Failed to launch AiB Terminal. AiB Tools was not install properly." );
				NbsMessageBox.Show( app.MainForm, msg, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			finally
			{
				// Disposing releases only this Process object; a terminal that has started keeps
				// running.
				launcher.Dispose();
			}
		};
	}
}
