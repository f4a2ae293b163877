using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Speaks a registered control's label and value through the running screen reader when the
	/// control gets the focus.
	/// </summary>
	public abstract class ControlReaderBase<T> : IControlReader<T> where T : Control
	{
		protected List<T>	_Controls = new List<T>( 2 );

		/// <summary>
		/// Gets what to speak for the control: its label and its value.
		/// </summary>
		protected abstract string GetSpeechText( T control );

		protected virtual void InstallSpecialEventHandlers( T control ) {}

		protected virtual void UninstallSpecialEventHandlers( T control ) {}

		/// <summary>
		/// Registers a control to be read.
		/// </summary>
		public void Add( T control )
		{
			if( control == null )
			{
				throw new ArgumentNullException();
			}
			_Controls.Add( control );
			control.GotFocus += Control_GotFocus;
			InstallSpecialEventHandlers( control );
		}

		/// <summary>
		/// Un-registers all controls.
		/// </summary>
		public void Clear()
		{
			foreach( T control in _Controls )
			{
				control.GotFocus -= Control_GotFocus;
				UninstallSpecialEventHandlers( control );
			}
			_Controls.Clear();
		}

		public void Dispose()
		{
			Clear();
		}

		void Control_GotFocus( object sender, EventArgs e )
		{
			Speak( GetSpeechText((T)sender) );
		}

		/// <summary>
		/// Speaks the text, cutting off whatever is being spoken.
		/// </summary>
		protected static void Speak( string text )
		{
			AutoSpeaker.Instance.Stop();
			AutoSpeaker.Instance.Speak( text );
		}

		/// <summary>
		/// Joins the label of the control (the Label just before it in tab order) and a value; only
		/// the value when there is no such label.
		/// </summary>
		protected static string WithLabel( Control control, string value )
		{
			if( control.Parent != null )
			{
				foreach( Control sibling in control.Parent.Controls )
				{
					if( sibling is Label && sibling.TabIndex == control.TabIndex - 1 )
						return sibling.Text.Replace( "&", "" ) + ", " + value;
				}
			}
			return value;
		}
	}
}
