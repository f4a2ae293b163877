/*
 * Four codings valued zero to three; Kana is the default.
 */
namespace Sgry.TelnoRix.AT
{
	public enum JapaneseCoding
	{
		Kana,
		KanTenji,
		RokuTenKanji,
		Shousai,
	}
}
