/*
 * Six modes valued zero to five; Tenji is the default.
 */
namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// 点字入力方式を表します。
	/// </summary>
	public enum TenjiMode
	{
		Tenji,
		KanaTenji,
		KanaBSW,
		KanaHankaku,
		KanaKatakana,
		KanaHiragana,
	}
}
