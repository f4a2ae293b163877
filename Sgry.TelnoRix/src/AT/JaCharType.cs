/*
 * Four character types valued zero to three; Kana is the default.
 */
namespace Sgry.TelnoRix.AT
{
	public enum JaCharType
	{
		Kana,
		SixDots,
		Kantenji,
		UJBCC,
	}
}
