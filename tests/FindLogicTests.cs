using Sgry.TelnoRix.AiBEdit;
using Sgry.TelnoRix.Gui;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	public class FindLogicTests
	{
		/// <summary>
		/// Repeats find next from the caret and then find previous from the last match, as F3
		/// and Shift+F3 do with the match selected each time.
		/// </summary>
		[Fact]
		public void FindNextAndPreviousWalkTheMatchesUntilNoneIsLeft()
		{
			using( var editor = new SgRichEdit() )
			{
				editor.Text = "foo bar\nfoo foo";
				editor.SetSelection( 1, 1 );
				var cond = new FindCondition();
				cond.Pattern = "foo";
				int index, length;

				var found = new System.Collections.Generic.List<int>();
				while( FindLogic.FindNext(editor, cond, out index, out length) )
				{
					found.Add( index );
					editor.SetSelection( index, index + length );
				}
				while( FindLogic.FindPrevious(editor, cond, out index, out length) )
				{
					found.Add( index );
					editor.SetSelection( index, index + length );
				}
				Assert.Equal( new[]{ 8, 12, 8, 0 }, found );
			}
		}

		[Theory]
		[InlineData( 1, 7 )]	// from an opening bracket forwards, over a nested one
		[InlineData( 7, 1 )]	// from a closing bracket backwards; the one at the caret wins
		[InlineData( 5, 6 )]	// the caret just after a bracket, when none is at it
		[InlineData( 3, -1 )]	// no bracket at or before the caret
		[InlineData( 14, -1 )]	// a bracket without its match
		public void FindMatchedBracketFindsTheBracketOfTheSameKindAndDepth( int caret, int expected )
		{
			Assert.Equal( expected, FindLogic.FindMatchedBracket( "f(ab(c)){[x]}x(", caret ) );
		}
	}
}
