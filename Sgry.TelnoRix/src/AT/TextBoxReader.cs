using System.Windows.Forms;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Speaks a text box's label and text when it gets the focus.
	/// </summary>
	public class TextBoxReader : ControlReaderBase<TextBox>
	{
		protected override string GetSpeechText( TextBox control )
		{
			return WithLabel( control, control.Text );
		}
	}
}
