using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// The list view that the suite's dialogs use.
	/// </summary>
	public class AiBListView : ListView
	{
		/// <summary>
		/// The focus moves to a single selected item before SelectedIndexChanged is raised, as on
		/// Windows (Mono moves the selection of a key press first), so that its handlers read the
		/// new FocusedItem.
		/// </summary>
		protected override void OnSelectedIndexChanged( EventArgs e )
		{
			if( SelectedItems.Count == 1 )
				SelectedItems[0].Focused = true;
			base.OnSelectedIndexChanged( e );
		}
	}
}
