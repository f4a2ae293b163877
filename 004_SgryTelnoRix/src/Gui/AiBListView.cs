using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// The list view that the suite's dialogs use.
	/// </summary>
	public class AiBListView : ListView
	{
	}
}
