using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Speaks a combo box's label and selected text when it gets the focus, and the new selection
	/// when it changes while focused.
	/// </summary>
	public class ComboBoxReader : ControlReaderBase<ComboBox>
	{
		protected override string GetSpeechText( ComboBox control )
		{
			return WithLabel( control, control.Text );
		}

		protected override void InstallSpecialEventHandlers( ComboBox control )
		{
			control.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
		}

		protected override void UninstallSpecialEventHandlers( ComboBox control )
		{
			control.SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
		}

		void ComboBox_SelectedIndexChanged( object sender, EventArgs e )
		{
			ComboBox control = (ComboBox)sender;
			if( control.Focused )
				Speak( control.Text );
		}
	}
}
