namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using System.Collections.Specialized;
	using System.Windows.Forms;

	static class Program {
		/// <summary>
		/// Starts the terminal. Options: --shell=PROGRAM, --args=ARGUMENTS, --dir=FOLDER (the
		/// shell's working folder) and --close-on-exit; without them the settings stand.
		/// </summary>
		[STAThread]
		static void Main( string[] args )
		{
			string shellName = null, shellArgs = null, shellWorkDir = null;
			bool closeOnExit = false;

			// the parser strips one dash, so "--shell=X" comes as key "-shell"
			StringDictionary options = CliOptionParser.Parse( args );
			if( options != null ) {
				shellName = options["-shell"];
				shellArgs = options["-args"];
				shellWorkDir = options["-dir"];
				closeOnExit = options.ContainsKey( "-close-on-exit" );
			}

			Application.EnableVisualStyles();
			Application.Run( new AiBTerminalForm(shellName, shellArgs, shellWorkDir, closeOnExit) );
			Sgry.TelnoRix.AT.NbsEngine.Dispose(); // detaches the display, as AiBEdit does at its end
		}
	}
}
