namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using Sgry.TelnoRix.AT;

	/// <summary>
	/// Settings of the terminal: the shell to run and the user's preferences, which are kept
	/// in one "key=value" text file in the user's application data folder.
	/// </summary>
	public class AppConfig {

		#region Fields
		private string _ShellName = GetDefaultShellName();
		private string _ShellArgs = "";
		private string _ShellWorkDir;
		private bool _CloseOnExit;
		private bool _CursorOnOutputLine;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the shell program; by default the one the environment names.
		/// </summary>
		public string ShellName {
			get { return _ShellName; }
			set { _ShellName = value; }
		}

		/// <summary>
		/// Gets or sets the arguments given to the shell.
		/// </summary>
		public string ShellArgs {
			get { return _ShellArgs; }
			set { _ShellArgs = value; }
		}

		/// <summary>
		/// Gets or sets the folder the shell starts in; unset means the current folder.
		/// </summary>
		public string ShellWorkDir {
			get { return (_ShellWorkDir != null) ? _ShellWorkDir : Environment.CurrentDirectory; }
			set { _ShellWorkDir = value; }
		}

		/// <summary>
		/// Gets or sets whether the window closes when the shell exits.
		/// </summary>
		public bool CloseOnExit {
			get { return _CloseOnExit; }
			set { _CloseOnExit = value; }
		}

		/// <summary>
		/// Gets or sets whether resetting the caret puts it on the line after the start of the
		/// last output instead of on that start.
		/// </summary>
		public bool CursorOnOutputLine {
			get { return _CursorOnOutputLine; }
			set { _CursorOnOutputLine = value; }
		}

		/// <summary>
		/// Gets the path of the preferences file.
		/// </summary>
		public static string PreferencesFilePath {
			get {
				string dir = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
				return Path.Combine( Path.Combine(dir, "AiBTerminal"), "Preferences.txt" );
			}
		}
		#endregion

		#region Load / Save
		/// <summary>
		/// Loads the preferences; a missing file or entry keeps the default. Sets whether the
		/// form uses the braille display.
		/// </summary>
		public void LoadPreferences( AiBTerminalForm form, out BrailleConfig brailleConfig, out DeviceConfig deviceConfig )
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			if( File.Exists(PreferencesFilePath) ) {
				foreach( string line in File.ReadAllLines(PreferencesFilePath, Encoding.UTF8) ) {
					int sep = line.IndexOf( '=' );
					if( 0 < sep ) {
						values[ line.Substring(0, sep) ] = line.Substring( sep + 1 );
					}
				}
			}
			_CursorOnOutputLine = (GetValue(values, "CursorOnOutputLine") == "True");
			form.UsingBraille = (GetValue(values, "UsingBraille") == "True");
			brailleConfig = new BrailleConfig();
			ConfigFields.Read( values, "BrailleConfig", brailleConfig );
			deviceConfig = new DeviceConfig();
			ConfigFields.Read( values, "DeviceConfig", deviceConfig );
		}

		/// <summary>
		/// Saves the preferences, making the folder if needed.
		/// </summary>
		public void SavePreferences( bool usingBraille, BrailleConfig brailleConfig, DeviceConfig deviceConfig )
		{
			StringWriter writer = new StringWriter();
			writer.WriteLine( "CursorOnOutputLine=" + _CursorOnOutputLine );
			writer.WriteLine( "UsingBraille=" + usingBraille );
			ConfigFields.Write( writer, "BrailleConfig", brailleConfig );
			ConfigFields.Write( writer, "DeviceConfig", deviceConfig );
			Directory.CreateDirectory( Path.GetDirectoryName(PreferencesFilePath) );
			File.WriteAllText( PreferencesFilePath, writer.ToString() );
		}
		#endregion

		#region Utilities
		static string GetDefaultShellName()
		{
			string shell = Environment.GetEnvironmentVariable( "ComSpec" );
			if( shell == null ) {
				shell = Environment.GetEnvironmentVariable( "SHELL" );
			}
			return (shell != null) ? shell : "/bin/sh";
		}

		static string GetValue( Dictionary<string, string> values, string key )
		{
			string value;
			values.TryGetValue( key, out value );
			return value;
		}
		#endregion
	}
}
