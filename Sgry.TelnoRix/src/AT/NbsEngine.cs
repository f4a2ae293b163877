namespace Sgry.TelnoRix.AT
{
	using System;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	/// <summary>
	/// TelnoRix の Braille Display (B.D.) を制御するクラスです。
	/// </summary>
	public sealed class NbsEngine
	{
		#region Constants
		public const int UsbPortID = 65535;

		/// <summary>
		/// The constant value <i>true</i> from VC 6.0.
		/// This constant is NOT semantically same as bool.TrueString;
		/// </summary>
		private const int TRUE = 1;

		/// <summary>
		/// This constant is NOT semantically same as bool.FalseString;
		/// </summary>
		private const int FALSE = 2;
		#endregion

		#region Fields
		/// <summary>
		/// Current Braille engine.
		/// </summary>
		private static NbsEngine _Instance = null;

		/// <summary>
		/// Sub-interface that receive various window messgaes.
		/// </summary>
		private MessageSink _MessageSink;

		/// <summary>
		/// True if at least one TelnoRix application is running, false otherwise.
		/// </summary>
		private static bool _Installed;

		/// <summary>
		/// True if this application is attached to server, false otherwise.
		/// </summary>
		private bool _Attached;

		/// <summary>
		/// True if B.D. is locked, false otherwise.
		/// </summary>
		private bool _Locked;

		/// <summary>
		/// Holds the status-area width.
		/// </summary>
		private int _StatusWidth;

		/// <summary>
		/// Version of PinCtrl.dll.
		/// </summary>
		private static Version _Version = null;
		#endregion

		#region Events
		/// <summary>
		/// Represents the method that will handle the
		/// <see cref="NbsEngine.WinPinMessageReceived"/> event.
		/// </summary>
		public delegate void WinPinMessageHandler(object sender, WinPinMessageEventArgs e);

		/// <summary>
		/// Data for the
		/// <see cref="NbsEngine.WinPinMessageHandler"/>
		/// event.
		/// </summary>
		public class WinPinMessageEventArgs : EventArgs
		{
			private IntPtr _WParam;

			/// <summary>
			/// Initializes a new WinPinMessageEventArgs instance.
			/// </summary>
			public WinPinMessageEventArgs(IntPtr WParam)
			{
				_WParam = WParam;
			}

			/// <summary>
			/// Gets the WParam of the received message.
			/// </summary>
			public IntPtr WParam
			{
				get { return _WParam; }
			}
		}

		/// <summary>Represents the event handler to handle an event.</summary>
		public delegate void TouchCursorPressedHandler(object sender, TouchCursorPressedEventArgs e);

		public class TouchCursorPressedEventArgs : EventArgs
		{
			#region Field
			private int _Index;
			private bool _IsShiftDown;
			private bool _IsControlDown;
			private bool _IsAltDown;
			#endregion

			public TouchCursorPressedEventArgs(int index, bool isShiftDown, bool isControlDown, bool isAltDown)
			{
				_Index = index;
				_IsShiftDown = isShiftDown;
				_IsControlDown = isControlDown;
				_IsAltDown = isAltDown;
			}

			/// <summary>
			/// This is the 0-based byte position on the line, derived from the touch-cursor
			/// message.
			/// </summary>
			public int ByteIndex
			{
				get{ return _Index; }
			}

			public bool IsShiftDown
			{
				get{ return _IsShiftDown; }
			}

			public bool IsControlDown
			{
				get{ return _IsControlDown; }
			}

			public bool IsAltDown
			{
				get{ return _IsAltDown; }
			}
		}
		#endregion

		#region Version Dependent DLL Methods
		[DllImport("PinCtrl.dll", EntryPoint = "PinCtrlInit")]
		private static extern int PinCtrlInit_1_1(
				IntPtr ownerWindow,
				int deviceId,
				int showsCursor,
				int port,
				int portSpeed
			);

		[DllImport("PinCtrl.dll", EntryPoint = "PinCtrlInit")]
		private static extern int PinCtrlInit_2_0(
				IntPtr ownerWindow,
				int deviceId,
				int cursorType,
				int statusType,
				int port,
				int portSpeed
			);

		[DllImport("PinCtrl.dll")]
		private static extern int PinCtrlGetVersion();

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlEnd();

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlIsWinPin();

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlWinPinAttach();

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlWinPinDetach(int flushDisplay);

		[DllImport("PinCtrl.dll",
				EntryPoint = "PinCtrlWrite",
				CharSet = CharSet.Ansi)]
		[return : MarshalAs(UnmanagedType.Bool)] 
		private static extern bool PinCtrlWrite_1_1(
				byte[] data,
				int dataLength,
				int cursorStartPos,
				int cursorEndPos,
				int outMode,
				int endMode
			);

		[DllImport("PinCtrl.dll",
				EntryPoint = "PinCtrlWrite",
				CharSet = CharSet.Ansi)]
		[return : MarshalAs(UnmanagedType.Bool)] 
		private static extern bool PinCtrlWrite_2_0(
				byte[] data,
				int dataLength,
				byte[] status,
				int cursorStartPos,
				int cursorEndPos,
				int outMode,
				int endMode
			);

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int PinCtrlFlush();

		[DllImport("PinCtrl.dll")]
		private static extern int PinCtrlGetPinStatus_2_0();

		[DllImport("PinCtrl.dll", EntryPoint = "PinCtrlSetPinStatus")]
		private static extern int PinCtrlSetPinStatus_2_0(int statusType);
		#endregion

		#region Version Independent DLL Methods
		[DllImportAttribute("PinCtrl.dll")]
		private static extern unsafe int
		PinCtrlEnumComPort(
				int* outComPortNumberTable,
				int maxTableSize
			);

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlWinPinLock(bool doLock);

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlGetPinCurSw();

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlSetPinCurSw(int show);

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlSetPinCharAttr(int isTenKanji);

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlSetPinCharDetail(int isDetailModeOn);

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlSetPinTenKanji(int isEightDotTenKanji);

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlSetPinEiji(int systemId);

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlSetPinTabWidth(int tabWidthId);

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlGetPinTenyakuMode();

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlSetPinTenyakuMode(int isTenyakuMode);

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlGetPinTenyakuMaxCol();

		[DllImportAttribute("PinCtrl.dll")]
		private static extern int
		PinCtrlSetPinTenyakuMaxCol(int maxCol);

		[DllImport("PinCtrl.dll")]
		public static extern int PinCtrlTenyakuKeySet(int bDownKey);

		[DllImport("PinCtrl.dll")]
		private static extern int PinCtrlPinKeySet(
				byte cCh,
				int lStartPos,
				int lEndPos
			);
		#endregion

		#region Getters And Setters
		/// <summary>
		/// Gets current braille-engine object.
		/// </summary>
		public static NbsEngine Instance
		{
			get
			{
				// The instance is created on first access. After Dispose it is created again on
				// the next access.
				if( _Instance == null )
					_Instance = new NbsEngine();
				return _Instance;
			}
		}

		/// <summary>
		/// <para>
		/// Gets a boolean value that indicates whether TelnoRix is installed on this machine or not.
		/// </para>
		/// <para>
		/// True if at least one TelnoRix application is running, false otherwise.
		/// </para>
		/// </summary>
		public static bool Installed
		{
			get
			{
				// Reading Instance constructs the engine on first use, and that construction is
				// what probes the driver and sets _Installed.
				if( Instance == null ) return false;
				else return _Installed;
			}
		}

		/// <summary>
		/// Gets a boolean value that indicates whether
		/// this TelnoRix is attached to the server (PinCtrl) or not.
		/// </summary>
		public bool IsAttached
		{
			get{ return _Attached; }
		}

		/// <summary>
		/// Gets a boolean value that indicates whether
		/// the Braille display is locked by some TelnoRix or not.
		/// </summary>
		public bool IsLocked
		{
			get{ return _Locked; }
		}

		/// <summary>
		/// Gets or sets status-area width.
		/// </summary>
		public int StatusWidth
		{
			get{ return _StatusWidth; }
			set
			{
				// A negative value is stored as -5 and sent as 2, zero as 0 and 0, and a positive
				// value as 5 and 1. The stored value changes even when the driver is older than
				// 2.0 and the call is skipped.
				int statusType;

				// for PinCtrl 1.1
				if( value < 0 )
				{
					_StatusWidth = -5;
					statusType = 2;
				}
				else if( value == 0 )
				{
					_StatusWidth = 0;
					statusType = 0;
				}
				else
				{
					_StatusWidth = 5;
					statusType = 1;
				}

				// do change actually
				this.PinCtrlSetPinStatus( statusType );
			}
		}
		#endregion

		#region Constructor And De-constructor
		private NbsEngine()
		{
			// _Installed is static and reset on each construction, so a new instance after Dispose
			// repeats the probe.
			_Installed = false;
			// The version is packed as major in bits 16..19 and minor in bits 0..3, so 0x00020001
			// yields 2.1. Higher bits in each half are dropped.
			try
			{
				// initialization may failed if PinCtrl is not installed
				int PinCtrlVersion = NbsEngine.PinCtrlGetVersion();

				// PinCtrl version
				_Version = new Version(
						( PinCtrlVersion >> 16 ) & 0x0f,
						PinCtrlVersion & 0x0f
					);
				// This is set only after PinCtrlGetVersion succeeds. A missing DLL leaves the
				// engine uninstalled and without a message sink.
				_Installed = true;

				// create message-sink window
				_MessageSink = new MessageSink( this );
			}
			catch( DllNotFoundException )
			{
			}
		}
		#endregion

		/// <summary>
		/// リソースを破棄して、Braille になんらかの操作を
		/// するような関数は呼び出せなくなります。
		/// </summary>
		public static void Dispose()
		{
			if( _Instance != null )
			{
				// detach
				_Instance.DetachFromServer();

				// destroy message-sink window
				if( _Instance._MessageSink != null )
				{
					_Instance._MessageSink.Dispose();
					_Instance._MessageSink = null;
				}

				// release current engine
				_Instance = null;
			}
		}

		/// <summary>
		/// Gets available COM ports.
		/// </summary>
		/// <returns>
		/// Port numbers for available COM ports.
		/// The lengh of the array means number of available COM ports.
		/// </returns>
		public static unsafe int[] GetAvailableComPorts()
		{
			if( _Installed == false )
				return new int[]{};

			// get number of ports
			int retValue;
			// A null table with size 0 asks only for the number of ports. Zero ports yields an
			// empty array.
			int count = NbsEngine.PinCtrlEnumComPort( (int*)IntPtr.Zero, 0 );
			if( count == 0 )
				return new int[]{};

			// initializes port-ID table
			int[] portIdTable = new int[count];
			// The array is pinned so the driver can write port numbers straight into it.
			fixed( int* portIdTablePtr = portIdTable )
			{
				// get port ID list
				retValue = NbsEngine.PinCtrlEnumComPort(
						portIdTablePtr,
						count
					);
			}

			// if succeeded, returns port list
			if( retValue < 0 )
				return new int[]{};

			return portIdTable;
		}

		/// <summary>
		/// Gets or sets DeviceConfig object that is used to connect to
		/// server (PinCtrl) when <see cref="AttachToServer"/> is called.
		/// </summary>
		public DeviceConfig DeviceConfig
		{
			get{ return _DeviceConfig; }
			set{ _DeviceConfig = value; }
		}
		private DeviceConfig _DeviceConfig;

		/// <summary>
		/// <para>
		/// Attaches this application as one of recipients of
		/// key depression event of the Braille display (B.D.).
		/// Both of two mode, WinPin mode and BD direct mode,
		/// can be used when this method is called.
		/// </para>
		/// <para>
		/// Call <see cref="DetachFromServer"/> method to detach from server.
		/// </para>
		/// <para>
		/// Before calling this method, set <see cref="DeviceConfig"/> property
		/// to configure informations of the device which is used
		/// while WinPin mode.
		/// </para>
		/// </summary>
		public void AttachToServer()
		{
			// do nothing if already attached
			if( !_Installed ||_Attached || _DeviceConfig == null )
				return;

			// connect to server
			try
			{
				// A device of None is rejected before the driver is called, using this method's
				// own code.
				if( _DeviceConfig.Device == BrailleDevice.None )
					throw new AttachFailedException( 65521 );
				// The cursor mode and status width come from the stored configuration, so
				// BrailleConfig must be set before this call for them to apply at init.
				int retValue =
					this.PinCtrlInit(
							_MessageSink.Handle,
							_DeviceConfig.Device.ID,
							_BrailleConfig.CursorMode,
							_BrailleConfig.StatusWidth,
							_DeviceConfig.ComPort,
							_DeviceConfig.PortSpeed
						);
				if( retValue != 0 )
					throw new AttachFailedException( retValue );

				// braille config
				BrailleConfig = _BrailleConfig; // all at once

				// attach
				retValue = NbsEngine.PinCtrlWinPinAttach();
				if( retValue == 0 )
				{
					PinCtrlEnd(); // the driver session that init started
					throw new AttachFailedException( 65522 );
				}
			}
			catch( AttachFailedException ex )
			{
				int SuppressCompilerWarningsEx = ex.GetHashCode();
				throw ex;
			}
			// Reached only when both init and attach succeed. Any failure leaves _Attached false.
			_Attached = true;
		}

		/// <summary>
		/// <para>Disconnects from server (PinCtrl).</para>
		/// </summary>
		public void DetachFromServer()
		{
			// do nothing if not installed
			if( !_Installed )
				return;

			// detach
			int retValue = PinCtrlWinPinDetach( 0 );
			// When detach returns 0, _Attached stays unchanged and PinCtrlEnd is not called.
			if( retValue == 0 )
				return; // invalid handle

			// detach successfully done
			_Attached = false;
			// The driver is ended only after a successful detach.
			PinCtrlEnd();
		}

		/// <summary>
		/// Sends window message to TelnoRix message sink.
		/// </summary>
		public void SendDataToDll( IntPtr wParam, int selectionStart, int selectionEnd )
		{
			if( !_Installed )
				return;
			// Only the low byte of wParam reaches the driver.
			NbsEngine.PinCtrlPinKeySet(
					(byte)wParam.ToInt32(),
					selectionStart,
					selectionEnd
				);
		}

		/// <summary>
		/// Locks Braille display.
		/// </summary>
		public void Lock()
		{
			if( !_Installed )
				return;
			// Unlike Unlock, this does not require the engine to be attached.
			int retValue = NbsEngine.PinCtrlWinPinLock( true );
			if( retValue == 0 )
			{
				throw new LockFailedException();
			}
			_Locked = true;
		}

		/// <summary>
		/// Unlocks Braille display.
		/// </summary>
		public void Unlock()
		{
			if( !_Installed )
				return;
			if( !_Attached )
				return;
			int retValue = NbsEngine.PinCtrlWinPinLock( false );
			if( retValue == 0 )
			{
				throw new LockFailedException();
			}
			_Locked = false;
		}

		#region BeginUpdate, EndUpdate
		/// <summary>
		/// Calls may nest. The display is refreshed only once the count is back to zero.
		/// </summary>
		public void BeginUpdate()
		{
			_CacheCount++;
		}

		public void EndUpdate()
		{
			_CacheCount--;
			// This flushes the cached write on every EndUpdate. UpdateDisplay itself returns early
			// while the count is still above zero.
			this.UpdateDisplay();
		}

		/// <summary>
		/// if non-zero, this means this enging is in cache-mode.
		/// </summary>
		private uint _CacheCount;
		#endregion

		#region Write, UpdateDisplay, ClearDisplay
		public void Write( string str, int selBegin, int selEnd, byte[] statusNabccStr, LineEndMark endMark )
		{
			if( !_Installed )
				return;
			if( !_Attached )
				return;

			// do nothing when an exception should be thrown
			if( selEnd < selBegin )
			{
				this.Write( ToSjisEncoding( str ), selBegin, selBegin, statusNabccStr, endMark );
				return;
			}

			// cat this line
			byte[] data, left, sel, right;
			{
				string strLeft = str.Substring( 0, selBegin );
				string strSel = str.Substring( selBegin, selEnd - selBegin );
				string strRight = str.Substring( selEnd, str.Length - selEnd );
				left = ToSjisEncoding( strLeft );
				sel = ToSjisEncoding( strSel );
				right = ToSjisEncoding( strRight );
			}
			// Each part is encoded separately so the selection's byte offsets are known. For "aあb"
			// with characters 1..2 selected, and a code page that encodes あ in two bytes, the byte
			// range is 1..3.
			data = Utl.Connect( left, sel, right );

			// output
			this.Write( data, left.Length, left.Length + sel.Length, statusNabccStr, endMark );
		}

		public void Write( byte[] str, int selBegin, int selEnd, byte[] statusNabccStr, LineEndMark endMark )
		{
			// check args
			if( selBegin < 0 || str.Length < selBegin ) throw new ArgumentOutOfRangeException( "selBegin" );
			// Both bounds may equal str.Length, which means a caret after the last byte. A null
			// str throws NullReferenceException here.
			if( selEnd < selBegin || str.Length < selEnd ) throw new ArgumentOutOfRangeException( "selEnd" );

			// do nothing when an exception should be thrown
			if( !_Installed ) return;
			if( !_Attached ) return;

			// cursor pos
			int curBegin = 1 + selBegin;
			int curEnd = 1 + selEnd;
			if( curEnd < curBegin )
				curEnd = curBegin;

			// cache
			lock( this )
			{
				this._CachedData = str;
				this._CachedCursorStartPos = curBegin;
				this._CachedCursorEndPos = curEnd;
				this._CachedStatusNabccStr = statusNabccStr;
				this._CachedOutMode = 3;
				this._CachedEndMode = (int)endMark;
			}
			this.UpdateDisplay();
		}

		public void UpdateDisplay()
		{
			// While inside a BeginUpdate/EndUpdate block, writes only refresh the cache, so only
			// the last Write before the final EndUpdate reaches the display.
			if( 0 < _CacheCount )
				return;
			if( _CachedData == null )
				return;
			lock( this )
			{
				// This does not check _Installed or _Attached. The cache is only filled by Write
				// after both checks pass. The driver's return value is ignored.
				PinCtrlWrite(
						this._CachedData,
						this._CachedData.Length,
						this._CachedStatusNabccStr,
						this._CachedCursorStartPos,
						this._CachedCursorEndPos,
						this._CachedOutMode,
						this._CachedEndMode
					);
			}
		}

		public void ClearDisplay()
		{
			if( !_Installed )
				return;
			// The cache is left intact, so the next UpdateDisplay or EndUpdate writes the previous
			// content again.
			PinCtrlFlush();
		}

		/// <summary>
		/// Cached values to update display at later timing.
		/// </summary>
		private byte[] _CachedData;
		private int _CachedCursorStartPos;
		private int _CachedCursorEndPos;
		private byte[] _CachedStatusNabccStr;
		private int _CachedOutMode;
		private int _CachedEndMode;
		#endregion

		public CursorMode CursorMode
		{
			get
			{
				if( !_Installed )
					return CursorMode.None;
				return (CursorMode)PinCtrlGetPinCurSw();
			}
			set
			{
				if( !_Installed )
					return;
				PinCtrlSetPinCurSw( (int)value );
			}
		}

		public BrailleConfig BrailleConfig
		{
			get{ return _BrailleConfig; }
			set
			{
				// The value is stored even without the driver, so a later AttachToServer can apply
				// it.
				_BrailleConfig = value;

				// basically, braille config can be changed regardless
				// it is installed or not
				if( !_Installed )
					return;

				// char attr
				if( value.JapaneseCoding == JapaneseCoding.KanTenji )
				{
					NbsEngine.PinCtrlSetPinCharAttr( TRUE );
					NbsEngine.PinCtrlSetPinCharDetail( 0 );
					NbsEngine.PinCtrlSetPinTenKanji( TRUE );
				}
				else if( value.JapaneseCoding == JapaneseCoding.RokuTenKanji )
				{
					NbsEngine.PinCtrlSetPinCharAttr( TRUE );
					NbsEngine.PinCtrlSetPinCharDetail( 0 );
					NbsEngine.PinCtrlSetPinTenKanji( 0 );
				}
				else if( value.JapaneseCoding == JapaneseCoding.Shousai )
				{
					// Only the detail flag changes here. Char attr and TenKanji keep whatever was
					// set before.
					NbsEngine.PinCtrlSetPinCharDetail( TRUE );
				}
				else
				{
					NbsEngine.PinCtrlSetPinCharAttr( 0 );
					NbsEngine.PinCtrlSetPinCharDetail( 0 );
				}

				// eiji
				if( value.EnglishCoding == EnglishCoding.Grade1 )
				{
					NbsEngine.PinCtrlSetPinEiji( (int)EnglishCoding.Grade1 );
				}
				else if( value.EnglishCoding == EnglishCoding.Grade2 )
				{
					NbsEngine.PinCtrlSetPinEiji( (int)EnglishCoding.Grade2 );
				}
				else if( value.EnglishCoding == EnglishCoding.NABCC )
				{
					NbsEngine.PinCtrlSetPinEiji( (int)EnglishCoding.NABCC );
				}
				else if( value.EnglishCoding == EnglishCoding.JouhouKomoji )
				{
					NbsEngine.PinCtrlSetPinEiji( (int)EnglishCoding.JouhouKomoji );
				}
				else if( value.EnglishCoding == EnglishCoding.JouhouOhmoji )
				{
					NbsEngine.PinCtrlSetPinEiji( (int)EnglishCoding.JouhouOhmoji );
				}
				else
				{
					// Every EnglishCoding not listed above maps to 1.
					NbsEngine.PinCtrlSetPinEiji( (int)EnglishCoding.JouhouNatural ); // for detail mode
				}

				// tenyaku
				if( value.IsTenyakuMode )
				{
					NbsEngine.PinCtrlSetPinTenyakuMode( TRUE );
				}
				else
				{
					NbsEngine.PinCtrlSetPinTenyakuMode( 0 );
				}

				// tenyaku max col
				if( 1 <= value.TenyakuMaxWidth
				 && value.TenyakuMaxWidth <= 64 )
				{
					NbsEngine.PinCtrlSetPinTenyakuMaxCol( value.TenyakuMaxWidth );
				}

				// tab
				NbsEngine.PinCtrlSetPinTabWidth( value.TabWidth - 1 );

				// cursor/status
				this.CursorMode = value.CursorMode;
				this.StatusWidth = value.StatusWidth;
			}
		}
		private BrailleConfig _BrailleConfig = new BrailleConfig();

		#region Private Methods For Version Dependence
		private int PinCtrlInit(
				IntPtr ownerWindow,
				int deviceId,
				CursorMode cursorMode,
				int statusType,
				int port,
				int portSpeed
			)
		{
			// version 2.0, 2.1(PinCtrl)
			if( 2 <= _Version.Major )
			{
				return NbsEngine.PinCtrlInit_2_0(
						ownerWindow,
						deviceId,
						(int)cursorMode,
						statusType,
						port,
						portSpeed
					);
			}

			// version 1.10, 1.11, ... (PinCtrl.dll)
			int showsCursorFlag;
			{ // convert CursorMode to int
				if( cursorMode == CursorMode.None ) showsCursorFlag = 0;
				else showsCursorFlag = 1;
			}

			// send info
			return NbsEngine.PinCtrlInit_1_1(
				ownerWindow,
				deviceId,
				showsCursorFlag,
				port,
				portSpeed
				);
		}

		private bool PinCtrlWrite(
				byte[] data,
				int dataLength,
				byte[] status,
				int cursorStartPos,
				int cursorEndPos,
				int outMode,
				int endMode
			)
		{
			// check argument
			if( status == null )
				status = new byte[5];

			// version 2.0, 2.1(PinCtrl)
			if( 2 <= _Version.Major )
			{
				return NbsEngine.PinCtrlWrite_2_0(
						data,
						dataLength,
						status,
						cursorStartPos,
						cursorEndPos,
						outMode,
						endMode
					);
			}

			// version 1.10, 1.11, ... (PinCtrl.dll)
			return NbsEngine.PinCtrlWrite_1_1(
					data,
					dataLength,
					cursorStartPos,
					cursorEndPos,
					outMode,
					endMode
				);
		}

		private int PinCtrlGetPinStatus()
		{
			if( 2 <= _Version.Major )
				return PinCtrlGetPinStatus_2_0();
			// For drivers older than 2.0 the driver is not called and -2 is returned.
			return -2;
		}

		private int PinCtrlSetPinStatus( int statusType )
		{
			if( 2 <= _Version.Major )
				return PinCtrlSetPinStatus_2_0( statusType );
			return -2;
		}
		#endregion

		#region KeyChar event
		/// <summary>
		/// Occurs when some Braille key are pressed.
		/// </summary>
		public event WinPinMessageHandler WinPinMessageReceived;

		/// <summary>
		/// Handlers run synchronously inside the sink's window procedure, on the thread that
		/// created the engine.
		/// </summary>
		private void InvokeWinPinMessageReceived( IntPtr WParam )
		{
			WinPinMessageEventArgs args = new WinPinMessageEventArgs( WParam );
			if( WinPinMessageReceived != null )
				WinPinMessageReceived( this, args );
		}
		#endregion

		#region TouchCursorHit
		/// <summary>Occurs when the touch cursors are pressed.</summary>
		public event TouchCursorPressedHandler TouchCursorPressed;

		private void OnTouchCursorPressed( int index, bool isShiftDown, bool isControlDown, bool isAltDown )
		{
			var ev = new TouchCursorPressedEventArgs( index, isShiftDown, isControlDown, isAltDown );
			if( this.TouchCursorPressed != null )
				this.TouchCursorPressed( this, ev );
		}
		#endregion

		#region KeyDown and KeyUp
		/// <summary>
		/// Occurs when some keyboard keys are pressed.
		/// </summary>
		public event KeyEventHandler KeyDown;
		private void OnKeyDown( KeyEventArgs e )
		{
			if( KeyDown != null )
				KeyDown( this, e );
		}

		/// <summary>
		/// Occurs when some keyboard keys are released.
		/// </summary>
		public event KeyEventHandler KeyUp;
		private void OnKeyUp( KeyEventArgs e )
		{
			if( KeyUp != null )
				KeyUp( this, e );
		}
		#endregion

		#region ShiftToLine
		/// <summary>
		/// Occurs when the cursor is moved to previous line.
		/// </summary>
		public event EventHandler ShiftToPreviousLine;
		private void OnShiftToPreviousLine()
		{
			if( ShiftToPreviousLine != null )
				ShiftToPreviousLine( this, EventArgs.Empty );
		}

		/// <summary>
		/// Occurs when the cursor is moved to next line.
		/// </summary>
		public event EventHandler ShiftToNextLine;
		private void OnShiftToNextLine()
		{
			if( ShiftToNextLine != null )
				ShiftToNextLine( this, EventArgs.Empty );
		}
		#endregion

		#region private class MessageSink
		/// <summary>
		/// Message filter but this is not inherited from System.Windows.Forms.IMessageFilter.
		/// </summary>
		private class MessageSink : IDisposable
		{
			#region Private Types
			private delegate IntPtr WindowProc(
					IntPtr hWnd,
					int message,
					IntPtr wparam,
					IntPtr lparam
				);

			[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Unicode )]
			private struct WNDCLASS
			{
				public int              style;
				public WindowProc wndProc;
				public int              classExtra;
				public int              windowExtra;
				public IntPtr           instance;
				public IntPtr           icon;
				public IntPtr           cursor;
				public IntPtr           backgroundBrush;
				[MarshalAs(UnmanagedType.LPWStr)]
				public string          menuName;
				[MarshalAs(UnmanagedType.LPWStr)]
				public string          className;
			}
			#endregion

			#region Constants
			private const int WM_WINPIN_KEY = 0x070f;
			private const int WM_KEYDOWN = 0x0464;
			private const int WM_KEYUP = 0x0465;
			private const int WM_SHIFT_TO_LINE = 0x0466;
			private const int PINCTRL_SHIFT_TO_PREV_LINE = 0x0102;
			private const int PINCTRL_SHIFT_TO_NEXT_LINE = 0x0101;
			private const int WA_ACTIVE = 1;
			private const int WA_CLICKACTIVE = 2;
			private const string ClassName = "NbsEngine_CSharp_MessageSink";
			#endregion

			#region Private Fields
			private IntPtr _Handle;
			private WindowProc _MessageSinkWindowProc;
			private NbsEngine _Engine;
			#endregion

			#region DllImports
			[DllImport("user32", EntryPoint = "SendMessageW")]
			private static extern IntPtr SendMessage( IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam );

			[DllImport("user32", EntryPoint = "RegisterClassW")]
			private static extern ushort RegisterClass( ref WNDCLASS wndClass );

			[DllImport("user32")]
			private static extern IntPtr CreateWindowEx(
					uint    exStyle,
					string  className,
					string  windowName,
					uint    style,
					int     x,
					int     y,
					int     width,
					int     height,
					IntPtr  parent,
					IntPtr  menu,
					IntPtr  hInstance,
					IntPtr  param
				);
			
			[DllImport("user32")]
			private static extern int DestroyWindow( IntPtr hWnd );

			[DllImport("user32", EntryPoint = "UnregisterClassW")]
			private static extern int UnregisterClass( [MarshalAs(UnmanagedType.LPWStr)] string className, IntPtr instance );
			#endregion

			public IntPtr Handle
			{
				get{ return _Handle; }
			}

			public MessageSink( NbsEngine engine )
			{
				_Engine = engine;
				
				// determine parent of the window
				// ★危険:
				// VC6.0 の TelnoRix.dll でやってるように
				// そのままウインドウを作ると、メッセージポンピングされない
				// というバグは解消せず、
				// HWND_MESSAGE を指定すると enum で例外が発生する。
				IntPtr parentWnd;
				if( 5 <= Environment.OSVersion.Version.Major )
				{
					// Windows 2000 以降では
					parentWnd = new IntPtr( -3 ); // HWND_MESSAGE
				}
				else
				{
					parentWnd = IntPtr.Zero;
				}

				// register a window class
				int atom;
				// The delegate is kept in a field so the garbage collector cannot reclaim it while
				// the native window class still holds a pointer to it as its window procedure.
				_MessageSinkWindowProc = new WindowProc( MessageSinkWindowProc );
				WNDCLASS wndClass ;
				wndClass.style = 0;
				wndClass.wndProc = _MessageSinkWindowProc;
				wndClass.classExtra = 0;
				wndClass.windowExtra = 0;
				wndClass.instance = IntPtr.Zero;
				wndClass.icon = IntPtr.Zero;
				wndClass.cursor = IntPtr.Zero;
				wndClass.backgroundBrush = IntPtr.Zero;
				wndClass.menuName = null;
				wndClass.className = ClassName;
				// RegisterClass returns 0 on failure. The class name must match the one passed to
				// CreateWindowEx.
				atom = RegisterClass( ref wndClass );
				if( atom == 0 )
				{
					throw new NbsException( "Failed to register window class of the message-sink." );
				}

				// create window
				_Handle = CreateWindowEx(
						0x08000000, // MSDN says this flag is "WS_EX_NOACTIVATE"
						ClassName,
						"",
						0x28000000, // WS_MINIMIZE|WS_DISABLED
						0,
						0,
						0,
						0,
						parentWnd,
						IntPtr.Zero,
						IntPtr.Zero,
						IntPtr.Zero
					);
				if( _Handle == IntPtr.Zero )
				{
					throw new NbsException( "Failed to create message-sink window." );
				}
			}

			public void Dispose()
			{
				// The window class goes with the window, so a new engine can register it again.
				DestroyWindow( _Handle );
				UnregisterClass( ClassName, IntPtr.Zero );
			}

			private IntPtr MessageSinkWindowProc(
					IntPtr hWnd,
					int message,
					IntPtr wparam,
					IntPtr lparam
				)
			{
				switch( message )
				{
				case WM_WINPIN_KEY:
					_Engine.InvokeWinPinMessageReceived( wparam );
					break;
				
				case WM_KEYDOWN:
					Keys key = (Keys)(int)wparam;
					if( key == Keys.BrowserForward || key == Keys.RMenu )
					{
						// get byte-index for cursor
						int byteIndex = ( (int)lparam & 0x7fffffff ) - 1;
						_Engine.OnTouchCursorPressed( byteIndex, Utl.IsShiftKeyDown(), Utl.IsControlKeyDown(), Utl.IsAltKeyDown() );
					}
					else if( key == Keys.Up
						  || key == Keys.Down
						  || key == Keys.Left
						  || key == Keys.Right
						)
					{
						// 一部の環境で AiB50 を使用されている場合、
						// 普通の WM_KEYDOWN, WM_KEYUP を送られるようなので、それ対策
						int KeyStatus = (int)lparam;
						// Bits 0x0f00 of lparam select what is raised. 0 raises both KeyDown and
						// KeyUp, 0x100 raises KeyDown only, and 0x200 raises KeyUp only. Any other
						// value raises neither.
						if( ( KeyStatus & 0x0f00 ) == 0 ||
							( KeyStatus & 0x0f00 ) == 0x100  )
						{
							_Engine.OnKeyDown( new KeyEventArgs( key ) );
						}
						if( ( KeyStatus & 0x0f00 ) == 0 ||
							( KeyStatus & 0x0f00 ) == 0x200  )
						{
							_Engine.OnKeyUp( new KeyEventArgs( key ) );
						}
					}
					else
					{
						// For all other keys the key code is taken from lparam, not wparam, and
						// only KeyDown is raised.
						Keys keyCode = (Keys)(int)lparam;
						_Engine.OnKeyDown( new KeyEventArgs( keyCode ) );
					}
					break;
				
				// Key-up events are derived only from WM_KEYDOWN above, so this message is
				// deliberately ignored.
				case WM_KEYUP:
					// do nothing
					break;
				
				case WM_SHIFT_TO_LINE:
					// Any other wparam value is ignored.
					if( ((int)wparam) == PINCTRL_SHIFT_TO_PREV_LINE )
					{
						_Engine.OnShiftToPreviousLine();
					}
					else if( ((int)wparam) == PINCTRL_SHIFT_TO_NEXT_LINE )
					{
						_Engine.OnShiftToNextLine();
					}
					break;
				
				case 0x0006: // WM_ACTIVATE
				{
					// The low word of wparam is the activation state, and lparam is the handle
					// that receives focus.
					int activationState = (int)wparam & 0xffff;
					if( activationState == WA_ACTIVE || activationState == WA_CLICKACTIVE ) // if activating
					{
						if( (int)lparam != 0 ) // and not minimized
						{
							// force activate
							IntPtr hwnd = lparam;
							Control ctrl = Control.FromHandle( hwnd );
							ctrl.Focus();
							// Returning 1 here keeps the message from further processing.
							return (IntPtr)1;
						}
					}
					break;
				}
				
				default:
					break;
				}

				// do NOT call DefWindowProc
				// because we never want to have HWND_MESSAGE window canceled
				return (IntPtr)1;
			}

			#region private class Utl
			#region Utility Class
			/// <summary>
			/// utility function structorized
			/// </summary>
			private class Utl
			{
				[DllImport("user32", CharSet=CharSet.Auto, ExactSpelling=true)]
				private static extern void keybd_event
					(
					 byte bVk,           //仮想キーコード
					 byte bScanCode,     //プレスコード
					 uint dwFlags,       //オプションフラグ
					 IntPtr dwExtraInfo  //追加情報
					);
				[DllImport("user32", CharSet=CharSet.Auto, ExactSpelling=true)]
				private static extern
				short GetKeyState( int keyCode );


				public static bool IsShiftKeyDown()
				{
					short state = GetKeyState( (int)Keys.ShiftKey );
					// GetKeyState sets the high bit, which makes the short negative, while the key
					// is down.
					return ( state < 0 );
				}

				public static bool IsControlKeyDown()
				{
					short state = GetKeyState( (int)Keys.ControlKey );
					return ( state < 0 );
				}

				public static bool IsAltKeyDown()
				{
					short state = GetKeyState( (int)Keys.Menu );
					return ( state < 0 );
				}

				public static void SendKeyDownEvent( Keys key )
				{
					byte code = (byte)key;
					keybd_event( code, 0, 0x00000000, System.IntPtr.Zero );
				}

				public static void SendKeyUpEvent( Keys key )
				{
					byte code = (byte)key;
					uint KEYEVENTF_KEYUP = 0x0002;
					keybd_event( code, 0, KEYEVENTF_KEYUP, System.IntPtr.Zero );
				}
			}
			#endregion
			#endregion
		}
		#endregion

		#region Utility Class
		/// <summary>
		/// utility function structorized
		/// </summary>
		private class Utl
		{
			[System.Runtime.InteropServices.DllImport("user32.dll", ExactSpelling=true)]
			private static extern
			short GetKeyState( int keyCode );

			/// <summary>
			/// The result is source1, then source2, then source3. A null argument throws.
			/// </summary>
			public static byte[] Connect(byte[] source1, byte[] source2, byte[] source3) {
				byte[] connected = new byte[source1.Length+source2.Length+source3.Length];

				for(int i=0;i<source1.Length;i++) {
					connected[i]=source1[i];
				}
				for(int i=0;i<source2.Length;i++) {
					connected[i+source1.Length]=source2[i];
				}
				for(int i=0;i<source3.Length;i++) {
					connected[i+source1.Length+source2.Length]=source3[i];
				}

				return connected;
			}

			public static bool IsHalfWidthChar(char ch)
			{
				// This covers printable ASCII 0x20..0x7E and the listed ranges, ends included.
				if(' '<=ch && ch<'\x7f') return true;
				if( 0xff61<=ch && ch<=0xff64) return true;
				if( 0xff65<=ch && ch<=0xff9f) return true;
				if( 0xffa0<=ch && ch<=0xffbd) return true;
				if( 0xffe8<=ch && ch<=0xffee) return true;
				return false;
			}

			public static bool IsShiftKeyDown()
			{
				short state = GetKeyState( (int)Keys.ShiftKey );
				return ( state < 0 );
			}

			public static bool IsControlKeyDown()
			{
				short state = GetKeyState( (int)Keys.ControlKey );
				return ( state < 0 );
			}

			public static bool IsAltKeyDown()
			{
				short state = GetKeyState( (int)Keys.Menu );
				return ( state < 0 );
			}
		}
		#endregion

		/// <summary>
		/// 引数で指定された位置を含む文字の位置を返します。
		/// </summary>
		public static int SjisByteIndexToUnicodeIndex( string str, int byteIndex )
		{
			// A tab and a half-width character count as one byte and anything else as two. In
			// "aあb", byteIndex 2 falls inside あ and returns 1. An index past the end returns
			// str.Length, and a negative index returns 0.
			int strByteIndex = 0;
			int width = 0;

			for( int i=0; i<str.Length; i++ )
			{
				char ch = str[i];
				if( ch == '\t' || Utl.IsHalfWidthChar( ch ) )
				{
					width = 1;
				}
				else
				{
					width = 2;
				}

				strByteIndex += width;
				if( byteIndex < strByteIndex )
				{
					return i;
				}
			}
			return str.Length;
		}

		public static byte[] ToSjisEncoding( string str )
		{
			// An empty string gives an empty array and a null string throws. Encoding.Default is
			// the system ANSI code page, so the bytes are Shift-JIS only where that is the system
			// code page.
			if( str == string.Empty )
				return new byte[0];

			System.Text.Encoder encoder;
			encoder = System.Text.Encoding.Default.GetEncoder();
			var chars = str.ToCharArray();
			int bytes = encoder.GetByteCount( chars, 0, chars.Length, false );
			byte[] buf = new byte[bytes];
			int retLen = encoder.GetBytes( chars, 0, chars.Length, buf, 0, true );
			// When the encoder produces no bytes, the method returns null, not an empty array.
			if( retLen == 0 )
				return null;
			return buf;
		}

		#region DEBUG TOOL
		/// <summary>
		/// Calls are compiled away unless TRACE_OUTPUT is defined.
		/// </summary>
		[System.Diagnostics.Conditional("TRACE_OUTPUT")]
		private static void TraceOutput( byte[] str, int curBegin, int curEnd )
		{
			System.Console.Error.WriteLine( System.Text.Encoding.Default.GetString(str) + '|' );
			for( int i=0; i<curBegin && i<str.Length; i++ )
			{
				if( str[i] == '\t' )
					System.Console.Error.Write( "\t" );
				else
					System.Console.Error.Write( " " );
			}
			for( int i=curBegin; i<=curEnd && i<str.Length; i++ )
			{
				if( str[i] == '\t' )
					System.Console.Error.Write( "→" );
				else
					System.Console.Error.Write( "^" );
			}
			System.Console.Error.WriteLine( "" );
		}

		[System.Diagnostics.Conditional("TRACE_WM")]
		private static void TraceWM( string format, params object[] p )
		{
			System.Console.Error.WriteLine( format, p );
		}
		#endregion
	}
}
