/*
 * Disposable contract that collects controls of type T, clears them, and has an UpdateDisplay
 * call.
 */
using System;

namespace Sgry.TelnoRix.AT
{
	public interface IControlBrailler<T> : IDisposable
	{
		void Add( T control );
		void Clear();
		void UpdateDisplay();
	}
}
