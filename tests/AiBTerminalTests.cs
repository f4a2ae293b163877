/*
 * Tests the AiBTerminal form against a real /bin/sh that runs in a temporary folder holding
 * notes.txt and the notebook folder. Protected form methods are reached by reflection. Enter types
 * a line and sends Return to the input window, PressEscape goes through ProcessDialogKey, and
 * ChooseFromMenu answers the choice dialog that a menu item opens. Shell output arrives
 * asynchronously, so WaitFor pumps messages while polling a condition. Each test builds its form
 * through Start, and Dispose closes it and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Sgry.TelnoRix.AiBTerminal;
using Sgry.TelnoRix.AT;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// Runs the terminal form with its AppLogic on /bin/sh in a folder of the test's own.
	/// </summary>
	[Collection( "AiBTerminal" )]
	public class AiBTerminalTests : IDisposable
	{
		/// <summary>
		/// Handles on protected methods, looked up once, so the tests can deliver keys the way the
		/// framework does.
		/// </summary>
		static readonly MethodInfo _OnKeyDown = typeof(Control).GetMethod( "OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance );
		static readonly MethodInfo _ProcessDialogKey = typeof(Form).GetMethod( "ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance );
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets its own folder.
		/// </summary>
		string _Dir = TestUtl.MakeTempDir();
		AiBTerminalForm _Form;

		public AiBTerminalTests()
		{
			// the preferences file goes to the test's folder (Mono takes ApplicationData from this)
			Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", Path.Combine(_Dir, "config") );
			// These are the entries that the ls and completion tests expect to find.
			File.WriteAllText( Path.Combine(_Dir, "notes.txt"), "" );
			Directory.CreateDirectory( Path.Combine(_Dir, "notebook") );
		}

		public void Dispose()
		{
			// A form closed by the shell's exit is already disposed and must not be closed again.
			if( _Form != null && _Form.IsDisposed == false )
				_Form.Close();
			// The recursive delete also removes the config folder made in the constructor.
			Directory.Delete( _Dir, true );
		}

		AiBTerminalForm Start( bool closeOnExit )
		{
			_Form = new AiBTerminalForm( "/bin/sh", "", _Dir, closeOnExit );
			_Form.Show();
			return _Form;
		}

		void Enter( string line )
		{
			_Form.InputWindow.Text = line;
			_OnKeyDown.Invoke( _Form.InputWindow, new object[]{ new KeyEventArgs(Keys.Return) } );
		}

		void PressEscape()
		{
			_ProcessDialogKey.Invoke( _Form, new object[]{ Keys.Escape } );
		}

		static bool WaitFor( Func<bool> condition, double seconds = 10 )
		{
			// The sleep sits in the loop's step, so the first check is immediate; DoEvents lets
			// queued work on the form run before each check, and false comes back once the time,
			// 10 seconds by default, runs out.
			for( DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(20) )
			{
				Application.DoEvents();
				if( condition() )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Clicks the menu item, and in the choice dialog it opens chooses the choice (Cancel
		/// when null); returns the choices the dialog showed.
		/// </summary>
		object[] ChooseFromMenu( int editMenuIndex, string choice )
		{
			object[] shown = null;
			// PerformClick blocks inside the modal dialog, and the dialog's own message loop still
			// fires this WinForms timer's Tick.
			var timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				foreach( Form form in Application.OpenForms )
				{
					if( form is ChoiceDialog && form.Visible )
					{
						timer.Stop();
						// The dialog's list box is found by its control name.
						var list = (ListBox)form.Controls["_ListBox"];
						shown = new object[list.Items.Count];
						list.Items.CopyTo( shown, 0 );
						list.SelectedItem = choice;
						// Setting DialogResult closes the modal dialog; with a null choice no item
						// is selected and Cancel is returned.
						form.DialogResult = (choice != null) ? DialogResult.OK : DialogResult.Cancel;
						break;
					}
				}
			};
			timer.Start();
			// The index picks the item of the second top-level menu: 6 is history and 7 is
			// completion in these tests.
			_Form.Menu.MenuItems[1].MenuItems[editMenuIndex].PerformClick();
			timer.Dispose();
			// shown stays null when no dialog appeared before the click returned.
			return shown;
		}

		[Fact]
		public void CommandsOutputAndErrorsArrive()
		{
			Start( false );
			Enter( "echo hello" );
			Assert.True( WaitFor(() => _Form.OutputText.Contains("hello\n")) );
			Enter( "ls" );
			Assert.True( WaitFor(() => _Form.OutputText.Contains("notebook\nnotes.txt\n")) );
			Enter( "cat nosuchfile" );
			Assert.True( WaitFor(() => _Form.OutputText.Contains("nosuchfile: No such file")) );

			// text appended from another thread, caret kept, without touching the window from it
			_Form.OutputWindow.SetSelection( 2, 2 );
			Exception error = null;
			// With the check on, touching a control from the other thread throws, so a null error
			// shows that AppendOutputText hands the work to the UI thread, which WaitFor's pumping
			// lets run.
			Control.CheckForIllegalCrossThreadCalls = true;
			var thread = new Thread( delegate() { try { _Form.AppendOutputText( "end\n" ); } catch( Exception ex ) { error = ex; } } );
			thread.Start();
			Assert.True( WaitFor(() => !thread.IsAlive) );
			Control.CheckForIllegalCrossThreadCalls = false;
			Assert.Null( error );
			Assert.EndsWith( "end\n", _Form.OutputText );
			// The caret set at 2 stays there after text is appended.
			Assert.Equal( 2, _Form.OutputWindow.GetCaretIndex() );
		}

		[Fact]
		public void HistoryListPutsTheChosenLineInTheInput()
		{
			Start( false );
			Assert.Null( _Form.InputWindow.GetInputHistory() );
			Assert.Null( ChooseFromMenu(6, null) ); // no history: no dialog

			Enter( "echo 1" );
			// The empty line is left out of the history, and each Enter clears the input.
			Enter( "" );
			Enter( "echo 2" );
			Enter( "echo 3" );
			Assert.Equal( "", _Form.InputWindow.Text );
			Assert.Equal( new object[]{ "echo 1", "echo 2", "echo 3" }, ChooseFromMenu(6, "echo 2") );
			Assert.Equal( "echo 2", _Form.InputWindow.Text );
		}

		[Fact]
		public void FileNameCompletionReplacesTheLastWord()
		{
			Start( false );
			_Form.InputWindow.Text = "cat zz";
			Assert.Null( ChooseFromMenu(7, null) ); // no candidate: no dialog

			_Form.InputWindow.Text = "cat NO";
			// "NO" finds both names, so case is ignored; the choice replaces the last word and
			// leaves the caret at its end, 13 being the length of "cat notes.txt".
			Assert.Equal( new object[]{ "notebook", "notes.txt" }, ChooseFromMenu(7, "notes.txt") );
			Assert.Equal( "cat notes.txt", _Form.InputWindow.Text );
			Assert.Equal( 13, _Form.InputWindow.GetCaretIndex() );

			_Form.InputWindow.Text = "cat no";
			// Cancelling leaves the input as it was.
			ChooseFromMenu( 7, null );
			Assert.Equal( "cat no", _Form.InputWindow.Text );
		}

		[Fact]
		public void EscapeResetsTheCaretToTheLastOutput()
		{
			Start( false );
			Enter( "echo one" );
			Assert.True( WaitFor(() => _Form.OutputText == "one\n") );
			Enter( "printf 'two\\nthree\\n'" );
			Assert.True( WaitFor(() => _Form.OutputText == "one\ntwo\nthree\n") );

			PressEscape(); // from the input to the output
			Assert.True( WaitFor(() => _Form.OutputWindow.Focused) );
			PressEscape();
			// By default Escape puts the caret at 4, where the last command's output
			// "two\nthree\n" starts.
			Assert.Equal( 4, _Form.OutputWindow.GetCaretIndex() );

			_Form.Config.CursorOnOutputLine = true;
			PressEscape();
			// With CursorOnOutputLine set, the caret goes instead to 8, the start of the last
			// output line "three".
			Assert.Equal( 8, _Form.OutputWindow.GetCaretIndex() );
		}

		[Fact]
		public void MenuSendsControlBreakSavesAndClearsTheOutputAndTellsWhenAiBEditIsMissing()
		{
			string log = Path.Combine( _Dir, "kernel32.log" ), path = Path.Combine( _Dir, "log" );
			// The test reads this log file for each Kernel32 call, so the Ctrl+Break can be
			// checked without a real console.
			Environment.SetEnvironmentVariable( "AIB_KERNEL32_LOG", log );
			Start( false );
			// echo $$ prints the shell's process id, which both logged GenerateConsoleCtrlEvent
			// lines end with.
			Enter( "echo $$" );
			Assert.True( WaitFor(() => _Form.OutputText.EndsWith("\n")) );
			// The Edit menu item and Ctrl+Pause each send the event once, which gives the two
			// identical log lines.
			_Form.Menu.MenuItems[1].MenuItems[5].PerformClick();
			AiBEditTestUtl.Call( _Form, "ProcessCmdKey", new Message(), Keys.Control | Keys.Pause );
			Environment.SetEnvironmentVariable( "AIB_KERNEL32_LOG", null );
			string sent = "GenerateConsoleCtrlEvent 1 " + _Form.OutputText.Trim();
			Assert.Equal( new[]{ sent, sent }, File.ReadAllLines(log) );

			using( var answers = new ModalAnswerer( delegate( Form f )
				{
					// The first answer fills the save dialog's second ComboBox and presses its
					// accept button; the second answer clicks OK on the error from Open Manual.
					f.Controls.OfType<ComboBox>().ElementAt( 1 ).Text = path; // the file name
					((Button)f.AcceptButton).PerformClick();
				}, ModalAnswerer.Click("OK") ) )
			{
				_Form.Menu.MenuItems[0].MenuItems[0].PerformClick();
				_Form.Menu.MenuItems[4].MenuItems[0].PerformClick(); // Open Manual: no AiBEdit here
				Assert.StartsWith( "Failed to start AiBEdit.", answers.Messages.Single() );
			}
			// The saved file gets ".txt" added to the typed name.
			Assert.Equal( _Form.OutputText, File.ReadAllText(path + ".txt") );
			_Form.Menu.MenuItems[1].MenuItems[4].PerformClick();
			// Edit item 4 clears the output.
			Assert.Equal( "", _Form.OutputText );
		}

		[Theory]
		[InlineData( true )]
		[InlineData( false )]
		public void ExitClosesTheWindowOnlyWithCloseOnExitAndSettingsAreKept( bool closeOnExit )
		{
			Start( closeOnExit );
			_Form.Config.CursorOnOutputLine = true;
			// Three separate config objects are changed before the shell exits, so the next Start
			// must read every one of them back.
			_Form._BrailleConfig.TabWidth = 4;
			_Form._DeviceConfig.Device = BrailleDevice.FromID( 3 );
			Enter( "echo bye; exit" );
			// This first waits for either a closed form or the echoed text; the one-second wait
			// after it then tells the two cases apart.
			Assert.True( WaitFor(() => _Form.IsDisposed || _Form.OutputText.Contains("bye")) );
			Assert.Equal( closeOnExit, WaitFor(() => _Form.IsDisposed, 1) );
			_Form.Close();

			// The new form loads the preferences saved when the first form closed.
			Start( false );
			Assert.True( _Form.Config.CursorOnOutputLine );
			Assert.Equal( 4, _Form._BrailleConfig.TabWidth );
			Assert.Equal( 3, _Form._DeviceConfig.Device.ID );
		}
	}
}
