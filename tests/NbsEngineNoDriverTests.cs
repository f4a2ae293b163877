/*
 * Checks that NbsEngine without the PinCtrl driver reports not installed, stays detached, lists no
 * COM ports, and lets Write and ClearDisplay pass. Only the managed assemblies are copied into a
 * new folder, and NoDriverProbe runs in an application domain based there. The engine's singleton
 * therefore starts fresh, and the result comes back as a string through the domain's data.
 */
using System;
using System.IO;
using Sgry.TelnoRix.AT;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	public class NbsEngineNoDriverTests
	{
		/// <summary>
		/// Runs the engine in an application domain whose folder holds the library but no driver.
		/// </summary>
		[Fact]
		public void WithoutDriverEngineIsNotInstalledAndWritesNothing()
		{
			string dir = TestUtl.MakeTempDir();
			foreach( string name in new[]{ "TelnoRix.dll", "Azuki.dll", "SgryTelnoRix.Tests.dll" } )
			{
				File.Copy( Path.Combine(TestUtl.OutDir, name), Path.Combine(dir, name) );
			}
			var setup = new AppDomainSetup();
			setup.ApplicationBase = dir;
			AppDomain domain = AppDomain.CreateDomain( "NoDriver", null, setup );
			try
			{
				domain.DoCallBack( NoDriverProbe.Run );
				Assert.Equal( "installed=False attached=False ports=0", domain.GetData("result") );
			}
			finally
			{
				AppDomain.Unload( domain );
				Directory.Delete( dir, true );
			}
		}
	}

	static class NoDriverProbe
	{
		public static void Run()
		{
			NbsEngine engine = NbsEngine.Instance;
			engine.DeviceConfig = new DeviceConfig();
			engine.AttachToServer();
			engine.Write( "abc", 0, 1, null, LineEndMark.None );
			engine.ClearDisplay();
			AppDomain.CurrentDomain.SetData( "result", string.Format( "installed={0} attached={1} ports={2}",
				NbsEngine.Installed, engine.IsAttached, NbsEngine.GetAvailableComPorts().Length ) );
		}
	}
}
