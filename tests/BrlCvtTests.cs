using System;
using System.IO;
using Sgry.TelnoRix.AT;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// BrlCvt's error path (conversions themselves are tested through AiBEdit's export).
	/// </summary>
	[Collection( "BrlCvt" )]
	public class BrlCvtTests
	{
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
