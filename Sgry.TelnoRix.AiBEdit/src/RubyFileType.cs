namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Ruby source; its outline lists the def, class and module lines.
	/// </summary>
	internal class RubyFileType : FileTypeBase
	{
		public RubyFileType()
			: base( "Ruby", new string[]{ ".rb" }, @"^[ \t]*(?:def|class|module)[ \t]+[^\n]*$" )
		{}
	}
}
