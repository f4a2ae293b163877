/*
 * Six character types, valued zero to five in declaration order.
 */
namespace Sgry.TelnoRix.AT
{
	public enum AlnumCharType
	{
		Grade1,
		JohoNatural,
		JohoSmall,
		JohoLarge,
		NABCC,
		Grade2,
	}
}
