/*
 * Three modes valued zero to two; None is the default.
 */
namespace Sgry.TelnoRix.Gui
{
	public enum AutoIndentMode
	{
		None,
		General,
		Smart,
	}
}
