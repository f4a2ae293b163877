/*
 * Lists compiler results in a list view and lets the user jump to each error in an external
 * editor, view the raw log, or recompile. On load the rows and window title are built from the
 * compiler's Results, in the same order, and each row keeps the file, line and column as sub-item
 * text. Opening a row combines its file with the project directory and starts AiBEditWin.exe from
 * the application folder with line and column options. Recompiling runs the compiler through a
 * modal progress form. It then closes this form on success, rebuilds the list on failure, or shows
 * the log otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

using Sgry.Azuki;
using Sgry.TelnoRix;
using Sgry.TelnoRix.IO;
using Sgry.TelnoRix.Gui;
using Sgry.TelnoRix.AT;

namespace Sgry.TelnoRix.Compilation
{
	public class ErrorListForm : AiBDialogBase
	{
		// Fields
		Compiler _Compiler;			// reference to the compiler
		Localizer _Localizer = new Localizer();
		ListViewBrailler _ListViewBrailler = new ListViewBrailler();

		string _EditorPath;			// path to the text editor
		private ListView _ListView;
		private ColumnHeader _LVH_File;
		private ColumnHeader _LVH_Line;
		private ColumnHeader _LVH_Message;
		private MainMenu _MainMenu;
		private MenuItem _MI_Tool;
		private MenuItem _MI_Tool_Recompile;
		private MenuItem _MI_File;
		private MenuItem _MI_File_OpenError;
		private MenuItem _MI_File_ViewLog;
		private MenuItem _MI_File_Separator;
		private MenuItem _MI_File_Close;

		// Constructor
		public ErrorListForm( Compiler compiler )
		{
			InitializeComponent();
			LocalizeComponents();

			this.Load += Form_Load;
			this.Shown += Form_Shown;
			
			_Compiler = compiler;
			// Only the path is built here; a missing editor surfaces when Process.Start throws,
			// and it is reported as a launch failure.
			_EditorPath = Path.GetDirectoryName( Application.ExecutablePath );
			_EditorPath = Path.Combine( _EditorPath, "AiBEditWin.exe" );
		}

		void Form_Load( object sender, EventArgs e )
		{
			// Rows must exist before the widths below are set, since a width of -2 fits each
			// column to its contents and header.
			ParseLogAndUpdateList();

			// adjust column width
			_LVH_File.Width = -2;
			_LVH_Message.Width = -2;
		}

		void Form_Shown( object sender, EventArgs e )
		{
			// select the first item
			if( 0 < _ListView.Items.Count )
			{
				// Row 0 gets both focus and selection so Enter acts on it at once; with no results
				// nothing is selected and opening does nothing.
				_ListView.Items[0].Focused = true;
				_ListView.Items[0].Selected = true;
				_ListView.EnsureVisible( 0 );
			}
		}

		void ParseLogAndUpdateList()
		{
			_ListView.Items.Clear();

			string titleFormat;
			for( int i=0; i<_Compiler.Results.Count; i++ )
			{
				var item = new ListViewItem();
				ResultItem result = _Compiler.Results[i];

				// Row text is the 1-based position plus the message, so Results[2] appears as 3
				// followed by its message.
				item.Text = String.Format( "{0} {1}", i+1, result.Message );
				item.SubItems.Add( result.FilePath );
				item.SubItems.Add( result.LineIndex.ToString() );
				// The column is kept as a fourth sub-item though no header shows it;
				// OpenErrorLocationWithEditor reads it back from SubItems[3].
				item.SubItems.Add( result.ColumnIndex.ToString() );
				_ListView.Items.Add( item );
			}

			// Only exactly one result takes the singular title; zero uses the plural, so three
			// results give the product name followed by - 3 compile errors with the default text.
			if( 1 == _Compiler.Results.Count )
			{
				titleFormat = _Localizer.TryGetString( "ErrorListForm.TitleFormat_SingleError", "{0} compile error" );
			}
			else
			{
				titleFormat = _Localizer.TryGetString( "ErrorListForm.TitleFormat_MultipleErrors", "{0} compile errors" );
			}
			this.Text = Application.ProductName + " - " 
					  + String.Format( titleFormat, _Compiler.Results.Count );
		}

		/// <summary>
		/// Opens a text editor and opens source code position where sorce code are wrong.
		/// </summary>
		void OpenErrorLocationWithEditor()
		{
			// if no item selected, do nothing
			if( _ListView.SelectedItems.Count == 0 )
			{
				return;
			}

			// get file, line, and column number
			string file, line, col;
			ListViewItem item;
			item = _ListView.SelectedItems[0];
			file = item.SubItems[1].Text;
			line = item.SubItems[2].Text;
			col = item.SubItems[3].Text;
			// A result with no file path cannot be opened, so the user gets a beep and, if the
			// speaker is running, a spoken notice instead.
			if( file == String.Empty )
			{
				Win32.MessageBeep_Notify();
				if( AutoSpeaker.IsAlive() )
				{
					string msg = _Localizer.TryGetString( "ErrorListForm.Msg_UnopenableItem", "Cannot open this item." );
					AutoSpeaker.Instance.Stop();
					AutoSpeaker.Instance.Speak( msg );
				}
				return;
			}

			// make path to the file
			file = Path.Combine( _Compiler.ProjectDirPath, file );

			// make argument
			string arg;
			arg = "--line="+line
				+" --column="	+col
				+" \""			+file+"\"";

			// try to invoke editor
			try
			{
				Process.Start( _EditorPath, arg );
			}
			catch( Exception e )
			{
				string fmt = _Localizer.TryGetString( "ErrorListForm.Msg_FailedToLaunchEditor", "Failed to launch text editor. {0}" );
				string msg = String.Format( fmt, e.Message );
				NbsMessageBox.Show( this, msg );
			}
		}

		void Recompile()
		{
			// compile
			using( Form form = new NowCompilingForm(_Compiler) )
			{
				// NowCompilingForm compiles in its Shown handler and closes itself, so the checks
				// below see the outcome of that run.
				form.ShowDialog( this );
				Win32.MessageBeep_Information();
			}

			// if result are OK, close the form
			if( _Compiler.Succeeded )
			{
				string msg = _Localizer.TryGetString( "Msg_CompileSucceeded", "Successfully compiled." );
				NbsMessageBox.Show( this, msg );

				this.Close();
				return;
			}

			// if there were some errors
			if( _Compiler.Failed )
			{
				// Rebuilding refreshes the rows and title from the new Results, and the braille
				// display is then updated to match.
				this.ParseLogAndUpdateList();

				if( _ListViewBrailler != null )
					_ListViewBrailler.UpdateDisplay();
			}
			else
			{
				// When the compiler reports neither success nor failure, the list stays as it is
				// and the raw log is shown with a blank title.
				using( Form outForm = new OutputForm(_Compiler.Log) )
				{
					outForm.Text = String.Empty;
					Win32.MessageBeep_Error();
					outForm.ShowDialog();
				}
			}
		}

		void _ListView_DoubleClick( object sender, EventArgs e )
		{
			OpenErrorLocationWithEditor();
		}

		void _ListView_KeyDown( object sender, KeyEventArgs e )
		{
			// Enter is handled here; the Enter hint in the Open menu item text is not a registered
			// shortcut.
			if( e.KeyCode == Keys.Return )
			{
				OpenErrorLocationWithEditor();
			}
		}

		void _MI_OpenError_Click( object sender, EventArgs e )
		{
			OpenErrorLocationWithEditor();
		}

		void _MI_ViewLog_Click( object sender, EventArgs e )
		{
			using( Form form = new OutputForm(_Compiler.Log) )
			{
				form.Text = "Error log";
				form.ShowDialog( this );
			}
		}

		void _MI_Close_Click( object sender, EventArgs e )
		{
			this.Close();
		}

		void _MI_Recompile_Click( object sender, EventArgs e )
		{
			Recompile();
		}

		#region Accessibility
		protected override void InstallBraillers()
		{
			// ListViewBrailler
			_ListViewBrailler.Init();
			_ListViewBrailler.Add( _ListView );
		}

		protected override void UninstallBraillers()
		{
			_ListViewBrailler.Dispose();
		}

		protected override void InstallReaders()
		{
		}

		protected override void UninstallReaders()
		{
		}
		#endregion

		#region Localization
		private void LocalizeComponents()
		{
			// This runs after InitializeComponent so the headers and menu items already exist, and
			// the resource file must load before the lookups.
			_Localizer.LoadResourceFile( "CommonUtl" );

			// localize controls
			_Localizer.TryGetString( "ErrorListForm._LVH_Message.Text",	_LVH_Message );
			_Localizer.TryGetString( "ErrorListForm._LVH_File.Text",	_LVH_File );
			_Localizer.TryGetString( "ErrorListForm._LVH_Line.Text",	_LVH_Line );

			_Localizer.TryGetString( "ErrorListForm._MI_File.Text",			_MI_File );
			_Localizer.TryGetString( "ErrorListForm._MI_File_OpenError.Text",	_MI_File_OpenError );
			_Localizer.TryGetString( "ErrorListForm._MI_File_ViewLog.Text",		_MI_File_ViewLog );
			_Localizer.TryGetString( "ErrorListForm._MI_File_Close.Text",	_MI_File_Close );

			_Localizer.TryGetString( "ErrorListForm._MI_Tool.Text",			_MI_Tool );
			_Localizer.TryGetString( "ErrorListForm._MI_Tool_Recompile.Text",	_MI_Tool_Recompile );
		}
		#endregion

		// Designer
		private void InitializeComponent()
		{
			this._ListView = new Sgry.TelnoRix.Gui.AiBListView();
			this._LVH_Message = new System.Windows.Forms.ColumnHeader();
			this._LVH_File = new System.Windows.Forms.ColumnHeader();
			this._LVH_Line = new System.Windows.Forms.ColumnHeader();
			this._MainMenu = new System.Windows.Forms.MainMenu();
			this._MI_File = new System.Windows.Forms.MenuItem();
			this._MI_File_OpenError = new System.Windows.Forms.MenuItem();
			this._MI_File_ViewLog = new System.Windows.Forms.MenuItem();
			this._MI_File_Separator = new System.Windows.Forms.MenuItem();
			this._MI_File_Close = new System.Windows.Forms.MenuItem();
			this._MI_Tool = new System.Windows.Forms.MenuItem();
			this._MI_Tool_Recompile = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// _ListView
			// 
			this._ListView.AutoArrange = false;
			this._ListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._LVH_Message,
            this._LVH_File,
            this._LVH_Line});
			this._ListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ListView.FullRowSelect = true;
			this._ListView.GridLines = true;
			this._ListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._ListView.HideSelection = false;
			this._ListView.Location = new System.Drawing.Point(0, 0);
			this._ListView.Name = "listView";
			this._ListView.Size = new System.Drawing.Size(672, 273);
			this._ListView.TabIndex = 0;
			this._ListView.View = System.Windows.Forms.View.Details;
			this._ListView.KeyDown += this._ListView_KeyDown;
			this._ListView.DoubleClick += _ListView_DoubleClick;
			// 
			// _LVH_Message
			// 
			this._LVH_Message.Text = "Message";
			this._LVH_Message.Width = 300;
			// 
			// _LVH_File
			// 
			this._LVH_File.Text = "File";
			this._LVH_File.Width = 130;
			// 
			// _LVH_Line
			// 
			this._LVH_Line.Text = "Line";
			// 
			// _MainMenu
			// 
			this._MainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._MI_File,
            this._MI_Tool});
			// 
			// _MI_File
			// 
			this._MI_File.Index = 0;
			this._MI_File.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._MI_File_OpenError,
            this._MI_File_ViewLog,
            this._MI_File_Separator,
            this._MI_File_Close});
			this._MI_File.Text = "&File";
			// 
			// _MI_File_OpenError
			// 
			this._MI_File_OpenError.Index = 0;
			this._MI_File_OpenError.ShowShortcut = false;
			this._MI_File_OpenError.Text = "&Open error location\t\tEnter";
			this._MI_File_OpenError.Click += new System.EventHandler(this._MI_OpenError_Click);
			// 
			// _MI_File_ViewLog
			// 
			this._MI_File_ViewLog.Index = 1;
			this._MI_File_ViewLog.Shortcut = System.Windows.Forms.Shortcut.CtrlL;
			this._MI_File_ViewLog.Text = "View &log...";
			this._MI_File_ViewLog.Click += new System.EventHandler(this._MI_ViewLog_Click);
			// 
			// _MI_File_Separator
			// 
			this._MI_File_Separator.Index = 2;
			this._MI_File_Separator.Text = "-";
			// 
			// _MI_File_Close
			// 
			this._MI_File_Close.Index = 3;
			this._MI_File_Close.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
			this._MI_File_Close.Text = "&Close";
			this._MI_File_Close.Click += new System.EventHandler(this._MI_Close_Click);
			// 
			// _MI_Tool
			// 
			this._MI_Tool.Index = 1;
			this._MI_Tool.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._MI_Tool_Recompile});
			this._MI_Tool.Text = "&Tool";
			// 
			// _MI_Tool_Recompile
			// 
			this._MI_Tool_Recompile.Index = 0;
			this._MI_Tool_Recompile.Shortcut = System.Windows.Forms.Shortcut.CtrlR;
			this._MI_Tool_Recompile.Text = "&Recompile...";
			this._MI_Tool_Recompile.Click += new System.EventHandler(this._MI_Recompile_Click);
			// 
			// ErrorListForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(672, 273);
			this.Controls.Add(this._ListView);
			this.Menu = this._MainMenu;
			this.Name = "ErrorListForm";
			this.ResumeLayout(false);

		}
	}
}
