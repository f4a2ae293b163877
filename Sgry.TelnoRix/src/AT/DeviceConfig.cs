using System;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Settings of the braille display device and its connection.
	/// </summary>
	public class DeviceConfig
	{
		public BrailleDevice Device = BrailleDevice.None;
		public int ComPort = 1;
		public int PortSpeed = 9600;
		public int CellCount = 32;
	}
}
