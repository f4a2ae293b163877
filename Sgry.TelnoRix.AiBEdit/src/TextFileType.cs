namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Plain text, and any file no other type handles; its outline lists the headings: lines
	/// that start with a section number ("1.", "2.3)") or with '#', a square, a diamond, a
	/// circle, a star or a lenticular bracket, and lines followed by an underline of three or
	/// more '=' or '-'. A heading is not indented.
	/// </summary>
	internal class TextFileType : FileTypeBase
	{
		public TextFileType()
			: base( "Text", new string[0],
			        @"^(?:\d+(?:\.\d+)*[.)]|[#\u25A0\u25A1\u25C6\u25C7\u25CB\u25CF\u2605\u2606\u3010])[^\n]*$"
			        + @"|^\S[^\n]*(?=\n[=-]{3,}[ \t]*$)" )
		{}
	}
}
