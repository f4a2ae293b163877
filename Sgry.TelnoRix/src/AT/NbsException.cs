using System;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Thrown when the braille engine itself failed.
	/// </summary>
	public class NbsException : Exception
	{
		public NbsException( string message )
			: base( message )
		{}
	}
}
