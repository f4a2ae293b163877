namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Media;
	using System.Runtime.InteropServices;
	using System.Threading;
	using System.Windows.Forms;
	using Sgry.TelnoRix.AT;

	/// <summary>
	/// Runs the shell of the terminal form: sends it the committed input lines and shows
	/// its output and error text in the form.
	/// </summary>
	class AppLogic {

		#region Fields
		const uint CTRL_BREAK_EVENT = 1;
		static Localizer _Localizer = new Localizer();
		AiBTerminalForm _Form;
		Process _Shell;
		Thread _ErrorReader;
		int _BurstStart = -1; // where the output since the last committed line starts; -1 before it comes
		#endregion

		[DllImport( "kernel32" )]
		static extern int GenerateConsoleCtrlEvent( uint ctrlEvent, uint processGroupId );

		#region Init
		/// <summary>
		/// Starts the shell that the form's config names and reads its output into the form.
		/// </summary>
		public AppLogic( AiBTerminalForm form )
		{
			_Form = form;
			AppConfig config = form.Config;
			form.InputWindow.WorkDir = config.ShellWorkDir;
			form.FormClosed += Form_FormClosed;

			ProcessStartInfo info = new ProcessStartInfo( config.ShellName, config.ShellArgs );
			info.WorkingDirectory = config.ShellWorkDir;
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			_Shell = Process.Start( info );

			_ErrorReader = StartReader( _Shell.StandardError, false );
			StartReader( _Shell.StandardOutput, true );
		}

		Thread StartReader( StreamReader reader, bool watchesExit )
		{
			Thread thread = new Thread( delegate() { ReadOutput( reader, watchesExit ); } );
			thread.IsBackground = true;
			thread.Start();
			return thread;
		}
		#endregion

		#region Properties
		public static Localizer Localizer {
			get { return _Localizer; }
		}
		#endregion

		#region Shell
		/// <summary>
		/// Sends the committed line to the shell.
		/// </summary>
		public void InputBox_InputComitted( object sender, string line )
		{
			_BurstStart = -1;
			try {
				_Shell.StandardInput.WriteLine( line );
				_Shell.StandardInput.Flush();
			} catch( IOException ) {
				Win32.MessageBeep_Error(); // the shell has exited
			}
		}

		/// <summary>
		/// Sends the console's Control+Break event to the shell's process group.
		/// </summary>
		public void SendCtrlBreak()
		{
			GenerateConsoleCtrlEvent( CTRL_BREAK_EVENT, (uint)_Shell.Id );
		}

		/// <summary>
		/// Appends what the shell writes to the form until the stream ends; the reader that
		/// watches the exit then closes the form if the config says so.
		/// </summary>
		void ReadOutput( StreamReader reader, bool watchesExit )
		{
			char[] buf = new char[4096];
			int count;
			try {
				while( 0 < (count = reader.Read(buf, 0, buf.Length)) ) {
					_Form.Invoke( new AppendProc(AppendBurst), new string(buf, 0, count) );
				}
				if( watchesExit ) {
					_ErrorReader.Join();
					_Shell.WaitForExit();
					if( _Form.Config.CloseOnExit ) {
						_Form.Close();
					}
				}
			} catch( InvalidOperationException ) {
				// the form was closed while the shell still wrote
			}
		}

		/// <summary>
		/// Appends a burst of output on the UI thread, and marks the start of the output that
		/// came since the last committed line as the place the caret resets to.
		/// </summary>
		void AppendBurst( string text )
		{
			if( _BurstStart < 0 ) {
				_BurstStart = _Form.OutputWindow.TextLength;
			}
			_Form.AppendOutputText( text );
			_Form.SetLastEndPos( _BurstStart );
		}

		void Form_FormClosed( object sender, FormClosedEventArgs e )
		{
			_Form.Config.SavePreferences( _Form.UsingBraille, _Form._BrailleConfig, _Form._DeviceConfig );
			if( _Shell.HasExited == false ) {
				_Shell.StandardInput.Close(); // the shell exits at the end of its input
			}
		}
		#endregion

		#region Utilities
		/// <summary>
		/// Starts AiBEdit, which lies beside this program, with the arguments.
		/// </summary>
		public void ExecAibedit( string args )
		{
			string exePath = Path.Combine( Path.GetDirectoryName(Application.ExecutablePath), "AiBEditWin.exe" );
			ProcessStartInfo info = new ProcessStartInfo( exePath, args );
			info.UseShellExecute = false;
			try {
				Process.Start( info );
			} catch( Win32Exception ex ) {
				string formatMsg = Localizer.TryGetString( "AppLogic.Msg_FailedToStartAiBEdit", "Failed to start AiBEdit. {0}" );
				NbsMessageBox.Show( _Form, string.Format(formatMsg, ex.Message) );
			}
		}

		/// <summary>
		/// Plays the sound file of the name, which lies beside this program.
		/// </summary>
		public static void PlayAuditoryIcon( string name )
		{
			string path = Path.Combine( Path.GetDirectoryName(typeof(AppLogic).Assembly.Location), name );
			SoundPlayer player = new SoundPlayer( path );
			player.Load();
			player.Play();
		}
		#endregion

		delegate void AppendProc( string text );
	}
}
