using System.Runtime.InteropServices;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Options of one braille file conversion, passed to the conversion library as they are.
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	public struct BrlCvtParam
	{
		/// <summary>Characters per line.</summary>
		public int maxColumn;
		/// <summary>Lines per page.</summary>
		public int maxLine;
		/// <summary>1 to number the pages, 0 not to.</summary>
		public int usePageNum;
		/// <summary>Number of the first page.</summary>
		public int startPageNum;
		public AlnumCharType alnumCharType;
		public JaCharType jaCharType;
		/// <summary>Display character type (Braille Star 3 only).</summary>
		public TenjiMode tenjiMode;

		/// <summary>
		/// Gets the options the export dialog starts with: 32 characters a line, 18 lines a page,
		/// no page numbers, the first page numbered 1.
		/// </summary>
		public static BrlCvtParam Default
		{
			get
			{
				BrlCvtParam param = new BrlCvtParam();
				param.maxColumn = 32;
				param.maxLine = 18;
				param.usePageNum = 0;
				param.startPageNum = 1;
				return param;
			}
		}
	}
}
