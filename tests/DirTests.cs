/*
 * Runs the _dir program under Mono inside a small folder tree and checks the lines it prints.
 * Folders come first with a trailing separator, and hidden entries appear only with -a or --all.
 * The tests also cover sizes under -l, usage text, and filters that may name a subfolder. xUnit
 * makes a new instance per test, so each test builds its own folder, and Dispose deletes it.
 */
using System;
using System.IO;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	public class DirTests : IDisposable
	{
		/// <summary>
		/// Set by the field initializer, which runs before the constructor fills the folder.
		/// </summary>
		string _Dir = TestUtl.MakeTempDir();

		public DirTests()
		{
			Directory.CreateDirectory( Path.Combine(_Dir, "sub") );
			File.WriteAllText( Path.Combine(_Dir, "a.txt"), "abc" );
			File.WriteAllText( Path.Combine(_Dir, "b.log"), "" );
			File.WriteAllText( Path.Combine(_Dir, ".hidden"), "" );
			File.WriteAllText( Path.Combine(_Dir, "sub", "c.txt"), "" );
		}

		public void Dispose()
		{
			Directory.Delete( _Dir, true );
		}

		string[] Run( string args )
		{
			string output = TestUtl.RunProgram( "_dir.exe", args, _Dir );
			return output.Split( new[]{ '\n' }, StringSplitOptions.RemoveEmptyEntries );
		}

		[Fact]
		public void ListsFoldersFirstThenVisibleFiles()
		{
			string[] lines = Run( "" );
			Assert.Equal( "sub" + Path.DirectorySeparatorChar, lines[0] );
			// The two file lines are sorted ordinally first, so their order in the output does not
			// matter.
			Assert.Equal( new[]{ "a.txt", "b.log" }, new[]{ lines[1], lines[2] }.OrderBy() );
			// Three lines only: .hidden is left out and sub's c.txt is not listed from the top
			// folder.
			Assert.Equal( 3, lines.Length );
		}

		[Fact]
		public void LongFormatShowsSizeForFilesOnly()
		{
			string[] lines = Run( "-l" );
			Assert.Matches( @"^sub/  \S.*  D$", lines[0] );
			// The size 3 is the length of the "abc" written to a.txt.
			Assert.Contains( lines, line => line.StartsWith("a.txt  3  ") );
		}

		[Fact]
		public void AllShowsHiddenEntries()
		{
			Assert.Contains( ".hidden", Run("-a") );
			Assert.Contains( ".hidden", Run("--all") );
			Assert.DoesNotContain( ".hidden", Run("") );
		}

		[Fact]
		public void HelpShowsUsage()
		{
			Assert.StartsWith( "Usage: _dir [options] [filter]", Run("--help")[0] );
			Assert.StartsWith( "Usage: _dir", Run("-?")[0] );
		}

		[Fact]
		public void FilterListsOnlyMatchesOfItsFolder()
		{
			Assert.Equal( new[]{ "a.txt" }, Run("*.txt") );
			Assert.Equal( new[]{ "c.txt" }, Run("sub/*.txt") );
			Assert.Equal( new[]{ "ファイルが見つかりません。" }, Run("*.none") );
		}
	}

	static class ArrayExtension
	{
		public static string[] OrderBy( this string[] items )
		{
			string[] sorted = (string[])items.Clone();
			Array.Sort( sorted, StringComparer.Ordinal );
			return sorted;
		}
	}
}
