namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// C and C++ source; its outline lists namespaces, classes, structs and function
	/// definitions, "Class::Method(" ones included.
	/// </summary>
	internal class CppFileType : FileTypeBase
	{
		public CppFileType()
			: base( "C++", new string[]{ ".c", ".cpp", ".cc", ".cxx", ".h", ".hpp", ".hxx" },
			        MethodPattern + @"|^[ \t]*\w+::~?\w+[ \t]*\([^;\n]*$"
			        + @"|^[ \t]*(?:\w+[ \t]+)*(?:namespace|class|struct)[ \t]+\w[^;\n]*$" )
		{}
	}
}
