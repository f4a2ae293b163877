using System;

namespace Sgry.TelnoRix.Compilation
{
	static class Utl
	{
		/// <summary>
		/// Splits a text into its lines, whatever their line ends (CRLF, CR or LF).
		/// </summary>
		public static string[] SplitToLine( string text )
		{
			return text.Replace( "\r\n", "\n" ).Split( '\r', '\n' );
		}
	}
}
