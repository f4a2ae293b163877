using System;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Thrown when attaching to the braille display driver failed.
	/// </summary>
	public class AttachFailedException : Exception
	{
		public AttachFailedException( int code )
			: base( "Failed to attach to the braille display (code " + code + ")." )
		{}
	}
}
