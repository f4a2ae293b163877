using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Sgry.TelnoRix.AiBEdit;
using Xunit;

namespace Sgry.TelnoRix.Tests
{
	public class FileTypeTests
	{
		/// <summary>
		/// The type comes from the file's extension, as a document opens; its outline lists the
		/// definitions and leaves out declarations, calls and statements.
		/// </summary>
		[Theory]
		[InlineData( "a.cs", "C#", "namespace N\n{\n\tpublic class A : B\n\t{\n\t\tint _X = F( 1 );\n"
			+ "\t\tpublic abstract void D();\n\t\tpublic A( int x )\n\t\t{\n\t\t\tif( x )\n\t\t\t\tG( x );\n"
			+ "\t\t\telse if( y )\n\t\t\t\treturn H( x,\n\t\t}\n\t\tstatic List<int> M( int a ) {\n\t\t}\n\t}\n}\n",
			"namespace N|public class A : B|public A( int x )|static List<int> M( int a ) {" )]
		[InlineData( "a.JAVA", "Java", "public final class A extends B {\n\tint x = f(1);\n\tpublic static <T> T id(T t) {\n"
			+ "\t\tsynchronized (this) {\n\t\t\tSystem.out.println(t);\n\t\t}\n\t}\n\tenum E { X }\n}\n",
			"public final class A extends B {|public static <T> T id(T t) {|enum E { X }" )]
		[InlineData( "a.cpp", "C++", "#define MAX(a,b) (a)\nstruct P;\nclass S : public B\n{\n\tS();\n};\n"
			+ "S::S() : w(0)\n{\n}\nstatic char *buf(int n)\n{\n\tfor (i = 0; i < n; i++)\n\t\tg(i);\n}\n",
			"class S : public B|S::S() : w(0)|static char *buf(int n)" )]
		[InlineData( "a.rb", "Ruby", "require 'x'\nmodule M\n  class C < B\n    def run(a)\n      a.go\n    end\n  end\nend\n",
			"module M|class C < B|def run(a)" )]
		[InlineData( "notes", "Text", "Title\n=====\ntext\n  2. indented\n1. One\n1.2 Sub\n# Mark\n\u25A0 Square\nEnd\n---\n",
			"Title|1. One|1.2 Sub|# Mark|\u25A0 Square|End" )]
		public void TheOutlineOfEachTypeListsItsDefinitions( string fileName, string typeName, string text, string expected )
		{
			var fileType = (FileTypeBase)FileTypeRepository.GetByFilePath( fileName );

			Assert.Equal( typeName, fileType.Name );
			var defs = fileType.FindDefinitions( text ).Cast<Match>().Select( m => m.Value.Trim() );
			Assert.Equal( expected, string.Join( "|", defs ) );
		}

		/// <summary>
		/// The outline dialog starts on the definition at or before the caret and returns the
		/// head of the chosen definition's line; Cancel returns no position.
		/// </summary>
		[Fact]
		public void ShowOutlineReturnsTheChosenLineOrNothingWhenCancelled()
		{
			string text = "x\nclass A\n{\n\tvoid F()\n\t{\n\t}\n\tvoid G()\n\t{\n\t}\n}\n";
			var fileType = FileTypeRepository.GetByTypeName( "C#" );
			string[] shown = null;

			int chosen = ShowOutline( fileType, text, text.IndexOf("F()"), list => {
				shown = list.Items.Cast<string>().Where( (item, i) => i == list.SelectedIndex ).ToArray();
				list.SelectedIndex += 1;
				return "_OkButton";
			} );
			int cancelled = ShowOutline( fileType, text, 0, list => "_CancelButton" );

			Assert.Equal( new[]{ "4: void F()" }, shown );
			Assert.Equal( text.IndexOf("\tvoid G"), chosen );
			Assert.Equal( -1, cancelled );
		}

		/// <summary>
		/// Shows the outline; when it opens, acts on its list and clicks the button named.
		/// </summary>
		static int ShowOutline( IFileType fileType, string text, int caret, System.Func<ListBox, string> act )
		{
			using( var timer = new Timer{ Interval = 100 } )
			{
				timer.Tick += delegate
				{
					Form dlg = Application.OpenForms.Cast<Form>().OfType<OutlineDialog>().FirstOrDefault();
					if( dlg == null )
						return;
					timer.Stop();
					string button = act( (ListBox)dlg.Controls["_ListBox"] );
					((Button)dlg.Controls[button]).PerformClick();
				};
				timer.Start();
				return fileType.ShowOutline( null, text, caret );
			}
		}
	}
}
