using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// A text box for a whole number from a minimum to a maximum. Typed characters other than
	/// digits are refused with a beep, and text that is not a number in the range fails
	/// validation (with a beep), so the focus stays in the box until it is mended.
	/// </summary>
	public class NumTextBox : TextBox
	{
		int _Min;
		int _Max;

		/// <summary>
		/// Creates a box for numbers from min to max, showing the initial number.
		/// </summary>
		public NumTextBox( int min, int initial, int max )
		{
			_Min = min;
			_Max = max;
			MaxLength = max.ToString().Length;
			Text = initial.ToString();
		}

		protected override void OnKeyPress( KeyPressEventArgs e )
		{
			// control characters (backspace, Ctrl+V and the like) pass
			if( Char.IsControl(e.KeyChar) == false
				&& (e.KeyChar < '0' || '9' < e.KeyChar) )
			{
				Win32.MessageBeep_Notify();
				e.Handled = true;
			}
			base.OnKeyPress( e );
		}

		/// <summary>
		/// Under Mono, a validation refused by ValidateChildren (a dialog's OK) leaves and enters
		/// the box again while it keeps the focus, with no GotFocus; it is raised here, so that
		/// what follows the focus (the braillers) takes the box back.
		/// </summary>
		protected override void OnEnter( EventArgs e )
		{
			base.OnEnter( e );
			if( Focused )
				OnGotFocus( e );
		}

		protected override void OnValidating( CancelEventArgs e )
		{
			int value;
			if( int.TryParse(Text, out value) == false
				|| value < _Min || _Max < value )
			{
				Win32.MessageBeep_Notify();
				e.Cancel = true;
			}
			base.OnValidating( e );
		}
	}
}
