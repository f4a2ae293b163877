using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sgry.TelnoRix.AiBEdit;

namespace Sgry.TelnoRix.Tests
{
	/// <summary>
	/// Runs AiBEdit's AppLogic with its real window in a test (tests doing so go in the
	/// "AiBEdit" collection: the settings and the engines are shared).
	/// </summary>
	static class AiBEditTestUtl
	{
		/// <summary>
		/// Points the settings folder (Mono's application data folder) to a new temporary folder.
		/// </summary>
		public static string UseNewConfigFolder()
		{
			string dir = TestUtl.MakeTempDir();
			Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", dir );
			return dir;
		}

		public static AppLogic StartApp( int line, int column, string path )
		{
			AppLogic app = new AppLogic( line, column, path );
			app.MainForm.Show();
			return app;
		}

		/// <summary>
		/// Closes the window as the user does (which saves the settings) and ends the application.
		/// </summary>
		public static void Stop( AppLogic app )
		{
			app.MainForm.Close();
			app.Dispose();
		}

		/// <summary>
		/// Calls a method of the object, protected ones too, and returns the arguments (ref ones
		/// changed).
		/// </summary>
		public static object[] Call( object target, string name, params object[] args )
		{
			MethodInfo method = null;
			for( Type type = target.GetType(); method == null; type = type.BaseType )
				method = type.GetMethod( name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly );
			method.Invoke( target, args );
			return args;
		}
	}

	/// <summary>
	/// While it lives, answers each modal dialog that comes on top with the next answer in turn
	/// (a dialog is answered again when it comes back on top after another), and keeps the
	/// texts of the message boxes. Dispose fails when an answer failed or was not used.
	/// </summary>
	sealed class ModalAnswerer : IDisposable
	{
		Timer _Timer = new Timer();
		Queue<Action<Form>> _Answers;
		Form _Last;
		Exception _Error;
		public List<string> Messages = new List<string>();

		public ModalAnswerer( params Action<Form>[] answers )
		{
			_Answers = new Queue<Action<Form>>( answers );
			_Timer.Interval = 50;
			_Timer.Tick += Timer_Tick;
			_Timer.Start();
		}

		void Timer_Tick( object sender, EventArgs e )
		{
			Form form = Application.OpenForms.Cast<Form>().LastOrDefault( f => f.Modal && f.Visible );
			if( form == null || form == _Last )
				return;
			_Last = form;
			FieldInfo text = form.GetType().GetField( "msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance );
			if( text != null )
				Messages.Add( (string)text.GetValue(form) );
			Action<Form> answer = (_Answers.Count == 0) ? null : _Answers.Dequeue();
			// answered after this tick, so that a dialog the answer opens gets answered too
			form.BeginInvoke( (MethodInvoker)delegate
			{
				try
				{
					if( answer == null )
						throw new InvalidOperationException( "Unexpected dialog: " + form.Text );
					answer( form );
				}
				catch( Exception ex )
				{
					_Error = _Error ?? ex;
					form.Close();
				}
			} );
		}

		public void Dispose()
		{
			_Timer.Dispose();
			if( _Error != null )
				throw new InvalidOperationException( "Answering a dialog failed", _Error );
			if( _Answers.Count != 0 )
				throw new InvalidOperationException( _Answers.Count + " dialogs expected did not open" );
		}

		/// <summary>
		/// Clicks the button with the text (without its '&amp;').
		/// </summary>
		public static Action<Form> Click( string text )
		{
			return form => form.Controls.OfType<Button>().First( b => b.Text.Replace("&", "") == text ).PerformClick();
		}

		/// <summary>
		/// Types the path into a file dialog, sets its options and presses OK.
		/// </summary>
		public static Action<Form> ChooseFile( string path, Action<Form> setOptions = null )
		{
			return delegate( Form form )
			{
				form.Controls.OfType<TextBox>().Single().Text = path;
				if( setOptions != null )
					setOptions( form );
				((Button)form.AcceptButton).PerformClick();
			};
		}
	}
}
