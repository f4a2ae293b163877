namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Java source; its outline lists types and methods.
	/// </summary>
	internal class JavaFileType : FileTypeBase
	{
		public JavaFileType()
			: base( "Java", new string[]{ ".java" },
			        MethodPattern + @"|^[ \t]*(?:\w+[ \t]+)*(?:class|interface|enum)[ \t]+\w[^;\n]*$" )
		{}
	}
}
