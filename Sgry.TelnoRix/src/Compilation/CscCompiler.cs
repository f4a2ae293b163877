using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.IO;

namespace Sgry.TelnoRix.Compilation
{
	public class CscCompiler : Compiler
	{
		public CscCompiler( string argument, string workDirPath )
			: base( argument, workDirPath )
		{
		}

		public override string ExecutableName
		{
			get{ return "csc.exe"; }
		}

		public override bool Succeeded
		{
			// Success means a zero exit code and no parsed error or warning line; a clean run that
			// only prints warnings counts as not succeeded.
			get{ return  _ExitCode == 0 && _Results.Count == 0; }
		}

		public override bool Failed
		{
			get{ return _Results.Count > 0; }
		}

		public override void Compile()
		{
			using( Process compilerProcess = new Process() )
			{
				ProcessStartInfo info;
				string[] log;

				try
				{
					info = new ProcessStartInfo();
					info.FileName = "csc.exe";
					info.WorkingDirectory = _WorkDirPath;
					info.UseShellExecute = false;
					info.RedirectStandardOutput = true;
					info.WindowStyle = ProcessWindowStyle.Hidden;
					info.CreateNoWindow = true;
					// The banner is suppressed so the output holds only diagnostic lines to parse.
					info.Arguments = "-nologo " + _Argument;
					compilerProcess.StartInfo = info;
					compilerProcess.Start();

					// Output is read fully before waiting, since waiting first could block once
					// the redirected pipe fills.
					_Log = compilerProcess.StandardOutput.ReadToEnd();
					compilerProcess.WaitForExit();

					_Results.Clear();
					log = Utl.SplitToLine( _Log );
					foreach( string line in log )
					{
						ResultItem item = ParseErrorLine( line );
						if( item != null )
							_Results.Add( item );
					} 
					_ExitCode = compilerProcess.ExitCode;
				}
				catch( System.ComponentModel.Win32Exception ex )
				{
					// Error code 2 means the executable could not be found, so it surfaces as a
					// missing-file error.
					if( ex.NativeErrorCode == 2 )
						throw new FileNotFoundException( ex.Message, ex );
					else
						throw ex;
				}
			}
		}

		private static ResultItem ParseErrorLine( string logLine )
		{
			// Case:
			//   Foo.cs(12,34): error CS1501: No overload for method 'bar' takes '0' arguments
			Match match = Regex.Match( logLine, @"([^(]+)\((\d+),(\d+)\): (warning|error) CS\d{4}: (.*)" );
			if( match.Success )
			{
				string file;
				string msg;
				int line, col;
				ResultType resultType;

				file = match.Groups[1].ToString();
				// On a parse failure line and column stay 0.
				int.TryParse( match.Groups[2].ToString(), out line );
				int.TryParse( match.Groups[3].ToString(), out col );
				resultType = match.Groups[4].ToString() == "error"
								? ResultType.Error
								: ResultType.Warning;
				msg = match.Groups[5].ToString().TrimStart();

				return new ResultItem( msg, file, line, col, resultType );
			}

			// Case when file was not specified (no need to check because this reguler expression ("error CS1562:...") doesn't match "C:\error CS1502.cs" )
			//   error CS1562: Outputs without source must have the /out option specified
			match = Regex.Match( logLine, @"(warning|error) CS\d{4}: (.*)" );
			if( match.Success )
			{
				string msg;
				ResultType resultType;

				resultType = match.Groups[1].ToString() == "error"
							? ResultType.Error
							: ResultType.Warning;
				msg = match.Groups[2].ToString().TrimStart();
				
				return new ResultItem( msg, "", 0, 0, resultType );
			}

			return null;
		}
	}
}
