namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using Sgry.TelnoRix.Gui;

	/// <summary>
	/// The read-only output box of the terminal, where the shell's output is appended.
	/// </summary>
	class OutputTextBox : SgRichEdit {
		public OutputTextBox()
		{
			ReadOnly = true;
		}
	}
}
