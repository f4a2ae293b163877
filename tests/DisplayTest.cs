using System;
using System.IO;
using System.Text;
using Sgry.TelnoRix.AT;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// Base of the tests that drive NbsEngine through the driver stand-in: each test gets its own
	/// display log (PINCTRL_LOG) and speech log (AIB_SPEECH_LOG, set only when a test sets it),
	/// and a fresh engine. The engine and the variables are the process's: subclasses join the
	/// collection "NbsEngine", as every test that uses them must.
	/// </summary>
	public abstract class DisplayTest : IDisposable
	{
		protected readonly string Dir = TestUtl.MakeTempDir();

		protected DisplayTest()
		{
			Environment.SetEnvironmentVariable( "PINCTRL_LOG", DisplayLog );
		}

		protected string DisplayLog
		{
			get{ return Path.Combine( Dir, "display.log" ); }
		}

		protected string SpeechLog
		{
			get{ return Path.Combine( Dir, "speech.log" ); }
		}

		/// <summary>
		/// Attaches the engine to a display (device 1) and, if asked, locks it.
		/// </summary>
		protected NbsEngine Attach( bool locks )
		{
			NbsEngine engine = NbsEngine.Instance;
			engine.DeviceConfig = new DeviceConfig();
			engine.DeviceConfig.Device = BrailleDevice.FromID( 1 );
			engine.AttachToServer();
			if( locks )
				engine.Lock();
			return engine;
		}

		/// <summary>
		/// Gets the lines logged so far, the text as the engine encoded it.
		/// </summary>
		protected static string[] ReadLog( string path )
		{
			return File.Exists( path ) ? File.ReadAllLines( path, Encoding.Default ) : new string[0];
		}

		public void Dispose()
		{
			NbsEngine.Dispose();
			Environment.SetEnvironmentVariable( "PINCTRL_LOG", null );
			Environment.SetEnvironmentVariable( "AIB_SPEECH_LOG", null );
			Environment.SetEnvironmentVariable( "PINCTRL_KEYS", null );
			Directory.Delete( Dir, true );
		}
	}
}
