using System;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Settings of how text is shown in braille.
	/// </summary>
	public class BrailleConfig
	{
		public JapaneseCoding JapaneseCoding = JapaneseCoding.Kana;
		public EnglishCoding EnglishCoding = EnglishCoding.Grade1;
		public bool IsTenyakuMode = false;
		public int TenyakuMaxWidth = 32;
		public int TabWidth = 8;
		public CursorMode CursorMode = CursorMode.Underline;
		public int StatusWidth = 0;
	}
}
