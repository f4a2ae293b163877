namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// CRLF is zero, making it the default end-of-line code.
	/// </summary>
	public enum EolCode
	{
		CRLF,
		CR,
		LF,
		/// <summary>
		/// Keeps the line ends as they are.
		/// </summary>
		None,
	}
}
