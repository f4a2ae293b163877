using System;
using System.Runtime.InteropServices;

namespace Sgry
{
	/// <summary>
	/// Speaks through the screen reader JAWS, by its API library.
	/// </summary>
	public class JawsSpeaker : ISpeaker
	{
		static JawsSpeaker _Instance = new JawsSpeaker();

		#region DllImports
		[DllImport( "jfwapi" )]
		static extern int JFWIsRunning();

		[DllImport( "jfwapi" )]
		static extern int JFWSayString( [MarshalAs(UnmanagedType.LPWStr)] string text, int interrupt );

		[DllImport( "jfwapi" )]
		static extern int JFWStopSpeech();
		#endregion

		JawsSpeaker()
		{}

		public static JawsSpeaker Instance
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
				return JFWIsRunning() != 0;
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
			JFWSayString( message, 0 );
		}

		/// <summary>
		/// Speaks a supplementary message after what is being spoken.
		/// </summary>
		public void SpeakSub( string message )
		{
			JFWSayString( message, 0 );
		}

		public void Stop()
		{
			JFWStopSpeech();
		}

		/// <summary>
		/// The reader speaks asynchronously and tells nothing of its progress, so this returns at once.
		/// </summary>
		public void Wait()
		{}
		#endregion
	}
}
