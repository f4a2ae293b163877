/*
 * Runs javac in the work directory, reads its standard error in full before waiting for exit, and
 * turns each "file:line: message" line into an error ResultItem. The column comes from the next
 * caret line, and "cannot find symbol" messages are reworded with a localized template. Succeeded
 * looks only at the exit code, while Failed also needs parsed results.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Sgry.TelnoRix.Compilation
{
	public class JavacCompiler : Compiler
	{
		public JavacCompiler( string argument, string workDirPath )
			: base( argument, workDirPath )
		{
		}

		public override string ExecutableName
		{
			get{ return "javac.exe"; }
		}

		public override bool Succeeded
		{
			get{ return _ExitCode == 0; }
		}

		public override bool Failed
		{
			// Exit code 1 with no parsed lines leaves both Succeeded and Failed false.
			get{ return _ExitCode == 1 && _Results.Count > 0; }
		}

		public override void Compile()
		{
			using( Process compilerProcess = new Process() )
			{
				ProcessStartInfo info;

				info = new ProcessStartInfo();
				info.FileName = "javac";
				info.WorkingDirectory = _WorkDirPath;
				info.UseShellExecute = false;
				info.RedirectStandardError = true;
				info.WindowStyle = ProcessWindowStyle.Hidden;
				info.CreateNoWindow = true;
				info.Arguments = _Argument;
				compilerProcess.StartInfo = info;
				compilerProcess.Start();

				_Log = compilerProcess.StandardError.ReadToEnd();
				compilerProcess.WaitForExit();

				_Results.Clear();
				ParseLog();
				_ExitCode = compilerProcess.ExitCode;
			}
		}

		private void ParseLog()
		{
			Localizer localizer = new Localizer();
			localizer.LoadResourceFile( "CommonUtl" );

			string[] log = Utl.SplitToLine( _Log );
			for( int i=0; i<log.Length; i++ )
			{
				// Case:
				//   Foo.java:12: cannot find symbol
				Match match = Regex.Match( log[i], @"((?:[a-zA-Z]:)?[^:]+):(\d+): (.+)" );
				// The optional drive prefix lets "C:\src\Foo.java:12: msg" keep "C:\src\Foo.java"
				// as the file despite its colon.
				if( match.Success )
				{
					string file;
					string msg;
					int line, col;

					file = match.Groups[1].ToString();
					int.TryParse( match.Groups[2].ToString(), out line );
					// If no caret line follows, the column is 0.
					col = ParseErrorColumn( log, i );

					msg = match.Groups[3].ToString().TrimStart();
					if( msg.StartsWith("シンボルを") || msg.StartsWith("cannot find symbol") )
					{
						string symbolNameLine = log[i+1];
						// For a symbol line such as "symbol  : variable x", the second term,
						// trimmed, gives "variable x".
						string[] symbolNameTerms = symbolNameLine.Split(':');
						// without a symbol name the message stays as javac gave it
						if( symbolNameTerms != null && 2 <= symbolNameTerms.Length )
						{
							string template = localizer.TryGetString( "ErrorListForm.Msg_CannotResolveSymbol", "{0} was not found." );
							msg = string.Format( template, symbolNameTerms[1].Trim() );
						}
					}

					// Every matched line is recorded as an error, including warnings javac prints
					// in this form.
					var item = new ResultItem( msg, file, line, col, ResultType.Error );
					_Results.Add( item );
				}
			}
		}

		private static int ParseErrorColumn( string[] logLines, int index )
		{
			char[] whiteSpace = { ' ', '\t' };
			string errorPointerLine;

			errorPointerLine = null;
			for( int i=index; i<logLines.Length; i++ )
			{
				if( logLines[i].TrimStart(whiteSpace).StartsWith("^") )
				{
					errorPointerLine = logLines[i];
					break;
				}
			}
			if( errorPointerLine == null )
				return 0;
			// Converts to 1-based: "    ^" has the caret at index 4, giving column 5.
			return errorPointerLine.IndexOf( '^' ) + 1;
		}
	}
}
