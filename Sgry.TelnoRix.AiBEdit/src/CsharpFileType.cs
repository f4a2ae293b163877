namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// C# source; its outline lists namespaces, types and methods.
	/// </summary>
	internal class CsharpFileType : FileTypeBase
	{
		public CsharpFileType()
			: base( "C#", new string[]{ ".cs" },
			        MethodPattern + @"|^[ \t]*(?:\w+[ \t]+)*(?:namespace|class|struct|interface|enum)[ \t]+\w[^;\n]*$" )
		{}
	}
}
