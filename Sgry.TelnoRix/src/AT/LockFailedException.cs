using System;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Thrown when locking or unlocking the braille display failed.
	/// </summary>
	public class LockFailedException : Exception
	{
		public LockFailedException()
			: base( "Failed to lock the braille display." )
		{}
	}
}
