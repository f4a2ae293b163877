/*
 * Drives the AiBEdit program end to end through AppLogic, its main form, and protected handlers
 * called by reflection. ModalAnswerer scripts each modal dialog in turn and records the message
 * texts it saw. Each test gets a fresh config folder from UseNewConfigFolder, starts the program
 * with StartApp, and ends with Stop or Dispose. Caret positions are read back as zero-based line
 * and column pairs. Editor text is compared with LF line ends whatever line ends the file on disk
 * holds.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Sgry.TelnoRix.AiBEdit;
using Sgry.TelnoRix.Gui;
using Sgry.TelnoRix.IO;
using Xunit;
using static Sgry.TelnoRix.Tests.AiBEditTestUtl;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel with each other, which matters here
	/// because they all share the process-wide Application.OpenForms.
	/// </summary>
	[Collection( "AiBEdit" )]
	public class AiBEditTests
	{
		[Fact]
		public void CommandLineOpensTheFileAtLineAndColumn()
		{
			string path = Path.Combine( UseNewConfigFolder(), "notes.txt" );
			File.WriteAllText( path, "one\r\ntwo\r\nthree\r\n" );
			string seen = null;
			// The entry point does not return while the editor runs, so the check must run from a
			// timer on that message loop; it polls every 50 ms until a visible AiBEditForm exists.
			var timer = new Timer{ Interval = 50 };
			timer.Tick += delegate
			{
				AiBEditForm form = Application.OpenForms.OfType<AiBEditForm>().FirstOrDefault( f => f.Visible );
				if( form == null )
					return;
				int line, column;
				((ITextEditor)form.TextBoxPanel.Controls[0]).GetCaretIndex( out line, out column );
				seen = string.Format( "{0} {1},{2}", form.Text, line, column );
				// Stopping first makes the state be read only once; closing the form ends the run,
				// so Invoke returns.
				timer.Stop();
				form.Close();
			};
			timer.Start();
			// Options are given as --name=value and the file comes as the last token, the form
			// CliOptionParser reads.
			typeof(AppLogic).Assembly.EntryPoint.Invoke( null, new object[]{ new[]{ "--line=3", "--column=2", path } } );
			timer.Dispose();
			Assert.Equal( "notes.txt - AiBEdit 2,1", seen );
		}

		[Fact]
		public void UnreadableFileIsReportedAndAnUntitledDocumentOpens()
		{
			string dir = UseNewConfigFolder();
			AppLogic app;
			// Single() on the recorded messages also proves that exactly one message box appeared.
			using( var answers = new ModalAnswerer( ModalAnswerer.Click("OK") ) )
			{
				app = StartApp( 0, 0, Path.Combine(dir, "missing.txt") );
				Assert.StartsWith( "Failed to open file \"missing.txt\".", answers.Messages.Single() );
			}
			Assert.Equal( "Untitled1", app.ActiveDocument.ToString() );
			Assert.Equal( "Untitled1 - AiBEdit", app.MainForm.Text );
			using( var answers = new ModalAnswerer( ModalAnswerer.Click("OK") ) ) // a folder cannot be read as a file
			{
				// OpenDocument reports the failure by returning false, after the message box.
				Assert.False( app.OpenDocument( dir ) );
				Assert.StartsWith( "Failed to open file", answers.Messages.Single() );
			}
			Stop( app );
		}

		[Fact]
		public void OpenSaveAsAndReloadKeepTextEncodingAndLineEnds()
		{
			string dir = UseNewConfigFolder();
			string sjisPath = Path.Combine( dir, "sjis.txt" ), utf8Path = Path.Combine( dir, "utf8.txt" );
			// The open dialog below is given only the path, so the Shift JIS encoding and the CRLF
			// ends must be found from the bytes.
			File.WriteAllBytes( sjisPath, TextFile.ShiftJis.GetBytes("日本語\r\nabc\r\n") );
			AppLogic app = StartApp( 0, 0, "" );
			using( new ModalAnswerer( ModalAnswerer.ChooseFile(sjisPath) ) )
				app.OpenDocument();
			Document doc = app.ActiveDocument;
			Assert.Same( doc, app.Documents.Single() ); // the untouched untitled one was replaced
			// The editor holds LF text, while the CRLF is kept on the document's EolCode for
			// saving.
			Assert.Equal( "日本語\nabc\n", doc.Editor.Text );
			Assert.Equal( 932, doc.Encoding.CodePage );
			Assert.Equal( EolCode.CRLF, doc.EolCode );

			doc.Editor.SetCaretIndex( 2, 0 );
			doc.Editor.Replace( "x" );
			Assert.Equal( "sjis.txt* - AiBEdit", app.MainForm.Text );
			// The delegate runs on the save dialog before the file is chosen, switching it to
			// UTF-8 with a BOM and LF line ends.
			using( new ModalAnswerer( ModalAnswerer.ChooseFile(utf8Path, delegate( Form form )
				{
					var dlg = (Sgry.TelnoRix.AiBEdit.SaveFileDialog)form;
					dlg.Encoding = Encoding.UTF8;
					dlg.WithBom = true;
					dlg.EolCode = EolCode.LF;
				}) ) )
			{
				Assert.True( app.SaveDocumentAs() );
			}
			// Expected bytes: the three-byte UTF-8 BOM, then the text with LF ends and no break
			// after "x".
			Assert.Equal( new byte[]{ 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes("日本語\nabc\nx")), File.ReadAllBytes(utf8Path) );
			Assert.Equal( "utf8.txt - AiBEdit", app.MainForm.Text );

			// changed by another program while changed here and not active: the questions on
			// activation reload it
			doc.Editor.Replace( "y" );
			// The new untitled document becomes active, which leaves doc inactive while its file
			// changes; the write time is pushed a minute ahead so it is later than the time
			// recorded at save.
			app.CreateUntitledDocument();
			File.WriteAllText( utf8Path, "新しい\r\n", new UTF8Encoding(true) );
			File.SetLastWriteTime( utf8Path, DateTime.Now.AddMinutes(1) );
			using( var answers = new ModalAnswerer( ModalAnswerer.Click("Yes"), ModalAnswerer.Click("Yes") ) )
			{
				// OnActivated is protected, so Call invokes it by reflection; the first Yes agrees
				// to reload, and the second agrees to discard the unsaved "y".
				Call( app.MainForm, "OnActivated", EventArgs.Empty );
				Assert.Equal( new[]{ "utf8.txt was modified by other program. Reload file?",
					"utf8.txt was changed. Are you sure to discard changes?" }, answers.Messages );
			}
			// After the reload, the BOM and CRLF come from the new file, not from the choices made
			// at save.
			Assert.Equal( "新しい\n", doc.Editor.Text );
			Assert.False( doc.IsModified );
			Assert.True( doc.WithBom );
			Assert.Equal( EolCode.CRLF, doc.EolCode );
			Stop( app );
		}

		[Fact]
		public void OpeningATypedNameThatDoesNotExistCreatesIt()
		{
			string path = Path.Combine( UseNewConfigFolder(), "new.txt" );
			AppLogic app = StartApp( 0, 0, "" );
			using( new ModalAnswerer( ModalAnswerer.ChooseFile(path) ) )
				app.MainForm.Menu.MenuItems[0].MenuItems[1].PerformClick(); // File > Open
			// Choosing a name that does not exist creates the file on disk as well as opening it.
			Assert.True( File.Exists(path) );
			Assert.Equal( path, app.ActiveDocument.Path );
			Stop( app );
		}

		[Fact]
		public void ClosingAndExitingWithChangesAskToSave()
		{
			string dir = UseNewConfigFolder();
			string path = Path.Combine( dir, "a.txt" );
			File.WriteAllText( path, "a\n" );
			AppLogic app = StartApp( 0, 0, path );
			Document doc = app.ActiveDocument;
			doc.Editor.Replace( "1" );
			// CloseDocument returns true when the close is cancelled and false once the document
			// is gone.
			using( new ModalAnswerer( ModalAnswerer.Click("Cancel") ) )
				Assert.True( app.CloseDocument() );
			Assert.Same( doc, app.ActiveDocument );
			using( var answers = new ModalAnswerer( ModalAnswerer.Click("Yes") ) )
			{
				Assert.False( app.CloseDocument() );
				Assert.Equal( "a.txt has been modified. Save before close?", answers.Messages.Single() );
			}
			// Yes saves before closing, so the "1" inserted at the start of the file is on disk.
			Assert.Equal( "1a\n", File.ReadAllText(path) );
			Assert.Null( app.ActiveDocument );
			// With no document left, the title is the product name alone.
			Assert.Equal( "AiBEdit", app.MainForm.Text );

			app.CreateUntitledDocument();
			app.ActiveDocument.Editor.Replace( "z" );
			// Cancel on the exit question stops the whole close, so the modified untitled document
			// stays.
			using( new ModalAnswerer( ModalAnswerer.Click("Cancel") ) )
				app.MainForm.Close();
			Assert.Single( app.Documents );
			app.CreateUntitledDocument();
			app.ActiveDocument.Editor.Replace( "y" );
			// the active one is not saved; the other one is saved with its own text
			using( new ModalAnswerer( ModalAnswerer.Click("No"), ModalAnswerer.Click("Yes"), ModalAnswerer.ChooseFile(Path.Combine(dir, "u1.txt")) ) )
				app.MainForm.Close();
			Assert.Empty( app.Documents );
			// GetFiles lists only the top folder, so the settings in the AiBEdit subfolder do not
			// appear here.
			Assert.Equal( new[]{ "a.txt", "u1.txt" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n) );
			Assert.Equal( "z", File.ReadAllText(Path.Combine(dir, "u1.txt")) );
			// Closing the main form writes the settings file.
			Assert.True( File.Exists(Path.Combine(dir, "AiBEdit", "AiBEdit.ini")) );
			app.Dispose();
		}

		[Fact]
		public void RecentFilesMenuReopensAFileAtItsCaretWithItsEncodingAfterARestart()
		{
			string path = Path.Combine( UseNewConfigFolder(), "m.txt" );
			// The file is written in code page 51932, and the open dialog's single ComboBox in its
			// Panel is set to the matching entry, so the encoding is chosen rather than detected.
			Encoding eucJp = Encoding.GetEncoding( 51932 );
			File.WriteAllBytes( path, eucJp.GetBytes("いろは\nにほへと\n") );
			AppLogic app = StartApp( 0, 0, "" );
			using( new ModalAnswerer( ModalAnswerer.ChooseFile(path, f => f.Controls.OfType<Panel>().Single().Controls.OfType<ComboBox>().Single().SelectedIndex = 5) ) ) // EUC-JP
				app.OpenDocument();
			// The caret is set on the document before CloseDocument; Stop and a fresh StartApp
			// then show that the recent list, with caret and encoding, is kept across a restart.
			app.ActiveDocument.SetCaretIndex( 1, 2 );
			app.CloseDocument();
			Stop( app );

			app = StartApp( 0, 0, "" );
			MenuItem item = app.MainForm.MruMenu.MenuItems[0];
			// The label of a recent item is its zero-based index, then the file name without its
			// folder.
			Assert.Equal( "0 m.txt", item.Text );
			item.PerformClick();
			int line, column;
			app.ActiveDocument.GetCaretIndex( out line, out column );
			Assert.Equal( "いろは\nにほへと\n 1,2 51932 LF", string.Format("{0} {1},{2} {3} {4}",
				app.ActiveDocument.Editor.Text, line, column, app.ActiveDocument.Encoding.CodePage, app.ActiveDocument.EolCode) );
			Stop( app );
		}

		[Fact]
		public void DocumentsSwitchByCtrlTabWindowMenuAndTabsWithTheModeMenuFollowing()
		{
			string dir = UseNewConfigFolder();
			string a = Path.Combine( dir, "a.cs" ), b = Path.Combine( dir, "b.rb" );
			File.WriteAllText( a, "class A {}" );
			File.WriteAllText( b, "def b; end" );
			AppLogic app = StartApp( 0, 0, a );
			app.OpenDocument( b );
			app.CreateUntitledDocument();
			AiBEditForm form = app.MainForm;
			// state gives the active document's name and the single checked item of the mode menu.
			Func<string> state = () => app.ActiveDocument.DisplayName + " "
				+ form.EditModeMenu.MenuItems.Cast<MenuItem>().Single( mi => mi.Checked ).Text;
			// The first four Window menu items are not document items, so Skip(4) leaves one item
			// per document, each labelled with '&' and its index.
			Assert.Equal( new[]{ "&0 a.cs", "&1 b.rb", "&2 Untitled1" },
						  form.WindowMenu.MenuItems.Cast<MenuItem>().Skip(4).Select(mi => mi.Text) );
			Assert.Equal( "Untitled1 Text", state() );

			// Ctrl+Tab steps from the most recently used document while Ctrl is held
			CtrlTab( form, 1, false );
			Assert.Equal( "b.rb Ruby", state() );
			CtrlTab( form, 2, false );
			Assert.Equal( "a.cs C#", state() );
			CtrlTab( form, 1, true );
			Assert.Equal( "Untitled1 Text", state() );

			// MenuItems[5] is the second document item, b.rb; choosing Java changes only the
			// active document's mode.
			form.WindowMenu.MenuItems[5].PerformClick();
			Assert.Equal( "b.rb Ruby", state() );
			form.EditModeMenu.MenuItems.Cast<MenuItem>().Single( mi => mi.Text == "Java" ).PerformClick();
			Assert.Equal( "b.rb Java", state() );

			// A middle click at (3,3) hits the first tab and closes it; that tab is a.cs, so tabs
			// follow opening order, not use order.
			Call( form.TabControl, "OnMouseUp", new MouseEventArgs(MouseButtons.Middle, 1, 3, 3, 0) );
			Assert.Equal( new[]{ "b.rb", "Untitled1" }, app.Documents.Select(d => d.DisplayName).OrderBy(n => n) );
			// A left click on the same spot activates the new first tab, b.rb, which keeps its
			// Java mode.
			Call( form.TabControl, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 3, 3, 0) );
			Assert.Equal( "b.rb Java", state() );
			CtrlTab( form, 1, false );
			Assert.Equal( "Untitled1 Text", state() );
			// numbered in order after a close, and whole from the eleventh on
			for( int i = 0; i < 9; i++ )
				app.CreateUntitledDocument();
			// The nine new documents are Untitled2 to Untitled10, so index 10 falls on Untitled10.
			Assert.Equal( new[]{ "&0 b.rb", "&1 Untitled1", "&10 Untitled10" },
						  form.WindowMenu.MenuItems.Cast<MenuItem>().Skip(4).Select(mi => mi.Text).Where((t, i) => i < 2 || i == 10) );
			Stop( app );
		}

		[Theory]
		[InlineData( false )]
		[InlineData( true )]
		public void EditorsGiveLfLinesAndIndexesAcrossLineBreaks( bool azuki )
		{
			// the Azuki control may hold CRLF; RichEdit gets LF text
			using( Control control = azuki ? (Control)new AzukiEdit() : new SgRichEdit() )
			{
				// The Azuki control is given CRLF text and RichEdit is given LF text, yet both
				// report LF text with one index per line break.
				control.Text = azuki ? "ab\r\ncd\r\nef" : "ab\ncd\nef";
				ITextEditor editor = (ITextEditor)control;
				editor.SetCaretIndex( 2, 1 );
				Assert.Equal( "ab\ncd\nef 7", editor.Text + " " + editor.GetCaretIndex() );
				editor.SetSelection( 2, 4 );
				// With the anchor at 4 and the caret at 1, the selection covers indexes 1 to 4,
				// "b\nc", and the caret reads 1.
				editor.SetSelection( 4, 1 );
				Assert.Equal( "b\nc 1", editor.SelectedText + " " + editor.GetCaretIndex() );
				editor.Replace( "X\nY" );
				Assert.Equal( "aX\nYd\nef 1", editor.Text + " " + editor.GetLineIndexFromCharIndex(editor.GetCaretIndex()) );
			}
		}

		/// <summary>
		/// Presses Tab the times given with Ctrl (and Shift) held, then releases Ctrl.
		/// </summary>
		static void CtrlTab( AiBEditForm form, int times, bool shift )
		{
			// Each call steps once through the documents; the Ctrl key-up afterwards ends the
			// switch, making the reached document the most recently used.
			for( int i = 0; i < times; i++ )
				Call( form, "ProcessCmdKey", new Message(), Keys.Control | Keys.Tab | (shift ? Keys.Shift : Keys.None) );
			Call( form, "OnKeyUp", new KeyEventArgs(Keys.ControlKey) );
		}
	}
}
