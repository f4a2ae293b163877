/*
 * Three cursor modes; None is zero and so the default.
 */
namespace Sgry.TelnoRix.AT
{
	public enum CursorMode
	{
		None,
		Underline,
		Blink,
	}
}
