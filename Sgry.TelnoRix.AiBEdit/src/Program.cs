/*
 * Entry point that turns the command line into a start line, a start column and a file path, and
 * hands them to AppLogic, which runs until the application ends and is then disposed.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo( "SgryTelnoRix.Tests" )]

namespace Sgry.TelnoRix.AiBEdit
{
	static class Program
	{
		/// <summary>
		/// Starts AiBEdit: AiBEditWin [--line=N] [--column=N] ["file"], line and column 1-based.
		/// </summary>
		[STAThread]
		static void Main( string[] args )
		{
			// Zero stands for no position given, and TryParse also leaves 0 when the value is not
			// a number; path stays empty when no file is named.
			int line = 0, column = 0;
			string path = String.Empty;
			StringDictionary options = CliOptionParser.Parse( args );
			if( options != null )
			{
				if( options.ContainsKey("-line") )
					Int32.TryParse( options["-line"], out line );
				if( options.ContainsKey("-column") )
					Int32.TryParse( options["-column"], out column );
				if( options.ContainsKey(String.Empty) )
					path = Path.GetFullPath( options[String.Empty] ); // AppLogic takes full paths
			}

			Application.EnableVisualStyles();
			AppLogic app = new AppLogic( line, column, path );
			app.Run();
			app.Dispose();
		}
	}
}
