using System;
using System.Runtime.InteropServices;

namespace Sgry
{
	/// <summary>
	/// Speaks through the screen reader XP Reader, by its API library.
	/// </summary>
	public class XpReaderSpeaker : ISpeaker
	{
		static XpReaderSpeaker _Instance = new XpReaderSpeaker();

		#region DllImports
		[DllImport( "xpreader" )]
		static extern int XpReaderIsRunning();

		[DllImport( "xpreader" )]
		static extern int XpReaderSpeak( [MarshalAs(UnmanagedType.LPWStr)] string text );

		[DllImport( "xpreader" )]
		static extern int XpReaderStop();
		#endregion

		XpReaderSpeaker()
		{}

		public static XpReaderSpeaker Instance
		{
			get{ return _Instance; }
		}

		/// <summary>
		/// Gets whether the screen reader runs.
		/// </summary>
		public static bool IsAlive()
		{
			try
			{
				return XpReaderIsRunning() != 0;
			}
			catch( DllNotFoundException )
			{
				return false;
			}
			catch( EntryPointNotFoundException )
			{
				return false;
			}
		}

		#region ISpeaker
		public void Speak( string message )
		{
			XpReaderSpeak( message );
		}

		/// <summary>
		/// Speaks a supplementary message after what is being spoken.
		/// </summary>
		public void SpeakSub( string message )
		{
			XpReaderSpeak( message );
		}

		public void Stop()
		{
			XpReaderStop();
		}

		/// <summary>
		/// The reader speaks asynchronously and tells nothing of its progress, so this returns at once.
		/// </summary>
		public void Wait()
		{}
		#endregion
	}
}
