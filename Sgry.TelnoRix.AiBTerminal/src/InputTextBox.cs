namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using Sgry.TelnoRix.Completion;
	using Sgry.TelnoRix.Gui;

	/// <summary>
	/// The one-line input box of the terminal: Enter commits the line, which is kept in the
	/// input history, and file names can be completed.
	/// </summary>
	class InputTextBox : SgRichEdit {

		#region Fields
		private List<string> _History = new List<string>();
		private string _WorkDir = Environment.CurrentDirectory;
		#endregion

		/// <summary>
		/// Occurs when Enter commits the line, before the box is cleared.
		/// </summary>
		public event InputComittedEventHandler InputComitted;

		public InputTextBox()
		{
			Multiline = false;
		}

		/// <summary>
		/// Sets the folder whose file names complete the input.
		/// </summary>
		public string WorkDir {
			set { _WorkDir = value; }
		}

		#region Input and history
		protected override bool IsInputKey( Keys keyData )
		{
			return (keyData == Keys.Return) || base.IsInputKey( keyData );
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			if( e.KeyData == Keys.Return ) {
				string line = Text;
				// empty lines still reach the shell but are not worth keeping
				if( line != "" ) {
					_History.Add( line );
				}
				if( InputComitted != null ) {
					InputComitted( this, line );
				}
				Clear();
				e.Handled = e.SuppressKeyPress = true;
			}
			base.OnKeyDown( e );
		}

		/// <summary>
		/// Gets the committed lines, oldest first; null when there is none.
		/// </summary>
		public string[] GetInputHistory()
		{
			return (_History.Count == 0) ? null : _History.ToArray();
		}
		#endregion

		#region Completion
		/// <summary>
		/// Gets the names in the working folder that start with the last word of the line;
		/// null when there is none.
		/// </summary>
		public string[] GetCompletionCandidates()
		{
			return FileNameCompleter.GetCandidates( _WorkDir, Text );
		}

		/// <summary>
		/// Replaces the last word of the line with the chosen name and puts the caret at the end.
		/// </summary>
		public void ApplyCommandCompletion( string choice )
		{
			Text = FileNameCompleter.Apply( Text, choice );
			SetSelection( TextLength, TextLength );
		}
		#endregion

		public delegate void InputComittedEventHandler( object sender, string line );
	}
}
