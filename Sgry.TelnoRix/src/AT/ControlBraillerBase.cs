using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;

namespace Sgry.TelnoRix.AT
{
	#region ControlBraillerBase<T>

	/// <summary>
	/// A base class which contains common code for controllers 
	/// which displays content of a control on braille display.
	/// </summary>
	public abstract class ControlBraillerBase<T> :
		IControlBrailler<T>, IDisposable where T : Control
	{
		/// <summary>
		/// Registered controls. Clear removes from the end until this list is empty, so Remove must
		/// take each control out of it or Clear never finishes.
		/// </summary>
		protected List<T>	_Controls = new List<T>( 2 );
		protected T			_ActiveControl = default( T );
		bool				_Initialized;
		/// <summary>
		/// Byte offset into the Shift-JIS text last written to the display. It returns to 0
		/// whenever another control or item becomes the one shown.
		/// </summary>
		protected int		_CaretByteIndex;

		#region Event subscription
			/// <summary>
			/// Gets called to update display of active control. This is different from unconditional 
			/// OnUpdateDisplay call because this is not called when the controller is not active.
			/// </summary>
			public abstract void OnUpdateDisplay();

			/// <summary>
			/// Gets called when a control is registered,
			/// to install control-specific event handler(s).
			/// </summary>
			/// <param name="control">A control that this controller should make a connection to.</param>
			protected abstract void InstallSpecialEventHandlers( T control );

			/// <summary>
			/// Gets called when a controller is to no more need to monitor an event.
			/// </summary>
			/// <param name="control">A control that this controller does not need to monitor anymore.</param>
			protected abstract void UninstallSpecialEventHandlers( T control );

			/// <summary>
			/// Gets a current selection. When nothing is selecting, this method returns 
			/// last caret position for both <code>begin</code> and <code>end</code>.
			/// </summary>
			/// <param name="begin">A begin position of current selection</param>
			/// <param name="end">A end position of current selection</param>
			protected abstract void GetSelectionRange( out int begin, out int end );

			protected abstract void OnTouchCursorPressed( NbsEngine.TouchCursorPressedEventArgs e );

			protected abstract void OnShiftToNextLine();

			protected abstract void OnShiftToPreviousLine();

			protected abstract void OnKeyDown( KeyEventArgs e );
		#endregion

		/// <summary>
		/// Registers event-handler(s).
		/// </summary>
		/// <remarks>
		/// Init method must be called before calling Add or UpdateDisplay method.
		/// </remarks>
		public void Init()
		{
			// If NbsEngine.Instance is null, the first subscription throws NullReferenceException,
			// which is rethrown as InvalidOperationException. _Initialized then stays false, so
			// Add keeps refusing controls.
			try
			{
				NbsEngine.Instance.WinPinMessageReceived += NbsEngine_WinPinMessageReceived;
				NbsEngine.Instance.TouchCursorPressed += NbsEngine_TouchCursorPressed;
				NbsEngine.Instance.ShiftToNextLine += NbsEngine_ShiftToNextLine;
				NbsEngine.Instance.ShiftToPreviousLine += NbsEngine_ShiftToPreviousLine;
				NbsEngine.Instance.KeyDown += NbsEngine_KeyDown;
				_Initialized = true;
			}
			catch( NullReferenceException ex )
			{
				throw new InvalidOperationException( "NbsEngine not initialized yet.", ex );
			}
		}

		#region IDisposable メンバ

		/// <summary>
		/// Clears all registered controls and de-registers event-handler(s).
		/// </summary>
		public virtual void Dispose()
		{
			// A missing engine is tolerated here so that Clear still runs and the handlers on the
			// controls are detached.
			try
			{
				NbsEngine.Instance.WinPinMessageReceived -= NbsEngine_WinPinMessageReceived;
				NbsEngine.Instance.TouchCursorPressed -= NbsEngine_TouchCursorPressed;
				NbsEngine.Instance.ShiftToNextLine -= NbsEngine_ShiftToNextLine;
				NbsEngine.Instance.ShiftToPreviousLine -= NbsEngine_ShiftToPreviousLine;
				NbsEngine.Instance.KeyDown -= NbsEngine_KeyDown;
			}
			catch( NullReferenceException )
			{
			}
			Clear();
		}

		#endregion

		public T ActiveControl
		{
			get { return _ActiveControl; }
		}

		/// <summary>
		/// Registers a control to be monitored.
		/// </summary>
		/// <param name="control">A control to be monitored.</param>
		public virtual void Add( T control )
		{
			// Init must come first so that the engine events are wired before any control can
			// become active.
			if( !_Initialized )
			{
				throw new InvalidOperationException( "Init was not called yet" );
			}
			if( control == null )
			{
				throw new ArgumentNullException();
			}

			// Adding the same control twice subscribes its handlers twice, and each Remove takes
			// away only one of each.
			_Controls.Add( control );
			control.GotFocus += Control_GotFocus;
			control.Leave += Control_Leave;

			InstallSpecialEventHandlers( control ); // lets sub-classes to add their own control-specific event-handler(s)
		}

		/// <summary>
		/// Un-registers a control.
		/// </summary>
		/// <param name="control">A control to be un-registered.</param>
		public virtual void Remove( T control )
		{
			control.GotFocus -= Control_GotFocus;
			control.Leave -= Control_Leave;
			UninstallSpecialEventHandlers( control ); // lets sub-classes to remove their own control-specific event-handler(s)
			_Controls.Remove( control );
		}

		/// <summary>
		/// Clears all registered controls.
		/// </summary>
		public virtual void Clear()
		{
			// Removing from the end keeps the index valid on every pass, and an empty list ends
			// the loop at once.
			while( 0 < _Controls.Count )
			{
				Remove( _Controls[_Controls.Count - 1] );
			}
		}
		
		#region Control_GotFocus, Control_Leave
		protected virtual void Control_GotFocus( object sender, EventArgs e )
		{
			// The caret offset survives only when focus comes back to the same control. A
			// different control starts at byte 0.
			if( _ActiveControl != (T)sender )
			{
				_CaretByteIndex = 0;
			}
			_ActiveControl = (T)sender;
			UpdateDisplay();
		}

		/// <summary>
		/// Clearing the active control makes CanHandleEvent reject every engine event until a
		/// registered control gets focus again.
		/// </summary>
		protected virtual void Control_Leave( object sender, EventArgs e )
		{
			_CaretByteIndex = 0;
			_ActiveControl = default( T );
		}
		#endregion

		#region NbsEngine_WinPinMessageReceived
		void NbsEngine_WinPinMessageReceived( object sender, NbsEngine.WinPinMessageEventArgs e )
		{
			if( !CanHandleEvent() )
			{
				return;
			}

			// The engine's message is answered with the current selection range, and each subclass
			// decides what that range means.
			int begin, end;
			GetSelectionRange( out begin, out end );
			NbsEngine.Instance.SendDataToDll( e.WParam, begin, end );
		}
		#endregion
		#region NbsEngine_TouchCursorPressed
		protected void NbsEngine_TouchCursorPressed( object sender, NbsEngine.TouchCursorPressedEventArgs e )
		{
			if( !CanHandleEvent() )
			{
				return;
			}
			// This is stored before the subclass handler runs, because that handler redraws and
			// the redraw reads the touched position.
			_CaretByteIndex = e.ByteIndex;

			OnTouchCursorPressed( e );
		}
		#endregion

		#region NbsEngine_ShiftToNextLine, NbsEngine_ShiftToPreviousLine
		protected void NbsEngine_ShiftToNextLine( object sender, EventArgs e )
		{
			if( !CanHandleEvent() )
			{
				return;
			}
			OnShiftToNextLine();
		}
		
		protected void NbsEngine_ShiftToPreviousLine( object sender, EventArgs e )
		{
			if( !CanHandleEvent() )
			{
				return;
			}
			OnShiftToPreviousLine();
		}
		#endregion

		#region NbsEngine_KeyDown
		protected void NbsEngine_KeyDown( object sender, KeyEventArgs e )
		{
			if( !CanHandleEvent() )
			{
				return;
			}
			OnKeyDown( e );
		}
		#endregion

		/// <summary>
		/// Updates display of active control on braille display when the controller can handle the event.
		/// </summary>
		public void UpdateDisplay()
		{
			if( CanHandleEvent() )
			{
				OnUpdateDisplay();
			}
		}

		/// <summary>
		/// Gets if this controller can handle an event.<br />
		/// </summary>
		/// <returns>
		/// Returns <code>true</code> if the controller can handle an event.<br />
		/// Returns <code>false</code> if not.<br />
		/// <br />
		/// This method basically checks three things; <br />
		/// 1. if NBS is attached and locked,<br />
		/// 2. if a control who has focus is the control this controller is handling,<br />
		/// 3. if the control this controller is handling has still focus.<br />
		/// </returns>
		protected bool CanHandleEvent()
		{
			// Events are dropped unless the display is attached and locked and the active control
			// still has focus.
			if( !NbsEngine.Instance.IsAttached
			 || !NbsEngine.Instance.IsLocked )
			{
				return false;
			}
			if( _ActiveControl == null || !_ActiveControl.Focused )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Strips mnemonic markers. Each '&amp;' is dropped and the character after it is kept in
		/// lower case, so "&amp;Open" becomes "open", "&amp;&amp;" becomes "&amp;", and a trailing
		/// '&amp;' yields nothing.
		/// </summary>
		protected string RemoveAmpersands( string label )
		{
			StringBuilder str = new StringBuilder( label.Length );
			for( int i = 0; i < label.Length; i++ )
			{
				// search for ampersand
				if( label[i] == '&' )
				{   // found ampersand
					i++; // to skip the ampersand
					if( i < label.Length )
					{
						str.Append( Char.ToLower(label[i]) ); // append the char which follows the ampersand
					}
				}
				else
				{   // normal char
					str.Append( label[i] );
				}
			}
			return str.ToString();
		}
	}
	#endregion
}
