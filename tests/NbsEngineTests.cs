/*
 * Drives NbsEngine against the PinCtrl library, which logs each display call to the file
 * DisplayTest sets up. The log shows selections as 1-based Shift_JIS byte positions and nested
 * updates held until the outer EndUpdate. Nothing is written before a successful attach. Braille
 * settings are read back through PinCtrl's own exports.
 */
using System;
using System.Runtime.InteropServices;
using Sgry.TelnoRix.AT;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	[Collection( "NbsEngine" )]
	public class NbsEngineTests : DisplayTest
	{
		[DllImport( "PinCtrl" )]
		static extern int PinCtrlGetPinTenyakuMode();

		[DllImport( "PinCtrl" )]
		static extern int PinCtrlGetPinTenyakuMaxCol();

		[DllImport( "PinCtrl" )]
		static extern int PinCtrlGetPinStatus();

		[Fact]
		public void AttachedEngineWritesTheSelectionClearsAndDetaches()
		{
			Assert.True( NbsEngine.Installed );
			NbsEngine engine = Attach( false );
			Assert.True( engine.IsAttached );

			// "aあb" with あ selected: the cursor spans あ's bytes, 1-based
			int width = NbsEngine.ToSjisEncoding( "あ" ).Length;
			// With あ taking width bytes, the selection 1 to 2 logs start 2 and end 2 + width, e.g.
			// "2 4" for two bytes.
			engine.Write( "aあb", 1, 2, null, LineEndMark.None );
			engine.ClearDisplay();
			engine.DetachFromServer();

			Assert.False( engine.IsAttached );
			Assert.Equal( new[]{ "write \"aあb\" 2 " + (2 + width), "clear", "detach" }, ReadLog(DisplayLog) );

			// a new engine after Dispose attaches again
			NbsEngine.Dispose();
			Assert.True( Attach( false ).IsAttached );
		}

		[Fact]
		public void BrailleConfigReachesTheDriver()
		{
			NbsEngine engine = NbsEngine.Instance;
			var config = new BrailleConfig();
			config.CursorMode = CursorMode.Blink;
			config.IsTenyakuMode = true;
			config.TenyakuMaxWidth = 40;
			config.StatusWidth = -3;
			engine.BrailleConfig = config;
			Attach( false );

			Assert.Equal( CursorMode.Blink, engine.CursorMode );
			Assert.Equal( 1, PinCtrlGetPinTenyakuMode() );
			Assert.Equal( 40, PinCtrlGetPinTenyakuMaxCol() );
			Assert.Equal( 2, PinCtrlGetPinStatus() );
			Assert.Equal( -5, engine.StatusWidth );
		}

		[Fact]
		public void UpdatesAreHeldUntilTheLastEndUpdate()
		{
			NbsEngine engine = Attach( false );
			engine.BeginUpdate();
			// Two BeginUpdate calls need two EndUpdate calls. Only the last write, "two" at 1 to
			// 1, is then logged, as "2 2" in 1-based bytes.
			engine.BeginUpdate();
			engine.Write( "one", 0, 0, null, LineEndMark.None );
			engine.Write( "two", 1, 1, null, LineEndMark.None );
			engine.EndUpdate();
			Assert.Empty( ReadLog(DisplayLog) );

			engine.EndUpdate();
			Assert.Equal( new[]{ "write \"two\" 2 2" }, ReadLog(DisplayLog) );
		}

		[Fact]
		public void DeviceNoneFailsToAttachAndWritesBeforeAttachShowNothing()
		{
			NbsEngine engine = NbsEngine.Instance;
			engine.DeviceConfig = new DeviceConfig();
			// Unlike Attach, which sets device 1, a fresh DeviceConfig names no device, so
			// attaching throws.
			Assert.Throws<AttachFailedException>( () => engine.AttachToServer() );
			Assert.False( engine.IsAttached );

			engine.Write( "abc", 0, 1, null, LineEndMark.None );
			Assert.Empty( ReadLog(DisplayLog) );
		}

		[Fact]
		public void SelectionEndingBeforeItsStartShowsTheCaretAtTheStart()
		{
			NbsEngine engine = Attach( false );
			// Start 2 and end 1 collapse to the caret at byte 3, 1-based.
			engine.Write( "abcd", 2, 1, null, LineEndMark.None );
			Assert.Equal( new[]{ "write \"abcd\" 3 3" }, ReadLog(DisplayLog) );

			// the byte form refuses it
			Assert.Throws<ArgumentOutOfRangeException>( () => engine.Write(new byte[4], 2, 1, null, LineEndMark.None) );
		}

		[Fact]
		public void ATouchedByteOfAHalfWidthKanaLineGivesItsCharacter()
		{
			// one byte each in Shift_JIS, U+FF9F (a range end) included
			Assert.Equal( 2, NbsEngine.SjisByteIndexToUnicodeIndex( "ﾊﾟｿｺﾝ", 2 ) );
		}
	}
}
