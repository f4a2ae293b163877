using System.Windows.Forms;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// A kind of file that AiBEdit knows: its name in the Mode menu, the files it handles and
	/// the outline of its definitions.
	/// </summary>
	internal interface IFileType
	{
		string Name { get; }

		/// <summary>
		/// Tells whether the file is of this type, by its extension.
		/// </summary>
		bool CanHandleFile( string filePath );

		/// <summary>
		/// Lists the definitions in the text, starting on the one at or before the caret, and
		/// lets the user choose one.
		/// </summary>
		/// <returns>The character index of the chosen definition's line; -1 when there is none or it is cancelled.</returns>
		int ShowOutline( IWin32Window owner, string text, int caretIndex );
	}
}
