/*
 * Checks that each brailler writes the focused control's text to the braille display, which is
 * read back from DisplayLog as lines of the form write "text" n n. Touch and prev keys are fed
 * through a file named in PINCTRL_KEYS. DisplayTest's Attach prepares the engine and the logs.
 * NbsEngine.Instance.UpdateDisplay makes the engine act on keys from that file and redraw. Tests
 * in the "NbsEngine" collection run one at a time because they share the single engine.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	[Collection( "NbsEngine" )]
	public class BraillerTests : DisplayTest
	{
		/// <summary>
		/// Focuses the control and lets the form handle the focus change.
		/// </summary>
		static void FocusOn( Control control )
		{
			// DoEvents delivers the focus messages, so the brailler has written before the log is
			// read.
			control.Focus();
			Application.DoEvents();
		}

		string LastLine()
		{
			return ReadLog( DisplayLog ).LastOrDefault();
		}

		[Fact]
		public void EachBraillerShowsItsFocusedControl()
		{
			Attach( true );
			using( var form = new Form() )
			using( var controlBrailler = new ControlBrailler() )
			using( var comboBrailler = new ComboBoxBrailler() )
			using( var listBrailler = new ListBoxBrailler() )
			using( var listViewBrailler = new ListViewBrailler() )
			{
				var button = new Button{ Text = "&Open file" };
				var combo = new ComboBox{ Top = 30, DropDownStyle = ComboBoxStyle.DropDownList };
				combo.Items.AddRange( new object[]{ "red", "green" } );
				var list = new ListBox{ Top = 60 };
				list.Items.AddRange( new object[]{ "one", "two", "three" } );
				var listView = new ListView{ Top = 160, View = View.Details };
				listView.Columns.Add( "Name" );
				listView.Columns.Add( "Size" );
				listView.Items.Add( new ListViewItem(new[]{ "a.txt", "3" }) );
				listView.Items.Add( new ListViewItem(new[]{ "b.txt", "5" }) );
				form.Controls.AddRange( new Control[]{ button, combo, list, listView } );
				controlBrailler.Init();
				comboBrailler.Init();
				listBrailler.Init();
				listViewBrailler.Init();
				controlBrailler.Add( button );
				comboBrailler.Add( combo );
				listBrailler.Add( list );
				listViewBrailler.Add( listView );
				form.Show();

				FocusOn( button );
				// On the display the '&' access key mark is dropped and the text is lowercased.
				Assert.Equal( "write \"open file\" 1 1", LastLine() );

				// a position touched in one item is not kept for a shorter one
				string keys = Path.Combine( Dir, "keys.txt" );
				Environment.SetEnvironmentVariable( "PINCTRL_KEYS", keys );
				FocusOn( combo );
				combo.SelectedIndex = 1;
				Assert.Equal( "write \"green\" 1 1", LastLine() );
				// Touching cell 4 moves both numbers to 5.
				File.WriteAllText( keys, "touch 4\n" );
				NbsEngine.Instance.UpdateDisplay();
				Assert.Equal( "write \"green\" 5 5", LastLine() );
				combo.SelectedIndex = 0;
				Assert.Equal( "write \"red\" 1 1", LastLine() );

				// The item is selected before focus moves, so focusing alone must write the
				// selected item.
				list.SelectedIndex = 2;
				FocusOn( list );
				Assert.Equal( "write \"three\" 1 1", LastLine() );
				File.AppendAllText( keys, "touch 4\n" );
				NbsEngine.Instance.UpdateDisplay();
				Assert.Equal( "write \"three\" 5 5", LastLine() );
				list.SelectedIndex = 1;
				Assert.Equal( "write \"two\" 1 1", LastLine() );

				FocusOn( listView );
				listView.Items[1].Focused = true;
				listView.Items[1].Selected = true;
				// A details ListView shows the first column, then each other column as
				// "header:value".
				Assert.Equal( "write \"b.txt, Size:5\" 1 1", LastLine() );
			}
		}

		[Fact]
		public void TextEditorBraillerShowsTheLineTheCaretMovesTo()
		{
			Attach( false );
			using( var form = new Form() )
			{
				var editor = new SgRichEdit{ Text = "first\nsecond" };
				form.Controls.Add( editor );
				TextEditorBrailler.Inst.Add( editor );
				try
				{
					form.Show();
					FocusOn( editor );
					editor.SetCaretIndex( 1, 0 ); // as Down does
					// Only the key release is simulated; the brailler shows the caret's line at
					// that point.
					AiBEditTestUtl.Call( editor, "OnKeyUp", new KeyEventArgs(Keys.Down) );
					Assert.Equal( "write \"second\" 1 1", LastLine() );
				}
				finally
				{
					// Inst is shared, so it is disposed even when the assertion fails.
					TextEditorBrailler.Inst.Dispose();
				}
			}
		}

		[Fact]
		public void TextBoxBraillerShowsADialogBoxAsYouTypeAndMove()
		{
			Attach( true );
			using( var form = new DeviceConfigForm(new DeviceConfig()) )
			{
				form.Show();
				var box = (TextBox)form.Controls["_CellCountEdit"];
				MethodInfo wndProc = typeof( Control ).GetMethod( "WndProc", BindingFlags.NonPublic | BindingFlags.Instance );
				// send pushes raw window messages through the protected WndProc, so the TextBox
				// edits itself as it would with real keys.
				Action<int, int> send = (msg, code) => wndProc.Invoke( box, new object[]{ Message.Create(box.Handle, msg, (IntPtr)code, IntPtr.Zero) } );
				FocusOn( box );
				foreach( Keys key in new[]{ Keys.End, Keys.Back, Keys.D4, Keys.Left } )
				{
					send( 0x100, (int)key ); // WM_KEYDOWN
					// Keys that type nothing get a zero WM_CHAR.
					send( 0x102, (key == Keys.D4) ? '4' : (key == Keys.Back) ? '\b' : 0 ); // WM_CHAR
					send( 0x101, (int)key ); // WM_KEYUP
				}
				// the device box, focused first, then the cell count box
				Assert.Equal( new[]{ "write \"0\" 1 1", "write \"32\" 1 1", "write \"32\" 3 3",
					"write \"3\" 2 2", "write \"34\" 3 3", "write \"34\" 2 2" }, ReadLog(DisplayLog) );
			}
		}

		[Fact]
		public void TextBoxBraillerRedrawsAfterEnterAndShiftsToThePreviousLinesEnd()
		{
			Attach( true );
			using( var form = new Form() )
			using( var brailler = new TextBoxBrailler() )
			{
				var box = new TextBox{ Multiline = true, AcceptsReturn = true, Height = 100, Text = "abc\r\nde" };
				form.Controls.Add( box );
				brailler.Init();
				brailler.Add( box );
				form.Show();
				FocusOn( box );
				box.Select( 7, 0 );
				// Selecting 7 before the Text change and 9 after it mirrors the caret before and
				// after Enter; the key release alone redraws the new empty line.
				box.Text = "abc\r\nde\r\n"; // Enter at the end, then its key's release
				box.Select( 9, 0 );
				AiBEditTestUtl.Call( box, "OnKeyUp", new KeyEventArgs(Keys.Return) );
				Assert.Equal( "write \"\" 1 1", LastLine() );

				string keys = Path.Combine( Dir, "keys.txt" );
				Environment.SetEnvironmentVariable( "PINCTRL_KEYS", keys );
				File.WriteAllText( keys, "prev\nprev\n" );
				NbsEngine.Instance.UpdateDisplay();
				Assert.Equal( 3, box.SelectionStart ); // after "abc", before its line break
				Assert.Equal( "write \"abc\" 4 4", LastLine() );

				// a column past a line's end stops before its "\r\n"
				var editUtl = (Sgry.EditUtl)typeof( TextBoxBrailler ).GetField( "NativeApi", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null );
				Assert.Equal( 3, editUtl.GetCharIndexFromLineColumnIndex( box.Handle, 0, 10 ) );
			}
		}

		[Fact]
		public void MessageBoxShowsItsTextOnTheDisplayAndSpeaksIt()
		{
			Environment.SetEnvironmentVariable( "AIB_SPEECH_LOG", SpeechLog );
			Attach( false );
			// NbsMessageBox.Show is modal, so a timer closes every open form after 200 ms to let
			// it return.
			var timer = new Timer{ Interval = 200 };
			timer.Tick += delegate
			{
				foreach( Form box in Application.OpenForms.Cast<Form>().ToArray() )
					box.Close();
			};
			timer.Start();
			NbsMessageBox.Show( "Saved.\r\nDone." );
			timer.Dispose();

			// The CRLF becomes a space on the display, while speech is stopped first and the
			// spoken text splits at the line break in its log.
			Assert.Equal( new[]{ "write \"Saved. Done.\" 1 1" }, ReadLog(DisplayLog) );
			Assert.Equal( new[]{ "jaws: stop", "jaws: speak Saved.", "Done." }, ReadLog(SpeechLog) );
		}
	}
}
