using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Sgry.TelnoRix.AT;

namespace Sgry.TelnoRix.Compilation
{
	/// <summary>
	/// Example program of the Compilation part: compiles in the current folder with csc or javac
	/// and lists the errors.
	/// </summary>
	/// <remarks>Usage: Compile.exe [--device=N] csc|javac [compiler arguments...]</remarks>
	static class Program
	{
		[STAThread]
		static int Main( string[] args )
		{
			// the braille display of the given device, as AiBEdit's start uses it from its settings
			if( 0 < args.Length && args[0].StartsWith("--device=") )
			{
				NbsEngine.Instance.DeviceConfig = new DeviceConfig();
				NbsEngine.Instance.DeviceConfig.Device = BrailleDevice.FromID( int.Parse(args[0].Substring(9)) );
				NbsEngine.Instance.AttachToServer();
				NbsEngine.Instance.Lock();
				AppDomain.CurrentDomain.ProcessExit += delegate { NbsEngine.Dispose(); }; // detaches it at the end, on every return
				args = args.Skip( 1 ).ToArray();
			}
			if( args.Length == 0 || (args[0] != "csc" && args[0] != "javac") )
			{
				Console.Error.WriteLine( "usage: Compile.exe [--device=N] csc|javac [compiler arguments...]" );
				return 2;
			}

			// An exception in the compiling form's Shown event comes out of ShowDialog.
			Application.SetUnhandledExceptionMode( UnhandledExceptionMode.ThrowException );
			Application.EnableVisualStyles();

			// make the compiler
			string argument = String.Join( " ", args.Skip(1).Select( delegate( string arg ) { return arg.Contains(" ") ? "\""+arg+"\"" : arg; } ) );
			Compiler compiler;
			if( args[0] == "csc" )
				compiler = new CscCompiler( argument, Environment.CurrentDirectory );
			else
				compiler = new JavacCompiler( argument, Environment.CurrentDirectory );

			// compile
			using( Form form = new NowCompilingForm(compiler) )
			{
				try
				{
					form.ShowDialog();
				}
				catch( FileNotFoundException ex )
				{
					// The message is shown before the form is disposed: under Mono, disposing a form
					// whose ShowDialog threw ends the next modal loop at once.
					form.Hide();
					NbsMessageBox.Show( ex.Message );
					return 1;
				}
				Win32.MessageBeep_Information();
			}

			// report the result
			if( compiler.Succeeded )
			{
				Localizer localizer = new Localizer();
				localizer.LoadResourceFile( "CommonUtl" );
				NbsMessageBox.Show( localizer.TryGetString( "Msg_CompileSucceeded", "Successfully compiled." ) );
				return 0;
			}
			if( compiler.Failed )
			{
				Application.Run( new ErrorListForm(compiler) );
			}
			else
			{
				// shown modal, so that its Close button closes it
				using( Form form = new OutputForm(compiler.Log) )
				{
					Win32.MessageBeep_Error();
					form.ShowDialog();
				}
			}
			return compiler.Succeeded ? 0 : 1;
		}
	}
}
