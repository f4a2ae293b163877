using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Speaks a check box's text and state when it gets the focus, and the new state when it
	/// changes while focused.
	/// </summary>
	public class CheckBoxReader : ControlReaderBase<CheckBox>
	{
		string	_Msg_Checked = "checked";
		string	_Msg_NotChecked = "not checked";

		protected override string GetSpeechText( CheckBox control )
		{
			return control.Text.Replace( "&", "" ) + ", " + GetState( control );
		}

		protected override void InstallSpecialEventHandlers( CheckBox control )
		{
			control.CheckedChanged += CheckBox_CheckedChanged;
		}

		protected override void UninstallSpecialEventHandlers( CheckBox control )
		{
			control.CheckedChanged -= CheckBox_CheckedChanged;
		}

		string GetState( CheckBox control )
		{
			return control.Checked ? _Msg_Checked : _Msg_NotChecked;
		}

		void CheckBox_CheckedChanged( object sender, EventArgs e )
		{
			CheckBox control = (CheckBox)sender;
			if( control.Focused )
				Speak( GetState(control) );
		}
	}
}
