using System;

namespace Sgry
{
	/// <summary>
	/// Speaks through whichever screen reader runs.
	/// </summary>
	public static class AutoSpeaker
	{
		static ISpeaker _SilentSpeaker = new SilentSpeaker();

		/// <summary>
		/// Gets whether any supported screen reader runs.
		/// </summary>
		public static bool IsAlive()
		{
			return JawsSpeaker.IsAlive() || XpReaderSpeaker.IsAlive();
		}

		/// <summary>
		/// Gets the speaker of the running screen reader, or one that says nothing when none runs.
		/// </summary>
		public static ISpeaker Instance
		{
			get
			{
				if( JawsSpeaker.IsAlive() )
					return JawsSpeaker.Instance;
				if( XpReaderSpeaker.IsAlive() )
					return XpReaderSpeaker.Instance;
				return _SilentSpeaker;
			}
		}

		/// <summary>
		/// The speaker used when no screen reader runs.
		/// </summary>
		class SilentSpeaker : ISpeaker
		{
			public void Speak( string message ) {}
			public void SpeakSub( string message ) {}
			public void Stop() {}
			public void Wait() {}
		}
	}
}
