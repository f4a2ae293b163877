using System;
using System.Diagnostics;
using System.IO;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// Helpers shared by the tests.
	/// </summary>
	static class TestUtl
	{
		/// <summary>
		/// Gets the folder of the built programs and stand-ins that the tests run.
		/// </summary>
		public static string OutDir
		{
			get{ return AppDomain.CurrentDomain.BaseDirectory; }
		}

		/// <summary>
		/// Gets the suite's program folder, bin/ at the top of the checkout.
		/// </summary>
		public static string BinDir
		{
			get{ return Path.GetFullPath( Path.Combine(OutDir, "..", "..", "..", "bin") ); }
		}

		/// <summary>
		/// Makes a new empty folder under the temporary folder.
		/// </summary>
		public static string MakeTempDir()
		{
			string path = Path.Combine( Path.GetTempPath(), "aibtest-" + Guid.NewGuid().ToString("N") );
			Directory.CreateDirectory( path );
			return path;
		}

		/// <summary>
		/// Runs a built program under Mono in a folder and returns its standard output.
		/// </summary>
		public static string RunProgram( string exeName, string args, string workDir )
		{
			var info = new ProcessStartInfo( "mono", "\"" + Path.Combine(BinDir, exeName) + "\" " + args );
			info.WorkingDirectory = workDir;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using( Process process = Process.Start(info) )
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}
	}
}
