using System;
using System.IO;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	[Collection( "NbsEngine" )]
	public class SpeechTests : DisplayTest
	{
		[Fact]
		public void ScreenReaderSpeaksOnlyWhileItRuns()
		{
			Assert.False( AutoSpeaker.IsAlive() );
			AutoSpeaker.Instance.Speak( "unheard" );
			Assert.False( File.Exists(SpeechLog) );

			Environment.SetEnvironmentVariable( "AIB_SPEECH_LOG", SpeechLog );
			Assert.True( AutoSpeaker.IsAlive() );
			AutoSpeaker.Instance.Speak( "こんにちは" );
			AutoSpeaker.Instance.Stop();
			Assert.Equal( new[]{ "jaws: speak こんにちは", "jaws: stop" }, File.ReadAllLines(SpeechLog) );
		}
	}
}
