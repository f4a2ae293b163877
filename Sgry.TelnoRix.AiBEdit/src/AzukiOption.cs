namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Options of the documents that use the Azuki editor engine.
	/// </summary>
	class AzukiOption
	{
		public bool SpeaksLineFromCaret;
		public bool SpeaksChangedPartOnSelect;
		public bool ConvertsFullWidthSpaceToSpaces;
		public bool ConvertsTabToSpaces;
		public bool HighlightsCurrentLine;
		public bool ShowsLineNumber;
		public int TabWidth = 8;
	}
}
