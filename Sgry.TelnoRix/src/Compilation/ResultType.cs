/*
 * Explicit values make Warning zero, so an unset result reads as Warning.
 */
namespace Sgry.TelnoRix.Compilation
{
	public enum ResultType
	{
		Warning = 0,
		Error = 1,
	}
}
