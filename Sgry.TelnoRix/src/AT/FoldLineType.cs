/*
 * Four fold-line choices; None is zero and so the default.
 */
namespace Sgry.TelnoRix.AT
{
	public enum FoldLineType
	{
		None,
		Both,
		Odd,
		Even,
	}
}
