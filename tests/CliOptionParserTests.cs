/*
 * Pins down how Sgry.CliOptionParser.Parse maps arguments to a dictionary: one leading dash is
 * stripped from each name, a value follows '=', a flag maps to "", and a last token that is not an
 * option is stored under the empty key.
 */
using System;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	public class CliOptionParserTests
	{
		[Fact]
		public void ParsesValuesFlagsAndTheLastToken()
		{
			var sd = Sgry.CliOptionParser.Parse( new[]{ "--line=3", "-l", "--all", "notes.txt" } );
			Assert.Equal( "3", sd["-line"] );
			Assert.Equal( "", sd["l"] );
			Assert.True( sd.ContainsKey("-all") );
			Assert.Equal( "notes.txt", sd[""] );
		}

		[Fact]
		public void LastTokenIsStoredOnlyWhenNotAnOption()
		{
			var sd = Sgry.CliOptionParser.Parse( new[]{ "a.txt", "-x" } );
			Assert.False( sd.ContainsKey("") );
		}

		[Fact]
		public void NoArgumentsOrAnEmptyOneGiveNull()
		{
			Assert.Null( Sgry.CliOptionParser.Parse(new string[0]) );
			Assert.Null( Sgry.CliOptionParser.Parse(new[]{ "" }) );
		}
	}
}
