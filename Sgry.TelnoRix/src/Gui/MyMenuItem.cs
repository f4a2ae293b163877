using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// A menu item that carries the object it stands for in its Tag.
	/// </summary>
	public class MyMenuItem : MenuItem
	{
	}
}
