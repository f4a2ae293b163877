using System;
using System.IO;
using System.Text;
using Sgry.TelnoRix.AT;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// Conversions through BrlCvt and the conversion library's stand-in, whose log path is global.
	/// </summary>
	[Collection( "BrlCvt" )]
	public class BrlCvtTests
	{
		static readonly Encoding ShiftJis = Encoding.GetEncoding( "Shift_JIS" );

		[Fact]
		public void ConvertFoldsTextIntoNumberedPagesAndLogs()
		{
			string dir = TestUtl.MakeTempDir();
			try
			{
				string source = Path.Combine( dir, "source.txt" );
				string output = Path.Combine( dir, "out.bs" );
				string log = Path.Combine( dir, "export.log" );
				// 'a' is one byte and the kana two, so folding at 5 characters keeps "aあいうえ" whole.
				File.WriteAllText( source, "aあいうえおか\r\nb\n\nxyz", ShiftJis );
				BrlCvtParam param = BrlCvtParam.Default;
				param.maxColumn = 5;
				param.maxLine = 3;
				param.usePageNum = 1;
				param.startPageNum = 7;

				Assert.True( BrlCvt.Installed );
				BrlCvt.Init();
				Assert.True( BrlCvt.Initialized );
				BrlCvt.SetLogFilePath( log );
				BrlCvt.ConvertFromKanji( source, output, FileFormat.SbStar3, param );

				Assert.Equal( "    7\r\naあいうえ\r\nおか\r\n\f\r\n    8\r\nb\r\n\r\n\f\r\n    9\r\nxyz\r\n",
							  File.ReadAllText(output, ShiftJis) );
				Assert.Equal( string.Format("source={0} output={1} format=1 maxColumn=5 maxLine=3 result=0\n", source, output),
							  File.ReadAllText(log) );
			}
			finally
			{
				Directory.Delete( dir, true );
			}
		}

		[Fact]
		public void MissingSourceThrowsWithItsPath()
		{
			string source = Path.Combine( Path.GetTempPath(), "aibtest-missing-" + Guid.NewGuid().ToString("N") );
			var ex = Assert.Throws<NbsException>( () => BrlCvt.ConvertFromKanji(source, source + ".brl", FileFormat.NabCC, BrlCvtParam.Default) );
			Assert.Contains( source, ex.Message );
			Assert.False( File.Exists(source + ".brl") );
		}
	}
}
