using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Sgry
{
	/// <summary>
	/// Thin wrappers of the Win32 API that the suite calls.
	/// </summary>
	public static class Win32
	{
		#region Constants
		const uint MB_OK = 0x00000000;
		const uint MB_ICONHAND = 0x00000010;
		const uint MB_ICONASTERISK = 0x00000040;
		const int LB_GETCARETINDEX = 0x019F;
		const uint KEYEVENTF_KEYUP = 0x0002;
		const int SW_HIDE = 0;
		#endregion

		#region DllImports
		[DllImport( "user32" )]
		static extern int MessageBeep( uint type );

		[DllImport( "user32", EntryPoint = "SendMessageW" )]
		static extern IntPtr SendMessage( IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam );

		[DllImport( "user32" )]
		static extern void keybd_event( byte vk, byte scanCode, uint flags, IntPtr extraInfo );

		[DllImport( "user32" )]
		static extern int ShowWindow( IntPtr hWnd, int command );

		[DllImport( "kernel32", EntryPoint = "AllocConsole" )]
		static extern int AllocConsole_();

		[DllImport( "kernel32", EntryPoint = "GetConsoleWindow" )]
		static extern IntPtr GetConsoleWindow_();
		#endregion

		#region Beep
		public static void MessageBeep_Notify()
		{
			MessageBeep( MB_OK );
		}

		public static void MessageBeep_Information()
		{
			MessageBeep( MB_ICONASTERISK );
		}

		public static void MessageBeep_Error()
		{
			MessageBeep( MB_ICONHAND );
		}
		#endregion

		#region Controls
		/// <summary>
		/// Gets the index of the item that has the focus rectangle in a list box, or -1 if none.
		/// In a single-selection list box that is the selected item, which the control knows.
		/// </summary>
		public static int ListBox_GetFocusedItemIndex( IntPtr listBox )
		{
			ListBox box = Control.FromHandle( listBox ) as ListBox;
			if( box != null && box.SelectionMode == SelectionMode.One )
				return box.SelectedIndex;
			return SendMessage( listBox, LB_GETCARETINDEX, IntPtr.Zero, IntPtr.Zero ).ToInt32();
		}
		#endregion

		#region Keyboard
		public static void SendKeyDownEvent( Keys key )
		{
			keybd_event( (byte)key, 0, 0, IntPtr.Zero );
		}

		public static void SendKeyUpEvent( Keys key )
		{
			keybd_event( (byte)key, 0, KEYEVENTF_KEYUP, IntPtr.Zero );
		}
		#endregion

		#region Console
		public static bool AllocConsole()
		{
			return AllocConsole_() != 0;
		}

		public static IntPtr GetConsoleWindow()
		{
			return GetConsoleWindow_();
		}

		public static void HideWindow( IntPtr window )
		{
			if( window != IntPtr.Zero )
			{
				ShowWindow( window, SW_HIDE );
			}
		}
		#endregion
	}
}
