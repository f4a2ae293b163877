/*
 * Explicit values mean declaration order differs from the numeric order 0 to 5.
 */
namespace Sgry.TelnoRix.AT
{
	public enum EnglishCoding
	{
		Grade1 = 0,
		Grade2 = 5,
		NABCC = 4,
		JouhouNatural = 1,
		JouhouKomoji = 2,
		JouhouOhmoji = 3,
	}
}
