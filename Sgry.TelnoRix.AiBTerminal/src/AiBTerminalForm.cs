/*
 * Hosts a console-style terminal window with a scrolling output box and a one-line input box.
 * Input the user commits is handed to AppLogic, which OnLoad creates after allocating and hiding a
 * console. Output reaches the output box through AppendOutputText, which moves the work onto the
 * UI thread when called from elsewhere. The constructor builds and localizes the controls, lays
 * them out from a measured font, loads preferences and then applies command-line overrides. An
 * optional braille display is driven through NbsEngine and TextEditorBrailler. The check state of
 * the "Use braille display" menu item records whether the display is in use, and the form locks
 * the device on activation and unlocks it on deactivation.
 */
namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using Sgry.TelnoRix.AT;
	using Sgry.TelnoRix.Completion;
	using Sgry.TelnoRix.Gui;

	/// <summary>
	/// Represents a main form of the application.
	/// </summary>
	public class AiBTerminalForm : Form {

		#region Fields
		/// <summary>
		/// Stays null until OnLoad runs. The Ctrl+Break and manual handlers call through it, so
		/// they depend on OnLoad having already run.
		/// </summary>
		private AppLogic _AppLogic;
		/// <summary>
		/// The two braille config fields below are replaced by the out parameters of
		/// LoadPreferences in the constructor, so their initializers only cover the time before
		/// that call.
		/// </summary>
		private AppConfig _AppConfig = new AppConfig();
		internal DeviceConfig _DeviceConfig = new DeviceConfig();
		internal BrailleConfig _BrailleConfig = new BrailleConfig();
		/// <summary>
		/// Character index in the output box, set from outside through SetLastEndPos.
		/// ResetCaretPosition uses it as the caret target.
		/// </summary>
		private int _LastEndPos;
		/// <summary>
		/// Becomes true on the first activation, so the JAWS speech stop in Form_Activated happens
		/// once.
		/// </summary>
		private bool _Shown;

		// Main menu
		private MainMenu _MainMenu = new MainMenu();
		private MenuItem _MI_File = new MenuItem( "&File" );
			private MenuItem _MI_File_Save = new MenuItem( "&Save content to file..." );
			private MenuItem _MI_File_Exit = new MenuItem( "E&xit" );
		private MenuItem _MI_Edit = new MenuItem( "&Edit" );
			private MenuItem _MI_Edit_Cut = new MenuItem( "Cu&t" );
			private MenuItem _MI_Edit_Copy = new MenuItem( "&Copy" );
			private MenuItem _MI_Edit_Paste = new MenuItem( "&Paste" );
			private MenuItem _MI_Edit_Separator1 = new MenuItem( "-" );
			private MenuItem _MI_Edit_Clear = new MenuItem( "C&lear output" );
			/// <summary>
			/// The tab and "Ctrl+Break" only label the item. No Shortcut is assigned, and the key
			/// is caught in ProcessCmdKey instead.
			/// </summary>
			private MenuItem _MI_Edit_SendCtrlBreak = new MenuItem( "Send Control+&Break event\tCtrl+Break" );
			private MenuItem _MI_Edit_ShowHistory = new MenuItem( "Show input &history...");
			private MenuItem _MI_Edit_CompleteFileName = new MenuItem( "C&omplete file name..." );
		private MenuItem _MI_Tool = new MenuItem( "&Tools" );
			private MenuItem _MI_Tool_Option = new MenuItem( "&Options..." );
		private MenuItem _MI_Braille = new MenuItem( "&Braille display" );
			private MenuItem _MI_Braille_Use = new MenuItem( "&Use braille display" );
			private MenuItem _MI_Braille_BrailleConfig = new MenuItem( "&Braille config..." );
			private MenuItem _MI_Braille_DeviceConfig = new MenuItem( "&Device config..." );
		private MenuItem _MI_Help = new MenuItem( "&Help" );
			private MenuItem _MI_Help_Manual = new MenuItem( "Open &Manual..." );
			private MenuItem _MI_Help_VersionInfo = new MenuItem( "Version Inform&ation..." );

		// child components
		private Label _InputWindowLabel = new Label();
		private InputTextBox _InputWindow = new InputTextBox();
		private Label _OutputWindowLabel = new Label();
		private OutputTextBox _OutputWindow = new OutputTextBox();
		/// <summary>
		/// Points at AppendTextToOutputWindow, assigned in the constructor, and called by
		/// AppendOutputText between saving and restoring the caret.
		/// </summary>
		private AppendTextProc _AppendTextToOutputWindowProc;
		/// <summary>
		/// Both choice dialogs are kept for the form's lifetime and reused on each request, then
		/// disposed in Dispose.
		/// </summary>
		private ChoiceDialog _CompletionListDialog = new ChoiceDialog();
		private ChoiceDialog _HistoryListDialog = new ChoiceDialog();
		#endregion

		#region Init / Dispose
		/// <summary>
		/// Initialize a new instance of <see cref="AiBTerminalForm"/> class.
		/// </summary>
		public AiBTerminalForm( string shellName, string shellArgs, string shellWorkDir, bool closeOnExit )
		{
			// Localization must run after InitializeComponent. It overwrites the default texts and
			// then copies the label texts into the text boxes' accessible names.
			InitializeComponent();
			LocalizeComponents();
			// Automatic scaling is turned off because LayoutComponents computes sizes itself from
			// a measured font.
			this.AutoScaleMode = AutoScaleMode.None;
			_AppendTextToOutputWindowProc = AppendTextToOutputWindow;

			float	fontSize = SystemInformation.MenuFont.Size;
			// Example: a 9 pt menu font gives 13 pt text boxes, while a 15 pt menu font is kept as
			// 15 pt.
			if( fontSize < 13 ) { fontSize = 13; } // set lower-limit of font size
			_OutputWindow.Font = new Font( "MS Gothic", fontSize ); // MS Gothic is Japanese-capable (Shift_JIS support required) font introduced since Windows XP
			_InputWindow.Font = new Font( "MS Gothic", fontSize ); // MS Gothic is Japanese-capable (Shift_JIS support required) font introduced since Windows XP
			this.Font = SystemInformation.MenuFont; // UI component should be displayed in same size that user customized

			// Must come after the fonts are set, because the layout measures a test string in
			// _InputWindow.Font.
			LayoutComponents();

			// load preference
			_AppConfig.LoadPreferences(
					this,
					out _BrailleConfig,
					out _DeviceConfig
				);

			// override config with command line options
			if( shellName != null ) {
				// A null argument keeps the value loaded from preferences. Any non-null value,
				// even an empty string, replaces it.
				_AppConfig.ShellName = shellName;
			}
			if( shellArgs != null ) {
				_AppConfig.ShellArgs = shellArgs;
			}
			if( shellWorkDir != null ) {
				_AppConfig.ShellWorkDir = shellWorkDir;
			}
			// Unlike the string options, closeOnExit always replaces the stored value, including
			// when it is false.
			_AppConfig.CloseOnExit = closeOnExit;
		}

		protected override void OnLoad( EventArgs e )
		{
			// The braille display is attached before AppLogic exists, using the configs loaded in
			// the constructor.
			if( UsingBraille ) {
				BeginUseBrailleDisplay();
			}

			// allocate console and hide the console window
			Win32.AllocConsole();
			// Joining the current thread with a timeout can never succeed, so this blocks the UI
			// thread for about 100 ms before the console window handle is read.
			System.Threading.Thread.CurrentThread.Join( 100 );
			IntPtr handle = Win32.GetConsoleWindow();
			Win32.HideWindow( handle );
			// With the cursor-on-output-line option, the output starts with one line break
			// appended through the normal append path.
			if( _AppConfig.CursorOnOutputLine == true ) { AppendOutputText( Environment.NewLine ); }

			// initializes operation logic
			_AppLogic = new AppLogic( this );

			// register event handler
			_InputWindow.InputComitted += _AppLogic.InputBox_InputComitted;

			// The base call raises the Load event after AppLogic is created and the input handler
			// is attached.
			base.OnLoad( e );
		}

		protected override void Dispose( bool disposing )
		{
			// The dialogs are disposed whatever the disposing flag is. Setting the fields to null
			// makes a second Dispose call skip them.
			if( _CompletionListDialog != null ) {
				_CompletionListDialog.Dispose();
				_CompletionListDialog = null;
			}
			if( _HistoryListDialog != null ) {
				_HistoryListDialog.Dispose();
				_HistoryListDialog = null;
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Properties
		public AppConfig Config {
			get { return _AppConfig; }
		}
		#endregion

		#region Input dispatch
		/// <summary>
		/// Determines whether the specified key is a regular input key or a special key that
		/// requires preprocessing.
		/// </summary>
		protected override bool ProcessDialogKey( Keys keyData )
		{
			// when user pressed ESC key
			// - if focus is on output window, reset its current position
			// - if focus is on input window, focus on output window
			if( keyData == Keys.Escape ) {
				// Returning true in either branch consumes ESC so the base class never sees it. On
				// the output box it resets the caret, plays a sound and stops XpReader speech;
				// from anywhere else it only moves focus to the output box.
				if( _OutputWindow.Focused ) {
					ResetCaretPosition();
					AppLogic.PlayAuditoryIcon( "ResetCaretPosition.wav" );
					if( XpReaderSpeaker.IsAlive() ) {
						XpReaderSpeaker.Instance.Stop();
					}
					return true;
				} else {
					_OutputWindow.Focus();
					return true;
				}
			}

			// default processing
			return base.ProcessDialogKey( keyData );
		}

		/// <summary>
		/// Preprocesses window messages before they are dispatched.
		/// </summary>
		protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
		{
			// Ctrl+Break sends the break event here, and the key is then still passed on to the
			// base handler.
			// Mono on X reports Ctrl+Break as Control+Pause.
			if( keyData == (Keys.Control|Keys.Cancel) || keyData == (Keys.Control|Keys.Pause) ) {
				// Because the menu item has no Shortcut, this is the only keyboard route to the
				// Ctrl+Break handler.
				_MI_Edit_SendCtrlBreak_Click( this, EventArgs.Empty );
			}
			return base.ProcessCmdKey( ref msg, keyData );
		}
		#endregion

		#region Component Events
		private void Form_Activated( object sender, EventArgs e )
		{
			// Without braille in use, activation does nothing, including the one-time JAWS stop
			// below.
			if( UsingBraille == false )
				return;

			try { // switch display content of device
				// The engine is reattached with the current device config if it is detached. Every
				// activation then locks it and redraws, pairing with the Unlock in
				// Form_Deactivate.
				if( NbsEngine.Instance.IsAttached == false ) {
					NbsEngine.Instance.DeviceConfig = _DeviceConfig;
					NbsEngine.Instance.AttachToServer();
				}
				NbsEngine.Instance.Lock();
				TextEditorBrailler.Inst.UpdateDisplay();
			} catch {
				// Any failure only unchecks the menu item, so later activations return early at
				// the check above.
				UsingBraille = false;
			}

			// if the form is just shown, stop speech of JAWS
			if( _Shown == false ) {
				_Shown = true;
				if( JawsSpeaker.IsAlive() ) {
					JawsSpeaker.Instance.Stop();
				}
			}
		}

		private void Form_Deactivate( object sender, EventArgs e )
		{
			// Reads the same check state that UsingBraille exposes. Unlock runs only while the
			// engine is attached.
			if( _MI_Braille_Use.Checked != true )
				return;
			if( NbsEngine.Instance.IsAttached == false )
				return;

			// to keep position of console window, braille display should be unlocked
			// and do not show any thing on the display.
			NbsEngine.Instance.Unlock();
		}

		private void _InputWindow_Enter( object sender, EventArgs e )
		{
			// Cut is enabled only while the input box has focus. The Cut handler checks focus
			// again as well.
			_MI_Edit_Cut.Enabled = true;
		}

		private void _OutputWindow_Enter( object sender, EventArgs e )
		{
			_MI_Edit_Cut.Enabled = false;
		}
		#endregion

		#region an extended property for AT vendors

		internal OutputTextBox OutputWindow {
			get { return _OutputWindow; }
		}

		internal InputTextBox InputWindow {
			get { return _InputWindow; }
		}

		public string OutputText {
			get {
				// From a non-UI thread the text is read through Invoke on GetText, and the caller
				// waits for the result.
				if( InvokeRequired == true )
					return (string)Invoke( new GetTextMethod( GetText ) );
				else
					return _OutputWindow.Text;
			}
		}
		private string GetText()
		{
			return _OutputWindow.Text;
		}

		#endregion

		public bool UsingBraille {
			get {
				if( _MI_Braille_Use == null ) {
					return false;
				}
				return _MI_Braille_Use.Checked;
			}
			set {
				if( _MI_Braille_Use == null ) {
					return;
				}
				// Setting this only changes the check mark. Attaching and detaching the device is
				// done by BeginUseBrailleDisplay and EndUseBrailleDisplay.
				_MI_Braille_Use.Checked = value;
			}
		}

		#region text operation
		/// <summary>
		/// Appends specified text at the end of text existing in output window.
		/// </summary>
		public void AppendOutputText( string text )
		{
			// from another thread, the whole append is made on the UI thread, the caret's too
			if( InvokeRequired ) {
				// Invoke is synchronous, so the calling thread waits until the append finishes. On
				// the UI thread the caret index is saved, the text is added at the end, and the
				// caret is put back, so a user reading earlier output is not moved to the end.
				Invoke( new AppendTextProc(AppendOutputText), text );
				return;
			}

			// save caret position
			int	caretStart = _OutputWindow.GetCaretIndex();

			// append text
			_AppendTextToOutputWindowProc( text );

			// restore caret position
			_OutputWindow.SetSelection( caretStart, caretStart );
		}

		/// <summary>
		/// Clear all content in output window.
		/// </summary>
		public void ClearOutputWindow()
		{
			// Clearing is marshalled to the UI thread the same way as appending.
			if( InvokeRequired == true ) {
				Invoke( new System.Threading.ThreadStart(_OutputWindow.Clear) );
			} else {
				_OutputWindow.Clear();
			}
		}

		/// <summary>
		/// Resets output window caret position according to application config
		/// and focuses on output window.
		/// </summary>
		public void ResetCaretPosition()
		{
			// Example: with _LastEndPos 10, a line length of 5 and a text length of 30, 10+5+1=16
			// is within 30, so the caret goes to 16. With a text length of 15 it stays at 10.
			// Without the option it is always _LastEndPos.
			int targetIndex = _LastEndPos;
			if( _AppConfig.CursorOnOutputLine == true ) {
				int lineIndex = _OutputWindow.GetLineIndexFromCharIndex( _LastEndPos );
				int lineLength = _OutputWindow.GetLineLength( lineIndex );

				// move to next line if there is line below.
				if( _LastEndPos + lineLength + 1  <= _OutputWindow.TextLength ) {
					targetIndex = _LastEndPos + lineLength + 1;
				}
			}
			if( InvokeRequired == true ) {
				// Each Invoke is a separate synchronous call, keeping the order select, then
				// scroll, then focus.
				_OutputWindow.Invoke( new SetSelectionMethod( _OutputWindow.SetSelection ), new object[]{targetIndex, targetIndex} );
				_OutputWindow.Invoke( new ScrollToCaretMethod( _OutputWindow.ScrollToCaret ) );
				_OutputWindow.Invoke( new SetFocusMethod( _OutputWindow.Focus ) );
			} else {
				_OutputWindow.SetSelection( targetIndex, targetIndex );
				_OutputWindow.ScrollToCaret();
				_OutputWindow.Focus();
			}
		}
		#endregion

		public void Close()
		{
			if( InvokeRequired == true ) {
				// Runs the base Form.Close on the UI thread, so worker threads can close the form.
				Invoke( new CloseMethod(base.Close) );
			} else {
				base.Close();
			}
		}

		#region Menu Events
		private void _MI_File_Save_Click( object sender, EventArgs e )
		{
			SaveToLogFile();
		}

		private void _MI_File_Exit_Click( object sender, EventArgs e )
		{
			Close();
		}

		private void _MI_Edit_Cut_Click( object sender, EventArgs e )
		{
			// Cut acts only on the input box and does nothing while the output box has focus.
			if( _InputWindow.Focused ) {
				_InputWindow.Cut();
			}
		}

		private void _MI_Edit_Copy_Click( object sender, EventArgs e )
		{
			if( _InputWindow.Focused ) {
				_InputWindow.Copy();
			} else {
				// Copy takes the selection from whichever box is focused, defaulting to the output
				// box.
				_OutputWindow.Copy();
			}
		}

		private void _MI_Edit_Paste_Click( object sender, EventArgs e )
		{
			// Paste always goes to the input box, which is focused first if needed.
			if( !_InputWindow.Focused ) {
				_InputWindow.Focus();
			}
			_InputWindow.Paste();
		}

		private void _MI_Edit_Clear_Click( object sender, EventArgs e )
		{
			_OutputWindow.Clear();
		}

		private void _MI_Edit_SendCtrlBreak_Click( object sender, EventArgs e )
		{
			ISpeaker speaker = AutoSpeaker.Instance;

			// The localized message falls back to the English text given here when the resource
			// has no entry.
			string	speechText = AppLogic.Localizer.TryGetString(
							"AiBTerminalForm.Msg_SentControlBreakEvent",
							"Sent control break event"
						);
			// The break is sent first, then current speech is cut off before the confirmation is
			// spoken.
			_AppLogic.SendCtrlBreak();

			speaker.Stop();
			speaker.Speak( speechText );
		}

		private void _MI_Edit_ShowHistory_Click( object sender, EventArgs e )
		{
			DialogResult	ret;
			ISpeaker		speaker = AutoSpeaker.Instance;

			string[] historyList = _InputWindow.GetInputHistory();

			// if there is no history, do nothing
			if( historyList == null ) {
				// Only a null result counts as no history; the user hears a beep and nothing else
				// happens.
				Win32.MessageBeep_Notify();
				return;
			}

			// Show dialog.
			_HistoryListDialog.Choices = historyList;
			// The dialog is modal, and any result other than OK leaves the input box unchanged.
			ret = _HistoryListDialog.ShowDialog( this );
			if( ret != DialogResult.OK ) return;

			// apply result
			_InputWindow.Text = _HistoryListDialog.SelectedChoice;
			_InputWindow.Focus();
			speaker.Stop();
			speaker.Speak( _HistoryListDialog.SelectedChoice );
		}

		private void _MI_Edit_CompleteFileName_Click( object sender, EventArgs e )
		{
			DialogResult	ret;
			ISpeaker		speaker = AutoSpeaker.Instance;

			// get completion candidates
			string[] complList = _InputWindow.GetCompletionCandidates();

			// if there is no completion candidate, do nothing
			if( complList == null ) {
				// A null candidate list means nothing to complete, and only a beep is given.
				Win32.MessageBeep_Notify();
				return;
			}

			// show dialog.
			_CompletionListDialog.Choices = complList;
			// On OK the choice goes through ApplyCommandCompletion rather than replacing the whole
			// input as a history choice does. It is then spoken after current speech is stopped.
			ret = _CompletionListDialog.ShowDialog( this );
			if( ret != DialogResult.OK ) return;

			// apply result
			_InputWindow.ApplyCommandCompletion( _CompletionListDialog.SelectedChoice );
			_InputWindow.Focus();
			speaker.Stop();
			speaker.Speak( _CompletionListDialog.SelectedChoice );
		}

		private void _MI_Tool_Option_Click( object sender, EventArgs e )
		{
			// The dialog receives the config, but only CursorOnOutputLine is copied back. That
			// happens for any result other than Cancel, and it takes effect at the next
			// ResetCaretPosition.
			using( OptionDialog dialog=new OptionDialog(_AppConfig) ) {
				DialogResult ret = dialog.ShowDialog( this );
				if( ret == DialogResult.Cancel ) {
					return;
				}

				_AppConfig.CursorOnOutputLine = dialog.CursorOnOutputLine;
			}
		}

		private void _MI_Help_Manual_Click( object sender, EventArgs e )
		{
			// The path is built from the executable's folder, then Documents, then
			// AiBTerminal.txt. It is wrapped in quotes so a path with spaces reaches ExecAibedit
			// as one argument.
			string manualPath = Path.GetDirectoryName( Application.ExecutablePath );
			manualPath = Path.Combine( manualPath, "Documents" );
			manualPath = Path.Combine( manualPath, "AiBTerminal.txt" );
			_AppLogic.ExecAibedit( "\""+manualPath+"\"" );
		}

		private void _MI_Help_About_Click( object sender, EventArgs e )
		{
			using( VersionInfoForm dialog=new VersionInfoForm() ) {
				dialog.ShowDialog( this );
			}
		}

		#region Brailler menu

		#region Brailler actions
		public void BeginUseBrailleDisplay()
		{
			// When the engine is not installed, the item is unchecked and a message is shown,
			// without touching the engine.
			if( NbsEngine.Installed == false ) {
				_MI_Braille_Use.Checked = false;
				string msg = AppLogic.Localizer.TryGetString(
									"AiBTerminalForm.Msg_NBSEngineNotInstalled",
									"NBS Engine is not installed."
								);
				NbsMessageBox.Show( this, msg );
				return;
			}

			try {
				// initialize
				NbsEngine.Instance.DeviceConfig = _DeviceConfig;
				// The device config is set before attaching and the braille config after. The menu
				// item is checked only once the first redraw succeeds. Only AttachFailedException
				// is caught here.
				NbsEngine.Instance.AttachToServer();
				NbsEngine.Instance.BrailleConfig = _BrailleConfig;
				// EndUseBrailleDisplay clears this list, so each begin after an end registers the
				// two boxes afresh.
				TextEditorBrailler.Inst.Add( _OutputWindow );
				TextEditorBrailler.Inst.Add( _InputWindow );

				// show
				TextEditorBrailler.Inst.UpdateDisplay();
				_MI_Braille_Use.Checked = true;
			} catch( AttachFailedException ex ) {
				string formatMsg = AppLogic.Localizer.TryGetString(
									"AiBTerminalForm.Msg_FailedToInitializeBrailleDisplay",
									"Failed to initialize Braille display. {0}"
								);
				NbsMessageBox.Show(
						this,
						string.Format(formatMsg, ex.Message)
					);

				_MI_Braille_Use.Checked = false;
			}
		}

		public void EndUseBrailleDisplay()
		{
			// clear content of display
			NbsEngine.Instance.ClearDisplay();
			// Blocks the UI thread for 80 ms between clearing the display and detaching.
			System.Threading.Thread.CurrentThread.Join( 80 ); // wait for 0.08 sec
			// detach
			NbsEngine.Instance.DetachFromServer();
			TextEditorBrailler.Inst.Clear();
			_MI_Braille_Use.Checked = false;
		}
		#endregion

		private void _MI_Braille_Use_Click( object sender, EventArgs e )
		{
			// toggle brailler work state
			if( _MI_Braille_Use.Checked == true ) {
				// The current check state decides the direction of the toggle.
				EndUseBrailleDisplay();
			} else {
				BeginUseBrailleDisplay();
			}
		}

		private void _MI_Braille_BrailleConfig_Click( object sender, EventArgs e )
		{
			using( BrailleConfigForm dialog=new BrailleConfigForm(_BrailleConfig) ) {
				// show dialog to ask user
				DialogResult ret = dialog.ShowDialog( this );
				if( ret != DialogResult.OK ) return;

				// update config
				_BrailleConfig = dialog.BrailleConfig;
				// The new braille config is pushed to the engine and the display redrawn, whether
				// or not braille is currently in use.
				NbsEngine.Instance.BrailleConfig = _BrailleConfig;
				TextEditorBrailler.Inst.UpdateDisplay();
			}
		}

		private void _MI_Braille_DeviceConfig_Click( object sender, EventArgs e )
		{
			using( DeviceConfigForm dialog=new DeviceConfigForm(_DeviceConfig) ) {
				// show dialog to ask user
				dialog.StartPosition = FormStartPosition.CenterParent;
				DialogResult ret = dialog.ShowDialog( this );
				if( ret != DialogResult.OK ) return;

				// update config
				_DeviceConfig = dialog.DeviceConfig;
				// BeginUseBrailleDisplay reads _DeviceConfig when it attaches, so a device in use
				// is fully restarted. Otherwise the new config is used at the next begin or
				// reattach on activation.
				if( _MI_Braille_Use.Checked == true ) {
					// since we can't change device-config while using it,
					// reinitilize it as long as user is using it.
					EndUseBrailleDisplay();
					// Blocks the UI thread for two seconds between ending and restarting.
					System.Threading.Thread.CurrentThread.Join( 2000 ); // wait for 2 secs
					BeginUseBrailleDisplay();
				}
			}
		}
		#endregion

		#endregion

		#region Utilities

		#region GUI initialization
		/// <summary>
		/// Saves content of output window to log file.
		/// </summary>
		private void SaveToLogFile()
		{
			try {
				using( SaveFileDialog dialog = new SaveFileDialog() ) {
					dialog.Filter = "Text Files (*.txt)|*.txt"
									+"|All Files (*.*)|*.*";
					// With the default extension, a name typed without one gets ".txt" added.
					dialog.DefaultExt = "txt";
					DialogResult ret = dialog.ShowDialog( this );
					if( ret != DialogResult.OK ) {
						return;
					}

					// The file is overwritten, not appended to, and closed on an error too. Any
					// I/O error is shown in a message box.
					using( StreamWriter output = new StreamWriter( dialog.FileName, false ) ) {
						output.Write( _OutputWindow.Text );
					}
				}
			} catch( Exception ex ) {
				// The catch covers the dialog as well as the write, and shows the system message
				// inside a localized template.
				string formatMsg = AppLogic.Localizer.TryGetString(
									"AiBTerminalForm.Msg_FailedToWriteLog",
									"Failed to write log file. Message from system:{0}"
								);
				string message = string.Format( formatMsg, ex.Message );
				NbsMessageBox.Show( this, message );
			}
		}
		#endregion

		public void SetLastEndPos( int lastEndPos )
		{
			// No range check is done. ResetCaretPosition uses the value as given.
			_LastEndPos = lastEndPos;
		}

		#region Resource-related Methods
		private void LocalizeComponents()
		{
			Localizer	loc = AppLogic.Localizer;
			// The resource file must be loaded before any lookup. Each lookup is passed the key
			// together with the menu item, label or dialog it belongs to.
			loc.LoadResourceFile( "AiBTerminal" );

			// Main menu
			loc.TryGetString( "AiBTerminalForm._MI_File.Text", _MI_File );
				loc.TryGetString( "AiBTerminalForm._MI_File_Save.Text", _MI_File_Save );
				loc.TryGetString( "AiBTerminalForm._MI_File_Exit.Text", _MI_File_Exit );
			loc.TryGetString( "AiBTerminalForm._MI_Edit.Text", _MI_Edit );
				loc.TryGetString( "AiBTerminalForm._MI_Edit_Cut.Text", _MI_Edit_Cut );
				loc.TryGetString( "AiBTerminalForm._MI_Edit_Copy.Text", _MI_Edit_Copy );
				loc.TryGetString( "AiBTerminalForm._MI_Edit_Paste.Text", _MI_Edit_Paste );
				loc.TryGetString( "AiBTerminalForm._MI_Edit_Clear.Text", _MI_Edit_Clear );
				loc.TryGetString( "AiBTerminalForm._MI_Edit_SendCtrlBreak.Text", _MI_Edit_SendCtrlBreak );
				loc.TryGetString( "AiBTerminalForm._MI_Edit_ShowHistory.Text", _MI_Edit_ShowHistory );
				loc.TryGetString( "AiBTerminalForm._MI_Edit_CompleteFileName.Text", _MI_Edit_CompleteFileName );
			loc.TryGetString( "AiBTerminalForm._MI_Tool.Text", _MI_Tool );
				loc.TryGetString( "AiBTerminalForm._MI_Tool_Option.Text", _MI_Tool_Option );
			loc.TryGetString( "AiBTerminalForm._MI_Braille.Text", _MI_Braille );
				loc.TryGetString( "AiBTerminalForm._MI_Braille_Use.Text", _MI_Braille_Use );
				loc.TryGetString( "AiBTerminalForm._MI_Braille_BrailleConfig.Text", _MI_Braille_BrailleConfig );
				loc.TryGetString( "AiBTerminalForm._MI_Braille_DeviceConfig.Text", _MI_Braille_DeviceConfig );
			loc.TryGetString( "AiBTerminalForm._MI_Help.Text", _MI_Help );
				loc.TryGetString( "AiBTerminalForm._MI_Help_Manual.Text", _MI_Help_Manual );
				loc.TryGetString( "AiBTerminalForm._MI_Help_VersionInfo.Text", _MI_Help_VersionInfo );

			// labels
			loc.TryGetString( "AiBTerminalForm._OutputWindowLabel.Text", _OutputWindowLabel );
			loc.TryGetString( "AiBTerminalForm._InputWindowLabel.Text", _InputWindowLabel );

			// dialogs
			loc.TryGetString( "CompletionListDialog.Text", _CompletionListDialog );
			loc.TryGetString( "HistoryListDialog.Text", _HistoryListDialog );

			// accessible name sync
			_OutputWindow.AccessibleName = _OutputWindowLabel.Text;
			_InputWindow.AccessibleName = _InputWindowLabel.Text;
		}
		#endregion

		#region Windows Forms Designer generated code
		/// <summary>
		/// Builds the menu tree and wires its handlers and shortcuts: Ctrl+W exits, Ctrl+K clears
		/// output, F7 shows history, F8 completes file names and Ctrl+B opens braille settings. It
		/// also gives the labels and boxes provisional positions, which LayoutComponents later
		/// replaces.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Icon = AiBTerminalResources.AppIcon;
			this.Name = "AiBTerminalForm";
			this.Text = "AiB Terminal";
			this.Activated += Form_Activated;
			this.Deactivate += Form_Deactivate;

			_MainMenu.MenuItems.AddRange( new MenuItem[]{_MI_File,_MI_Edit,_MI_Tool,_MI_Braille,_MI_Help} );
				_MI_File.Index = 0;
				_MI_File.MenuItems.AddRange( new MenuItem[] {_MI_File_Save,_MI_File_Exit} );
					_MI_File_Save.Index = 0;
					_MI_File_Save.Click += _MI_File_Save_Click;
					_MI_File_Exit.Index = 1;
					_MI_File_Exit.Shortcut = Shortcut.CtrlW;
					_MI_File_Exit.Click += _MI_File_Exit_Click;
				_MI_Edit.Index = 1;
				_MI_Edit.MenuItems.AddRange( new MenuItem[] {_MI_Edit_Cut, _MI_Edit_Copy, _MI_Edit_Paste, _MI_Edit_Separator1, _MI_Edit_Clear, _MI_Edit_SendCtrlBreak, _MI_Edit_ShowHistory, _MI_Edit_CompleteFileName} );
					_MI_Edit_Cut.Index = 0;
					_MI_Edit_Cut.Shortcut = Shortcut.CtrlX;
					_MI_Edit_Cut.Click += _MI_Edit_Cut_Click;
					_MI_Edit_Copy.Index = 1;
					_MI_Edit_Copy.Shortcut = Shortcut.CtrlC;
					_MI_Edit_Copy.Click += _MI_Edit_Copy_Click;
					_MI_Edit_Paste.Index = 2;
					_MI_Edit_Paste.Shortcut = Shortcut.CtrlV;
					_MI_Edit_Paste.Click += _MI_Edit_Paste_Click;
					_MI_Edit_Separator1.Index = 3;
					_MI_Edit_Clear.Index = 4;
					_MI_Edit_Clear.Shortcut = Shortcut.CtrlK;
					_MI_Edit_Clear.Click += _MI_Edit_Clear_Click;
					_MI_Edit_SendCtrlBreak.Index = 5;
					_MI_Edit_SendCtrlBreak.Click += _MI_Edit_SendCtrlBreak_Click;
					_MI_Edit_ShowHistory.Index = 6;
					_MI_Edit_ShowHistory.Shortcut = Shortcut.F7;
					_MI_Edit_ShowHistory.Click += _MI_Edit_ShowHistory_Click;
					_MI_Edit_CompleteFileName.Index = 7;
					_MI_Edit_CompleteFileName.Shortcut = Shortcut.F8;
					_MI_Edit_CompleteFileName.Click += _MI_Edit_CompleteFileName_Click;
				_MI_Tool.Index = 2;
				_MI_Tool.MenuItems.Add( _MI_Tool_Option );
					_MI_Tool_Option.Index = 0;
					_MI_Tool_Option.Click += _MI_Tool_Option_Click;
				_MI_Braille.Index = 3;
				_MI_Braille.MenuItems.AddRange( new MenuItem[]{_MI_Braille_Use, _MI_Braille_BrailleConfig, _MI_Braille_DeviceConfig} );
					_MI_Braille_Use.Index = 0;
					_MI_Braille_Use.Click += _MI_Braille_Use_Click;
					_MI_Braille_BrailleConfig.Index = 1;
					_MI_Braille_BrailleConfig.Shortcut = Shortcut.CtrlB;
					_MI_Braille_BrailleConfig.Click += _MI_Braille_BrailleConfig_Click;
					_MI_Braille_DeviceConfig.Index = 2;
					_MI_Braille_DeviceConfig.Click += _MI_Braille_DeviceConfig_Click;
				_MI_Help.MenuItems.AddRange( new MenuItem[]{_MI_Help_Manual,_MI_Help_VersionInfo} );
					_MI_Help_Manual.Click += _MI_Help_Manual_Click;
					_MI_Help_VersionInfo.Click += _MI_Help_About_Click;
			this.Menu = _MainMenu;

			// output window label
			_OutputWindowLabel.Location = new Point( 0, 0 ); // * layout is done later
			_OutputWindowLabel.Name = "_OutputWindowLabel";
			_OutputWindowLabel.Size = new Size( 744, 25 );
			_OutputWindowLabel.TabIndex = 0;
			_OutputWindowLabel.Text = "Output";
			_OutputWindowLabel.TextAlign = ContentAlignment.BottomLeft;

			// output window
			_OutputWindow.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_OutputWindow.Location = new Point( 0, 26 ); // * 26 is provisional position to give enough space for an input window
			_OutputWindow.BackColor = Color.FromKnownColor( KnownColor.Window );
			_OutputWindow.Width = 744;
			_OutputWindow.Height = 447;
			_OutputWindow.Name = "_OutputWindow";
			_OutputWindow.TabIndex = 1;
			_OutputWindow.Text = "";
			_OutputWindow.GotFocus += _OutputWindow_Enter;

			// input window label
			_InputWindowLabel.Anchor = AnchorStyles.Left|AnchorStyles.Bottom;
			_InputWindowLabel.Location = new Point( 0, 0 ); // * layout is done later
			_InputWindowLabel.Name = "_InputWindowLabel";
			_InputWindowLabel.Size = new Size( 744, 25 );
			_InputWindowLabel.TabIndex = 2;
			_InputWindowLabel.Text = "Input";
			_InputWindowLabel.TextAlign = ContentAlignment.BottomLeft;

			// input window
			_InputWindow.Anchor = AnchorStyles.Left|AnchorStyles.Bottom|AnchorStyles.Right;
			_InputWindow.Name = "_InputWindow";
			_InputWindow.Size = new Size( 744, 25 );
			_InputWindow.TabIndex = 3;
			_InputWindow.Text = "";
			_InputWindow.GotFocus += _InputWindow_Enter;

			// dialogs
			_HistoryListDialog.Text = "Input history";
			_CompletionListDialog.Text = "Auto complete candidates";

			this.Controls.Add( _OutputWindowLabel );
			this.Controls.Add( _OutputWindow );
			this.Controls.Add( _InputWindowLabel );
			this.Controls.Add( _InputWindow );
			this.ClientSize = new Size( 744, 500 );
			this.ResumeLayout( false );
		}

		private void LayoutComponents()
		{
			// Do initialization
			SizeF windowSize;
			// Kept null until creation succeeds, so the finally block disposes the Graphics only
			// when one exists.
			Graphics g=null;
			try {
				// Acquire window size from test string
				g = this.CreateGraphics();
				// The 83-character test string fixes the form width. Its height plus two frame
				// borders gives the height of one line.
				windowSize = g.MeasureString( "#123456789#123456789#123456789#123456789#123456789#123456789#123456789#123456789###", _InputWindow.Font );

				// Input-window should be as high as one line
				int oneLineHeight = (int)windowSize.Height + SystemInformation.FixedFrameBorderSize.Height*2;

				// We can decide form size now
				this.Width = (int)windowSize.Width;

				// Finish buttom part layout
				_InputWindow.Height = oneLineHeight;
				// The output label sits at the top with one line's height.
				_OutputWindowLabel.Height = oneLineHeight;

				// Determine top part layout
				_OutputWindow.Top = _InputWindow.Height;
				// Example: client height 500 and line height 20 give an output box at 20 with
				// height 440, an input label at 460 and an input box at 480. That is four rows
				// that exactly fill 500.
				_OutputWindow.Height = ClientSize.Height - oneLineHeight * 3;

				// Determine geometric info on bottom part
				_InputWindowLabel.Top = ClientSize.Height - oneLineHeight * 2;
				_InputWindowLabel.Height = oneLineHeight;
				_InputWindow.Top = ClientSize.Height - oneLineHeight;
			} finally {
				if( g != null ) {
					g.Dispose();
				}
			}
		}
		#endregion

		#region methods for delegate
		/// <summary>
		/// The empty selection is moved to the end and Replace inserts there. Example: with 12
		/// characters the text lands at index 12. The engine's BeginUpdate and EndUpdate bracket
		/// the change even when braille is not in use.
		/// </summary>
		private void AppendTextToOutputWindow( string text )
		{
			NbsEngine.Instance.BeginUpdate();
			int pos = _OutputWindow.TextLength;
			_OutputWindow.SetSelection( pos, pos );
			_OutputWindow.Replace( text );
			NbsEngine.Instance.EndUpdate();
		}
		#endregion

		#endregion

		#region Delegate
		/// <summary>
		/// These delegates let Invoke call the wrapped methods on the UI thread; each one matches
		/// the signature of its target.
		/// </summary>
		delegate void AppendTextProc( string text );
		delegate void ScrollToCaretMethod();
		delegate bool SetFocusMethod();
		delegate void CloseMethod();
		delegate void SetSelectionMethod( int anchor, int caret );
		delegate string GetTextMethod();
		#endregion
	}
}
