/*
 * Exercises AiBEdit's braille export. It checks how ExportFileDialog maps formats to filter
 * entries and to the per-format parameters kept in AppConfig.BrlCvtParams. It checks how the
 * option dialog reads, writes and range-checks those parameters, and the text AppLogic writes for
 * a whole document or its selection. Modal dialogs and message boxes are answered by
 * ModalAnswerer, given one action per window in the order they come up, and the messages it saw
 * are checked afterwards. A second class checks what is spoken while moving through the option
 * dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sgry.TelnoRix.AiBEdit;
using Sgry.TelnoRix.AT;
using Xunit;
using static Sgry.TelnoRix.Tests.AiBEditTestUtl;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// AiBEdit's export to braille files: the dialogs and AppLogic with the conversion library's
	/// stand-in.
	/// </summary>
	[Collection( "AiBEdit" )]
	public class ExportTests
	{
		static readonly FileFormat[] Formats = (FileFormat[])Enum.GetValues( typeof(FileFormat) );

		static Action<Form> ClickOption = f => ((Button)f.Controls.Find( "_ConvOptionButton", true )[0]).PerformClick();

		static Control Find( Form form, string name )
		{
			return form.Controls.Find( name, true )[0];
		}

		[Fact]
		public void ExportFileDialogMapsFormatsToFiltersAndTheirStoredParams()
		{
			UseNewConfigFolder();
			AppConfig.Init();
			foreach( FileFormat format in Formats )
				AppConfig.BrlCvtParams[format] = new BrlCvtParam{ maxColumn = 20 + (int)format };
			using( var dlg = new ExportFileDialog() )
			{
				Assert.Equal( new[]{ "0 *.brl 20", "1 *.bs 21", "2 *.bse 22", "3 *.bes 23" }, Formats.Select( delegate( FileFormat format )
				{
					dlg.FileFormat = format;
					// The combo text's first parenthesised part is the file pattern: for a text
					// like "Name (*.brl)" the split gives "*.brl" at index 1.
					return string.Format( "{0} {1} {2}", dlg.FilterIndex, dlg.Controls.OfType<ComboBox>().Single().Text.Split('(', ')')[1], dlg.ConversionParam.maxColumn );
				}) );
				// An index past the four listed still maps to a format, here NabCC.
				dlg.FilterIndex = 7;
				Assert.Equal( FileFormat.NabCC, dlg.FileFormat );
			}
		}

		[Fact]
		public void OptionDialogRoundTripsEveryFieldAndEnablesDisplayTypeOnlyForBrailleStar3()
		{
			using( var dlg = new ExportFileOptionDialog() )
			{
				foreach( AlnumCharType alnum in Enum.GetValues(typeof(AlnumCharType)) )
				{
					var param = new BrlCvtParam{ maxColumn = 40, maxLine = 5, usePageNum = 1, startPageNum = 9,
						alnumCharType = alnum, jaCharType = JaCharType.SixDots, tenjiMode = TenjiMode.KanaBSW };
					dlg.ConversionParam = param;
					Assert.Equal( param, dlg.ConversionParam );
				}
				// each English item gives the code it names
				var english = (ComboBox)Find( dlg, "_EnglishCharTypeCombo" );
				Assert.Equal( new[]{ AlnumCharType.JohoNatural, AlnumCharType.JohoSmall, AlnumCharType.JohoLarge,
					AlnumCharType.Grade1, AlnumCharType.Grade2, AlnumCharType.NABCC }, english.Items.Cast<object>().Select( delegate( object item )
				{
					english.SelectedItem = item;
					return dlg.ConversionParam.alnumCharType;
				}).ToArray() );
				// Only the second format, the *.bs one, enables the display character type combo.
				Assert.Equal( new[]{ false, true, false, false }, Formats.Select( delegate( FileFormat format )
				{
					dlg.FileFormat = format;
					return Find( dlg, "_DispCharTypeCombo" ).Enabled;
				}) );
			}
		}

		[Fact]
		public void OptionButtonShowsTheFormatsParamsAndStoresThemOnlyOnOkWithinRange()
		{
			UseNewConfigFolder();
			AppConfig.Init();
			var stored = new BrlCvtParam{ maxColumn = 30, maxLine = 20, usePageNum = 1, startPageNum = 3,
				alnumCharType = AlnumCharType.NABCC, jaCharType = JaCharType.SixDots, tenjiMode = TenjiMode.KanaTenji };
			AppConfig.BrlCvtParams[FileFormat.Base] = stored;
			string focused = null, cancelFocused = null;
			using( var dlg = new ExportFileDialog() )
			{
				// The actions run in this order. Choose Base and open the options, type the
				// out-of-range 50 and press Enter, then OK the error box. Note the focus, type 45
				// and OK. Open the options again, type 50 and cancel, then cancel the file dialog.
				using( var answers = new ModalAnswerer(
					f => { ((ExportFileDialog)f).FileFormat = FileFormat.Base; ClickOption( f ); },
					f => {
						Assert.Equal( stored, ((ExportFileOptionDialog)f).ConversionParam );
						f.ActiveControl = Find( f, "_CplEdit" ); // typed there, then Enter
						f.ActiveControl.Text = "50";
						Call( f, "ProcessDialogKey", Keys.Enter );
					},
					ModalAnswerer.Click( "OK" ),
					f => { focused = f.ActiveControl.Name; Find( f, "_CplEdit" ).Text = "45"; ModalAnswerer.Click( "OK" )( f ); },
					ClickOption,
					f => {
						f.ActiveControl = Find( f, "_CplEdit" ); // out of range; a click on Cancel takes the focus
						f.ActiveControl.Text = "50";
						Find( f, "_CancelButton" ).Focus();
						// Moving the focus to Cancel must not raise the range error, which is why
						// only one message is seen.
						cancelFocused = f.ActiveControl.Name;
						ModalAnswerer.Click( "Cancel" )( f );
					},
					ModalAnswerer.Click( "Cancel" ) ) )
				{
					dlg.ShowDialog();
					Assert.Equal( "Characters per line must be between 15 and 45.", answers.Messages.Single() );
				}
			}
			// After the error box, the focus is back on the field that failed.
			Assert.Equal( "_CplEdit", focused );
			Assert.Equal( "_CancelButton", cancelFocused );
			// Only the accepted 45 is stored; the cancelled 50 is not, and NabCC keeps its
			// defaults from the fresh AppConfig.
			stored.maxColumn = 45;
			Assert.Equal( stored, AppConfig.BrlCvtParams[FileFormat.Base] );
			Assert.Equal( BrlCvtParam.Default, AppConfig.BrlCvtParams[FileFormat.NabCC] );
		}

		[Fact]
		public void ExportWritesTheTextThenTheSelectionAskingBeforeOverwriting()
		{
			string dir = UseNewConfigFolder();
			string source = Path.Combine( dir, "n.txt" ), output = Path.Combine( dir, "n.bse" );
			File.WriteAllText( source, "abcdefgh\r\nij" );
			AppLogic app = StartApp( 0, 0, source );
			AppConfig.BrlCvtParams[FileFormat.Base] = new BrlCvtParam{ maxColumn = 5, maxLine = 2, usePageNum = 1, startPageNum = 4 };
			Action<Form> choose = ModalAnswerer.ChooseFile( output, f => ((ExportFileDialog)f).FileFormat = FileFormat.Base );
			using( new ModalAnswerer( choose ) )
				app.ExportDocument();
			// At 5 columns, "abcdefgh" wraps to "abcde" and "fgh". With 2 lines per page and the
			// page number taking one, each page holds one text line. So pages 4, 5 and 6 follow,
			// and each but the last ends with a form-feed line.
			Assert.Equal( "    4\r\nabcde\r\n\f\r\n    5\r\nfgh\r\n\f\r\n    6\r\nij\r\n", File.ReadAllText(output) );

			// the selection only; No to overwriting keeps the dialog open
			app.ActiveDocument.Editor.SetSelection( 1, 3 );
			// The same overwrite question comes twice: after No the file dialog opens again, and
			// Yes lets the export write "bc", the selection from 1 to 3.
			using( var answers = new ModalAnswerer( choose, ModalAnswerer.Click("No"), choose, ModalAnswerer.Click("Yes") ) )
			{
				app.ExportDocument();
				Assert.Equal( "n.bse already exists. overwrite?", answers.Messages.Distinct().Single() );
			}
			Assert.Equal( "    4\r\nbc\r\n", File.ReadAllText(output) );

			// A new untitled document has no text, so export only shows a message.
			app.CreateUntitledDocument();
			using( var answers = new ModalAnswerer( ModalAnswerer.Click("OK") ) )
			{
				app.ExportDocument();
				Assert.Equal( "There is no characters in this document.", answers.Messages.Single() );
			}
			Stop( app );
		}
	}

	[Collection( "NbsEngine" )]
	public class ExportOptionSpeechTests : DisplayTest
	{
		[Fact]
		public void MovingThroughTheOptionDialogSpeaksEachFieldAndValue()
		{
			Environment.SetEnvironmentVariable( "AIB_SPEECH_LOG", SpeechLog );
			using( var dlg = new ExportFileOptionDialog{ ConversionParam = BrlCvtParam.Default } )
			using( new ModalAnswerer( delegate( Form f )
				{
					f.ActiveControl = f.Controls.Find( "_CplEdit", true )[0];
					// Three moves from the characters-per-line field visit four fields in all,
					// each spoken with its value.
					for( int i = 0; i < 3; i++ )
						f.SelectNextControl( f.ActiveControl, true, true, true, true );
					f.Close();
				} ) )
			{
				dlg.ShowDialog();
			}
			string[] expected = { "Characters per line, 32", "Lines per page, 18", "Use Page Number, not checked", "English characters, Grade 1" };
			// Intersect keeps the log's order and drops other lines, so the four phrases must be
			// spoken in this order once the "jaws: speak " prefix is removed.
			Assert.Equal( expected, ReadLog(SpeechLog).Select( l => l.Replace("jaws: speak ", "") ).Intersect(expected) );
		}
	}
}
