namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using Sgry.TelnoRix.AT;
	using Sgry.TelnoRix.Gui;

	/// <summary>
	/// The read-only output box of the terminal, where the shell's output is appended.
	/// </summary>
	class OutputTextBox : SgRichEdit {
		public OutputTextBox()
		{
			ReadOnly = true;
		}

		/// <summary>
		/// The display follows the caret also where code moves it, as when output is appended.
		/// </summary>
		protected override void OnSelectionChanged( EventArgs e )
		{
			base.OnSelectionChanged( e );
			TextEditorBrailler.Inst.UpdateDisplay();
		}
	}
}
