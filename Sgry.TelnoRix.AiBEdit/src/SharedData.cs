using System;
using System.Diagnostics;
using System.IO;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Data this AiBEdit process shares with other AiBEdit processes: its main window's handle,
	/// in a file named by the process ID in the settings folder.
	/// </summary>
	static class SharedData
	{
		static string _FilePath;

		public static void Init( IntPtr mainWindowHandle )
		{
			_FilePath = Path.Combine( AppConfig.DirPath, "Shared." + Process.GetCurrentProcess().Id + ".dat" );
			File.WriteAllText( _FilePath, mainWindowHandle.ToInt64().ToString() );
		}

		public static void DeleteSharedDataFile()
		{
			if( _FilePath != null && File.Exists(_FilePath) )
				File.Delete( _FilePath );
			_FilePath = null;
		}
	}
}
