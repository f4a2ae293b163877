/*
 * Runs AiBEdit end to end through its real main form. Tests click menu items by their visible
 * text, feed keys by calling the editor's protected key handlers through reflection, and answer
 * each modal dialog in turn with ModalAnswerer. Speech is read back from the log named by
 * AIB_SPEECH_LOG, and Braille output from the display log. Take reads a log and deletes it, so
 * each assertion sees only the lines written since the previous Take. Each test starts with a
 * fresh settings folder before StartApp, and clears IsDirty on edited text so that Stop meets no
 * dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Sgry.TelnoRix.AiBEdit;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;
using Xunit;
using static Sgry.TelnoRix.Tests.AiBEditTestUtl;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// AiBEdit's actions from its menus and keys, heard through the speech log and seen through
	/// the display log.
	/// </summary>
	[Collection( "NbsEngine" )]
	public class AiBEditActionTests : DisplayTest
	{
		/// <summary>
		/// Reads back the width held by the native driver: the last test sees it follow the cell
		/// count (22, then 24) and then the Braille settings' width (40).
		/// </summary>
		[DllImport( "PinCtrl.dll" )]
		static extern int PinCtrlGetPinTenyakuMaxCol();

		static void Click( AppLogic app, string menu, string item )
		{
			// The menu must match exactly once with its '&' removed, or Single throws. The item
			// only has to start with the given text, and the first match wins.
			MenuItem m = app.MainForm.Menu.MenuItems.Cast<MenuItem>().Single( mi => mi.Text.Replace("&", "") == menu );
			m.MenuItems.Cast<MenuItem>().First( mi => mi.Text.Replace("&", "").StartsWith(item) ).PerformClick();
		}

		/// <summary>
		/// Gets the lines of the log written since the last call, and starts it anew.
		/// </summary>
		static string[] Take( string log )
		{
			string[] lines = ReadLog( log );
			// Deleting the file is what makes the next Take start empty. A bare Take call is used
			// just to discard earlier lines.
			File.Delete( log );
			return lines;
		}

		static void Key( ITextEditor editor, Keys key )
		{
			// Calling the handlers directly needs no keyboard focus; DoEvents then lets queued
			// window messages run before the test reads the result.
			Call( editor, "OnKeyDown", new KeyEventArgs(key) );
			Call( editor, "OnKeyUp", new KeyEventArgs(key) );
			Application.DoEvents();
		}

		string NewFile( string name, string text )
		{
			string path = Path.Combine( Dir, name );
			File.WriteAllText( path, text );
			return path;
		}

		/// <summary>
		/// Gives the line Go to Line showed and the caret after OK (Cancel if refused).
		/// </summary>
		static string GoToLine( AppLogic app, string typed )
		{
			string shown = null;
			using( new ModalAnswerer( delegate( Form f )
				{
					// The dialog's initial text is captured before the typed line replaces it.
					shown = f.Controls["_LineEdit"].Text;
					f.Controls["_LineEdit"].Text = typed;
					ModalAnswerer.Click("OK")( f );
					// A refused line leaves the dialog open after OK, so Cancel closes it.
					if( f.DialogResult != DialogResult.OK )
						ModalAnswerer.Click("Cancel")( f );
				}) )
				Click( app, "Edit", "Go to Line" );
			return shown + " " + app.ActiveDocument.Editor.GetCaretIndex();
		}

		[Fact]
		public void GoToLineAndFindMoveTheCaretAndF3AndShiftF3FindAgain()
		{
			UseNewConfigFolder();
			AppLogic app = StartApp( 0, 0, "" );
			ITextEditor editor = app.ActiveDocument.Editor;
			editor.Replace( "ab\nab\nab" );
			Assert.Equal( "3 3", GoToLine(app, "2") ); // to the line's head
			Assert.Equal( "2 6", GoToLine(app, "9") ); // past the end: the last line
			Assert.Equal( "3 6", GoToLine(app, "0") ); // refused

			editor.SetSelection( 1, 1 );
			using( new ModalAnswerer( delegate( Form f )
				{
					Assert.Equal( "ab", f.Controls["_PatternEdit"].Text ); // the word at the caret
					f.Controls["_PatternEdit"].Text = "b";
					ModalAnswerer.Click("OK")( f );
				}) )
				Click( app, "Edit", "Find..." );
			int found = editor.GetCaretIndex();
			// F3 is handled by the form's ProcessCmdKey, which is called directly with an empty
			// Message.
			Call( app.MainForm, "ProcessCmdKey", new Message(), Keys.F3 );
			int next = editor.GetCaretIndex();
			Call( app.MainForm, "ProcessCmdKey", new Message(), Keys.Shift | Keys.F3 );
			// Finding "b" from index 1 selects the b at 1 and leaves the caret at 2. F3 goes on to
			// the b at 4 (caret 5), and Shift+F3 comes back to the first b.
			Assert.Equal( "2 5 2 b", string.Join(" ", found, next, editor.GetCaretIndex(), editor.SelectedText) );
			editor.IsDirty = false;
			Stop( app );
		}

		[Fact]
		public void StartAiBTerminalTellsWhenTheTerminalIsMissing()
		{
			UseNewConfigFolder();
			AppLogic app = StartApp( 0, 0, "" );
			using( var answers = new ModalAnswerer( ModalAnswerer.Click("OK") ) )
			{
				Click( app, "Tools", "Start AiB Terminal" ); // the test host's folder has none
				// Messages holds one text per message box, and Single checks that exactly one
				// appeared.
				Assert.StartsWith( "Failed to launch AiB Terminal.", answers.Messages.Single() );
			}
			Stop( app );
		}

		[Fact]
		public void DocumentListActivatesTheChosenDocumentAndBeepsWithNone()
		{
			UseNewConfigFolder();
			AppLogic app = StartApp( 0, 0, NewFile("a.txt", "a") );
			app.OpenDocument( NewFile("b.txt", "b") );
			using( new ModalAnswerer( f => { f.Controls.OfType<ListBox>().Single().SelectedIndex = 1; ModalAnswerer.Click("OK")( f ); } ) )
				Click( app, "Window", "Document List" );
			// Index 1 of the list holds a.txt, the file opened first, as the title shows.
			Assert.Equal( "a.txt - AiBEdit", app.MainForm.Text );
			app.CloseDocument();
			app.CloseDocument();
			// With no answers given, any dialog here would make Dispose throw. So with no
			// documents, the list must open nothing.
			using( new ModalAnswerer() )
				Actions.ShowDocumentList( app );
			Stop( app );
		}

		[Fact]
		public void OutlineMovesTheCaretToTheChosenDefinitionsLineEvenTheFirst()
		{
			UseNewConfigFolder();
			AppLogic app = StartApp( 4, 1, NewFile("o.cs", "class A\n{\n}\nclass B\n") );
			using( new ModalAnswerer( f => { f.Controls.OfType<ListBox>().Single().SelectedIndex = 0; ModalAnswerer.Click("OK")( f ); } ) )
				Click( app, "Edit", "Outline" );
			Assert.Equal( 0, app.ActiveDocument.Editor.GetCaretIndex() );
			Stop( app );
		}

		[Fact]
		public void SpeakActionsAndTheInsertKeyReachTheReaderOrAMessageBox()
		{
			UseNewConfigFolder();
			Environment.SetEnvironmentVariable( "AIB_SPEECH_LOG", SpeechLog );
			AppLogic app = StartApp( 0, 0, "" );
			ITextEditor editor = app.ActiveDocument.Editor;
			editor.Replace( "alpha beta\ngamma delta" );
			// Indices 11 to 16 select "gamma". The caret at 16 is 5 past the line head at 11,
			// spoken as the 1-based column 6.
			editor.SetSelection( 11, 16 );
			Take( SpeechLog );
			Click( app, "Edit", "Speak Caret" );
			Click( app, "Edit", "Speak Selection" );
			Click( app, "Edit", "Speak Line" );
			Key( editor, Keys.Insert );
			Key( editor, Keys.Insert );
			// Speak Line and each Insert toggle stop the reader before speaking.
			Assert.Equal( new[]{ "jaws: speak line 2  column 6", "jaws: speak gamma", "jaws: stop", "jaws: speak gamma delta",
								 "jaws: stop", "jaws: speak overwrite mode", "jaws: stop", "jaws: speak insert mode" }, Take(SpeechLog) );

			Environment.SetEnvironmentVariable( "AIB_SPEECH_LOG", null );
			using( var answers = new ModalAnswerer( ModalAnswerer.Click("OK") ) )
			{
				Click( app, "Edit", "Speak Caret" );
				// With the log variable unset and no reader found, the same text comes in a
				// message box.
				Assert.Equal( "line 2  column 6", answers.Messages.Single() );
			}
			editor.IsDirty = false;
			Stop( app );
		}

		[Fact]
		public void OptionsApplyToOpenDocumentsAndNewOnesAndAreKeptAfterARestart()
		{
			UseNewConfigFolder();
			AppLogic app = StartApp( 0, 0, "" );
			using( new ModalAnswerer( delegate( Form f )
				{
					CheckBox[] checks = f.Controls.OfType<CheckBox>().ToArray();
					checks[0].Checked = checks[1].Checked = true; // Azuki, smart Home
					f.Controls.OfType<ComboBox>().Single().SelectedIndex = 2; // smart indent
					((CheckBox)f.Controls.Find( "_AzukiCheck3", true ).Single()).Checked = true; // tabs to spaces
					// Sets the tab width, taken from the only text box in the only group box.
					f.Controls.OfType<GroupBox>().Single().Controls.OfType<TextBox>().Single().Text = "4";
					ModalAnswerer.Click("OK")( f );
				}) )
				Click( app, "Tools", "Options" );
			app.CreateUntitledDocument();
			foreach( Document doc in app.Documents )
			{
				// a new line after a brace is indented one more; Home goes to the line head
				// and then to its first character
				ITextEditor editor = doc.Editor;
				editor.Replace( " if {" );
				Key( editor, Keys.Return );
				Key( editor, Keys.Home );
				int caretAtHead = editor.GetCaretIndex();
				Key( editor, Keys.Home );
				// After Return the caret is at 8. The first Home goes to the line head at 6 (" if
				// {" plus '\n'), and the second goes past the indent " \t" back to 8.
				Assert.Equal( " if {\n \t 6 8", editor.Text + " " + caretAtHead + " " + editor.GetCaretIndex() );
				editor.IsDirty = false;
			}
			Assert.Equal( new[]{ "AzukiEdit", "SgRichEdit" }, app.Documents.Select(d => d.Editor.GetType().Name) );
			Stop( app );

			// No new settings folder is set here, so the settings saved by Stop are read back.
			app = StartApp( 0, 0, "" );
			AzukiEdit azuki = (AzukiEdit)app.ActiveDocument.Editor;
			Assert.Equal( "True Smart True 4", string.Join(" ", AppConfig.UseSmartHome, AppConfig.AutoIndentMode, azuki.ConvertsTabToSpaces, azuki.TabWidth) );
			Stop( app );
		}

		[Fact]
		public void AzukiEditReaderSpeaksTheLineReachedAndTheSelectionAdded()
		{
			UseNewConfigFolder();
			Environment.SetEnvironmentVariable( "AIB_SPEECH_LOG", SpeechLog );
			AppLogic app = StartApp( 0, 0, "" );
			AppConfig.EngineType = "Azuki";
			AppConfig.AzukiOption.SpeaksLineFromCaret = AppConfig.AzukiOption.SpeaksChangedPartOnSelect = true;
			// Settings changed in AppConfig take effect only through ApplyAppConfig.
			app.ApplyAppConfig();
			app.CreateUntitledDocument();
			ITextEditor editor = app.ActiveDocument.Editor;
			editor.Replace( "one\ntwo three" );
			editor.SetCaretIndex( 0, 1 );
			Key( editor, Keys.Up );
			Take( SpeechLog );
			editor.SetCaretIndex( 1, 4 );
			// The caret at index 8 is on the last line, so Down speaks from the caret: "three".
			Key( editor, Keys.Down );
			editor.SetSelection( 8, 10 );
			Key( editor, Keys.Right );
			editor.SetSelection( 8, 12 );
			Key( editor, Keys.Right );
			// Substring(12) drops the "jaws: speak " prefix. Widening the selection from the caret
			// at 8 to 8–10 speaks "th", and widening it to 8–12 speaks only the added "re".
			Assert.Equal( new[]{ "three", "th", "re" }, Take(SpeechLog).Where(l => l != "jaws: stop").Select(l => l.Substring(12)) );

			AppConfig.AzukiOption.SpeaksLineFromCaret = AppConfig.AzukiOption.SpeaksChangedPartOnSelect = false;
			app.ApplyAppConfig();
			editor.SetSelection( 8, 13 );
			Key( editor, Keys.Right );
			editor.SetCaretIndex( 0, 1 );
			Key( editor, Keys.Up );
			Assert.Equal( new[]{ "jaws: stop", "jaws: speak one" }, Take(SpeechLog) );
			editor.IsDirty = false;
			Stop( app );
		}

		[Fact]
		public void BrailleDisplayShowsTheCaretLineOfTheActiveDocumentUntilTurnedOff()
		{
			UseNewConfigFolder();
			AppLogic app = StartApp( 0, 0, NewFile("a.txt", "alpha") );
			AppConfig.DeviceConfig.Device = BrailleDevice.FromID( 1 );
			Click( app, "Braille", "Use Braille" );
			// The two numbers follow the caret column plus one: typing "x" at the head moves them
			// from 1 to 2.
			Assert.Equal( "write \"alpha\" 1 1", Take(DisplayLog).Last() );
			app.ActiveDocument.Editor.Replace( "x" );
			Assert.Equal( "write \"xalpha\" 2 2", Take(DisplayLog).Last() );
			app.OpenDocument( NewFile("b.txt", "beta") );
			Assert.Equal( "write \"beta\" 1 1", Take(DisplayLog).Last() );
			Click( app, "Window", "Previous Document" );
			Assert.Equal( "write \"xalpha\" 2 2", Take(DisplayLog).Last() );
			// the display still follows after a failed open and after opening an open file (spelled
			// another way)
			using( new ModalAnswerer( ModalAnswerer.Click("OK") ) )
				app.OpenDocument( Path.Combine(Dir, "missing.txt") );
			// The "." path names the same file, so no third document opens.
			app.OpenDocument( Path.Combine(Dir, ".", "b.txt") );
			Assert.Equal( "write \"beta\" 1 1", Take(DisplayLog).Last() );
			Assert.Equal( 2, app.Documents.Count );

			Click( app, "Braille", "Use Braille" );
			Assert.Equal( new[]{ "clear", "detach" }, Take(DisplayLog) );
			Assert.False( app.MainForm.UsingBraille || NbsEngine.Instance.IsAttached );
			// a.txt was edited, so closing asks once, and the answer is No.
			using( new ModalAnswerer( ModalAnswerer.Click("No") ) )
				Stop( app );
		}

		static string Caret( ITextEditor editor )
		{
			int line, column;
			editor.GetCaretIndex( out line, out column );
			// Both values are 0-based: touching cell 3 gives column 3, while the display writes 4.
			return line + " " + column;
		}

		[Fact]
		public void DisplayKeysMoveTheCaretToTheTouchedCharacterAndToTheNextAndPreviousLines()
		{
			UseNewConfigFolder();
			string keys = Path.Combine( Dir, "keys.txt" );
			Environment.SetEnvironmentVariable( "PINCTRL_KEYS", keys );
			// The keys file feeds display keys to the driver; each line is one key, read as the
			// display updates.
			File.WriteAllText( keys, "touch 3\n" );
			AppLogic app = StartApp( 0, 0, NewFile("a.txt", "abcdef\r\nsecond") );
			ITextEditor editor = app.ActiveDocument.Editor;
			AppConfig.DeviceConfig.Device = BrailleDevice.FromID( 1 );
			Click( app, "Braille", "Use Braille" ); // the line is written, then the key is sent
			Assert.Equal( new[]{ "write \"abcdef\" 1 1", "key touch 3", "write \"abcdef\" 4 4" }, Take(DisplayLog) );
			Assert.Equal( "0 3", Caret(editor) );
			File.AppendAllText( keys, "next\n" );
			NbsEngine.Instance.UpdateDisplay();
			Assert.Equal( "write \"second\" 1 1", Take(DisplayLog).Last() );
			Assert.Equal( "1 0", Caret(editor) );
			File.AppendAllText( keys, "prev\n" );
			NbsEngine.Instance.UpdateDisplay();
			// "prev" puts the caret at the end of "abcdef", column 6, written as 7. The "\r\n" in
			// the file does not show in the line.
			Assert.Equal( "write \"abcdef\" 7 7", Take(DisplayLog).Last() );
			Assert.Equal( "0 6", Caret(editor) );
			app.MainForm.Bounds = Screen.PrimaryScreen.Bounds; // on top, under the pointer, which has the X focus
			app.MainForm.BringToFront();
			Application.DoEvents(); // sends the move to the X server before the key
			File.AppendAllText( keys, "down\n" ); // replayed as a key press through the X display
			NbsEngine.Instance.UpdateDisplay();
			// The key comes back through the X server asynchronously, so this waits up to five
			// seconds for the caret to move.
			for( DateTime end = DateTime.Now.AddSeconds( 5 ); Caret(editor) == "0 6" && DateTime.Now < end; )
				Application.DoEvents();
			// Down keeps column 6, which "second" is long enough to hold.
			Assert.Equal( "1 6", Caret(editor) );
			Stop( app );
		}

		[Fact]
		public void DeviceSettingsReattachWithTheCellCountAndBrailleSettingsReachTheDriver()
		{
			UseNewConfigFolder();
			AppLogic app = StartApp( 0, 0, "" );
			Action<Form> device = delegate( Form f )
			{
				// The dialog is given the next device ID and a cell count of 20 plus twice that
				// ID.
				int id = AppConfig.DeviceConfig.Device.ID + 1; // the next device, with 2 more cells
				f.Controls["_DeviceEdit"].Text = id.ToString();
				f.Controls["_CellCountEdit"].Text = (20 + 2*id).ToString();
				((Button)f.Controls["_OkButton"]).PerformClick();
			};
			// The answers are used in order: OK for the failure message, then the device dialog
			// opened by the following click.
			using( var answers = new ModalAnswerer( ModalAnswerer.Click("OK"), device ) )
			{
				Click( app, "Braille", "Use Braille" );
				Assert.StartsWith( "Failed to initialize Braille display.", answers.Messages.Single() );
				Click( app, "Braille", "Device" );
			}
			Click( app, "Braille", "Use Braille" );
			// Device 1 with 22 cells (20 + 2×1) now initializes.
			Assert.Equal( 22, PinCtrlGetPinTenyakuMaxCol() );
			Take( DisplayLog );
			using( new ModalAnswerer( device ) )
				Click( app, "Braille", "Device" );
			// Changing the device detaches after clearing and then attaches again, as IsAttached
			// shows.
			Assert.Equal( new[]{ "clear", "detach" }, Take(DisplayLog).Where(l => !l.StartsWith("write")) );
			Assert.True( NbsEngine.Instance.IsAttached );
			Assert.Equal( "2 24", NbsEngine.Instance.DeviceConfig.Device.ID + " " + PinCtrlGetPinTenyakuMaxCol() );

			using( new ModalAnswerer( delegate( Form f )
				{
					f.Controls["_TenyakuMaxWidthEdit"].Text = "40";
					((Button)f.Controls["_OkButton"]).PerformClick();
				}) )
				Click( app, "Braille", "Braille Settings" );
			// The width from Braille Settings replaces the cell count in the driver.
			Assert.Equal( 40, PinCtrlGetPinTenyakuMaxCol() );
			Stop( app );
		}
	}
}
