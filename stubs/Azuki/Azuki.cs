// Stand-in for the editor component that the suite imports as Sgry.Azuki (another maker's
// library, not part of this suite and not fetched here). It declares only the control that
// AzukiEdit builds on: a plain multi-line TextBox with the options that AiBEdit sets. Tab-to-spaces
// and full-width-space conversion act on typed text; line numbers and the current-line highlight
// are drawing, which this stand-in does not do.
using System.Windows.Forms;

namespace Sgry.Azuki.WinForms
{
	/// <summary>
	/// The editor control: a multi-line TextBox with the component's editing options.
	/// </summary>
	public class AzukiControl : TextBox
	{
		int _TabWidth = 8;

		public AzukiControl()
		{
			Multiline = true;
			AcceptsTab = true;
			AcceptsReturn = true;
			WordWrap = false;
			ScrollBars = ScrollBars.Both;
		}

		public bool ConvertsFullWidthSpaceToSpace { get; set; }
		public bool ConvertsTabToSpaces { get; set; }
		public bool HighlightsCurrentLine { get; set; }
		public bool ShowsLineNumber { get; set; }

		public int TabWidth
		{
			get{ return _TabWidth; }
			set{ _TabWidth = value; }
		}

		// The tab is taken on its key-down: Mono's TextBox inserts it there, before the KeyPress.
		protected override void OnKeyDown( KeyEventArgs e )
		{
			if( e.KeyData == Keys.Tab && ConvertsTabToSpaces && ReadOnly == false )
			{
				int lineHead = (SelectionStart == 0) ? 0 : Text.LastIndexOf( '\n', SelectionStart - 1 ) + 1;
				int column = SelectionStart - lineHead;
				SelectedText = new string( ' ', _TabWidth - column % _TabWidth );
				e.Handled = e.SuppressKeyPress = true;
			}
			base.OnKeyDown( e );
		}

		protected override void OnKeyPress( KeyPressEventArgs e )
		{
			if( e.KeyChar == '\x3000' && ConvertsFullWidthSpaceToSpace && ReadOnly == false )
			{
				SelectedText = " ";
				e.Handled = true;
			}
			base.OnKeyPress( e );
		}
	}
}

namespace Sgry.Azuki.Windows
{
	/// <summary>
	/// The same control under the component's older namespace, which AiBEdit also imports.
	/// </summary>
	public class AzukiControl : Sgry.Azuki.WinForms.AzukiControl
	{
	}
}
