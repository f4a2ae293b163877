namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Braille file formats that BrlCvt writes, in the order of the export dialog's filter.
	/// </summary>
	public enum FileFormat
	{
		NabCC,
		SbStar3,
		Base,
		IbmBes,
	}
}
