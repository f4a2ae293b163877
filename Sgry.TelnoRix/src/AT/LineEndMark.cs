/*
 * Each value is a character code, so casting a member to char gives that character.
 */
namespace Sgry.TelnoRix.AT
{
	public enum LineEndMark
	{
		None = '\0',
		HardLineBreak = '\r',
		SoftLineBreak = '\x01',
		PageEnd = '\x0C',
	}
}
