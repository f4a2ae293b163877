/*
 * Writes a LocTest resource file for Japanese next to the executable, switches the UI culture to
 * ja-JP and checks that Localizer loads it. Comment lines are skipped and an escaped \n becomes a
 * newline. A missing key falls back to the given default or leaves the ref value alone. Localize
 * sets texts by form name and by form.control name. The culture and the file are restored in
 * finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	public class LocalizerTests
	{
		[Fact]
		public void ResourceFileOfTheUiLanguageOverridesDefaults()
		{
			string path = Path.Combine( Path.GetDirectoryName(Application.ExecutablePath), "LocTest.ja.txt" );
			CultureInfo oldCulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				File.WriteAllText( path, "# comment\nMain.Text=メイン\nMain._Button.Text=押す\nMsg=a\\nb\n" );
				Thread.CurrentThread.CurrentUICulture = new CultureInfo( "ja-JP" );
				var localizer = new Localizer();
				localizer.LoadResourceFile( "LocTest" );

				Assert.Equal( "a\nb", localizer.TryGetString("Msg", "x") );
				Assert.Equal( "x", localizer.TryGetString("Missing", "x") );
				string text = "keep";
				Assert.False( localizer.TryGetString("Missing", ref text) );
				Assert.Equal( "keep", text );

				using( var form = new Form() )
				{
					var button = new Button();
					form.Name = "Main";
					button.Name = "_Button";
					button.Text = "Push";
					form.Controls.Add( button );
					localizer.Localize( form );
					Assert.Equal( "メイン", form.Text );
					Assert.Equal( "押す", button.Text );
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = oldCulture;
				File.Delete( path );
			}
		}
	}
}
