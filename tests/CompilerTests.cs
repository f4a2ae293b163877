/*
 * Runs CscCompiler and JavacCompiler on files written to a temporary folder and checks the
 * ResultItem list each one parses from compiler output, with file, line, column, type and message,
 * along with Log, Succeeded and Failed. The static constructor puts the csc folder first on PATH
 * for the whole class, and one test takes it off to see a missing compiler fail. ErrorListForm is
 * also checked: it numbers the results and counts them in its title.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sgry.TelnoRix.Compilation;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// Runs the compilers on small files: csc through its stand-in (Mono's mcs), javac as it is.
	/// </summary>
	public class CompilerTests : IDisposable
	{
		/// <summary>
		/// This is PATH as the process had it; restoring it makes csc unfindable.
		/// </summary>
		static readonly string _PathWithoutCsc = Environment.GetEnvironmentVariable( "PATH" );
		static readonly string _PathWithCsc = Path.GetFullPath( Path.Combine(TestUtl.BinDir, "..", "stubs", "csc") )
			+ Path.PathSeparator + _PathWithoutCsc;
		string _Dir = TestUtl.MakeTempDir();

		static CompilerTests()
		{
			Environment.SetEnvironmentVariable( "PATH", _PathWithCsc );
		}

		public void Dispose()
		{
			Directory.Delete( _Dir, true );
		}

		Compiler Compile( Compiler compiler, string fileName, string text )
		{
			// Single quotes in the test sources become double quotes, so the C# and Java text can
			// be written without escaping.
			File.WriteAllText( Path.Combine(_Dir, fileName), text.Replace("'", "\"") );
			compiler.Compile();
			return compiler;
		}

		/// <summary>
		/// P.Run hides B.Run, which gives a warning; the undefined Foo() and assigning 5 to a
		/// string give two errors.
		/// </summary>
		const string TwoErrorsAndWarning = "class B\n{\n\tpublic void Run() {}\n}\n"
			+ "class P : B\n{\n\tpublic void Run() {}\n\tstatic void Main()\n\t{\n\t\tFoo();\n\t\tstring s = 5;\n\t}\n}\n";

		[Fact]
		public void CscListsErrorsAndWarningsWithFileLineAndColumn()
		{
			Compiler csc = Compile( new CscCompiler("Bad.cs", _Dir), "Bad.cs", TwoErrorsAndWarning );
			// Line and column are one-based, with a tab counted as one column: "\t\tFoo();" puts
			// Foo at column 3.
			Assert.Equal( new[]{ "Bad.cs 7 14 Warning", "Bad.cs 10 3 Error", "Bad.cs 11 14 Error" },
				csc.Results.Select( r => r.FilePath + " " + r.LineIndex + " " + r.ColumnIndex + " " + r.Type ) );
			Assert.StartsWith( "The name `Foo' does not exist", csc.Results[1].Message );
			Assert.Contains( "error CS0103", csc.Log );
			Assert.True( csc.Failed );
			Assert.False( csc.Succeeded );
		}

		[Fact]
		public void CscErrorWithoutFileHasNoLocation()
		{
			// A reference to a missing assembly gives an error with no file, so FilePath is empty.
			Compiler csc = Compile( new CscCompiler("-r:Nope.dll Good.cs", _Dir), "Good.cs", "class P { static void Main() {} }" );
			ResultItem item = csc.Results.Single();
			Assert.Equal( "Metadata file `Nope.dll' could not be found", item.Message );
			Assert.Equal( "", item.FilePath );
			Assert.Equal( ResultType.Error, item.Type );
		}

		[Fact]
		public void CscCleanFileSucceeds()
		{
			Compiler csc = Compile( new CscCompiler("Good.cs", _Dir), "Good.cs", "class P { static void Main() {} }" );
			Assert.True( csc.Succeeded );
			Assert.False( csc.Failed );
			// Success leaves Good.exe beside the source.
			Assert.True( File.Exists(Path.Combine(_Dir, "Good.exe")) );
		}

		[Fact]
		public void MissingCscIsFileNotFound()
		{
			Environment.SetEnvironmentVariable( "PATH", _PathWithoutCsc );
			try
			{
				// Compile throws FileNotFoundException when csc is not on PATH; finally puts the
				// folder back for the other tests.
				Assert.Throws<FileNotFoundException>( () => new CscCompiler("Good.cs", _Dir).Compile() );
			}
			finally
			{
				Environment.SetEnvironmentVariable( "PATH", _PathWithCsc );
			}
		}

		[Fact]
		public void JavacListsErrorsAndWarningsWithColumnFromCaret()
		{
			Compiler javac = Compile( new JavacCompiler("-Xlint:unchecked W.java", _Dir), "W.java",
				"public class W\n{\n\tvoid f( java.util.List l )\n\t{\n\t\tl.add( 'a' );\n\t\t  int x = unknownThing;\n\t}\n}\n" );
			// Columns follow the '^' that javac prints, with each tab counted as one: "\t\t  int x
			// = unknownThing;" puts unknownThing at column 13.
			Assert.Equal( new[]{ "W.java 5 8 Error", "W.java 6 13 Error" },
				javac.Results.Select( r => r.FilePath + " " + r.LineIndex + " " + r.ColumnIndex + " " + r.Type ) );
			Assert.StartsWith( "warning: [unchecked]", javac.Results[0].Message );
			Assert.Equal( "error: cannot find symbol", javac.Results[1].Message );
			Assert.True( javac.Failed );
			Assert.False( javac.Succeeded );
		}

		[Fact]
		public void JavacCleanFileSucceedsAndMissingFileIsNeitherSuccessNorParsedFailure()
		{
			Compiler javac = Compile( new JavacCompiler("W.java", _Dir), "W.java", "public class W {}\n" );
			Assert.True( javac.Succeeded );
			Assert.Empty( javac.Results );

			// A missing source file gives no parsed result, so Succeeded and Failed are both
			// false, and the reason stays in Log.
			javac = new JavacCompiler( "Nope.java", _Dir );
			javac.Compile();
			Assert.False( javac.Succeeded );
			Assert.False( javac.Failed );
			Assert.Contains( "file not found: Nope.java", javac.Log );
		}

		[Fact]
		public void ErrorListFormListsNumberedResultsAndCountsThemInTitle()
		{
			Compiler csc = Compile( new CscCompiler("Bad.cs", _Dir), "Bad.cs", TwoErrorsAndWarning );
			using( var form = new ErrorListForm(csc) )
			{
				form.Show();
				ListView list = form.Controls.OfType<ListView>().Single();
				// Each row is the one-based number with the message, then file, line and column;
				// the title counts all three results, the warning included, as compile errors.
				Assert.Equal( new[]{ "2 The name `Foo' does not exist in the current context", "Bad.cs", "10", "3" },
					list.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select( s => s.Text ) );
				Assert.Equal( 3, list.Items.Count );
				Assert.Equal( Application.ProductName + " - 3 compile errors", form.Text );
				form.Close();
			}

			// Compiling again with the same compiler on new text replaces its results, and a
			// single result gives the singular title.
			Compile( csc, "Bad.cs", "class P { static void Main() { Foo(); } }" );
			using( var form = new ErrorListForm(csc) )
			{
				form.Show();
				Assert.Equal( Application.ProductName + " - 1 compile error", form.Text );
				form.Close();
			}
		}
	}
}
