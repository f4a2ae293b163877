using System;
using System.Collections.Generic;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// A braille display model, known by the numeric ID that the driver (PinCtrl) takes.
	/// One instance stands for each ID, so devices compare by reference.
	/// </summary>
	public class BrailleDevice
	{
		static Dictionary<int, BrailleDevice> _Devices = new Dictionary<int, BrailleDevice>();
		int _ID;

		/// <summary>
		/// No device.
		/// </summary>
		public static readonly BrailleDevice None = FromID( 0 );

		BrailleDevice( int id )
		{
			_ID = id;
		}

		/// <summary>
		/// Gets the device of the driver's numeric ID.
		/// </summary>
		public static BrailleDevice FromID( int id )
		{
			BrailleDevice device;
			if( _Devices.TryGetValue(id, out device) == false )
			{
				device = new BrailleDevice( id );
				_Devices[id] = device;
			}
			return device;
		}

		/// <summary>
		/// Gets the driver's numeric ID of this device.
		/// </summary>
		public int ID
		{
			get{ return _ID; }
		}
	}
}
