/*
 * Disposable contract that collects WinForms controls and clears them, with no display update.
 */
using System;
using System.Windows.Forms;

namespace Sgry.TelnoRix.AT
{
	public interface IControlReader<T> : IDisposable
		where T : Control
	{
		void Add( T control );
		void Clear();
	}
}
