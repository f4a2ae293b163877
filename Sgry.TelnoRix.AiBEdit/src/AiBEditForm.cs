/*
 * Builds AiBEdit's main window. It creates the menus, the document tab strip and the fill-docked
 * editor panel, and it restores its size, location and maximized state from AppConfig. Each menu
 * item runs an AiBEditAction on the AppLogic given to the constructor. Items that need a document,
 * and items that switch documents, are also kept in two lists so that callers can enable or
 * disable each group at once. A document switch, by menu or by Ctrl+Tab, is wrapped in
 * BeginSwitchingDocument and EndSwitchingDocument. For Ctrl+Tab that wrapping stays open until
 * Ctrl is released, and _SwitchingDocument tracks it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// AiBEdit's main window: the menus, the document tabs and the panel of the editors.
	/// </summary>
	class AiBEditForm : Form
	{
		#region Fields
		const string AppName = "AiBEdit";
		AppLogic _App;
		AiBTabControl<Document> _TabControl = new AiBTabControl<Document>();
		Panel _TextBoxPanel = new Panel();
		/// <summary>
		/// Kept so that the properties and Enable methods can reach these items after construction.
		/// </summary>
		MyMenuItem _MruMenu, _EditModeMenu, _WindowMenu, _ReloadMenuItem, _BrailleMenuItem;
		/// <summary>
		/// EnableEditMenuItems flips these items together. The list holds the whole Mode menu
		/// (added below) as well as single items.
		/// </summary>
		List<MenuItem> _DocumentMenuItems = new List<MenuItem>(); // usable only with a document
		/// <summary>
		/// Holds only the next, previous and document list items. The Window menu's separator is
		/// added without a group, so it is not in this list.
		/// </summary>
		List<MenuItem> _SwitchMenuItems = new List<MenuItem>();
		/// <summary>
		/// True from the first Ctrl+Tab until Ctrl is released. While it is set, SwitchDocument
		/// leaves out its own Begin/End calls.
		/// </summary>
		bool _SwitchingDocument;
		#endregion

		public AiBEditForm( AppLogic app )
		{
			_App = app;
			// Must exist before AddMenu runs, because AddMenu adds to Menu.MenuItems.
			Menu = new MainMenu();
			MyMenuItem menu = AddMenu( "&File" );
			AddItem( menu, "&New", Shortcut.CtrlN, delegate( AppLogic a ) { a.CreateUntitledDocument(); } );
			AddItem( menu, "&Open...", Shortcut.CtrlO, delegate( AppLogic a ) { a.OpenDocument(); } );
			// Also in the document group, so EnableEditMenuItems(true) turns it back on. To keep
			// it off, call EnableReloadMenuItem after EnableEditMenuItems.
			_ReloadMenuItem = AddItem( menu, "&Reload", Shortcut.F5, delegate( AppLogic a ) { a.ReloadDocument(a.ActiveDocument); }, _DocumentMenuItems );
			AddItem( menu, "&Save", Shortcut.CtrlS, delegate( AppLogic a ) { a.SaveDocument(a.ActiveDocument); }, _DocumentMenuItems );
			AddItem( menu, "Save &As...", Shortcut.CtrlShiftS, delegate( AppLogic a ) { a.SaveDocumentAs(); }, _DocumentMenuItems );
			AddItem( menu, "&Export...", Shortcut.CtrlE, delegate( AppLogic a ) { a.ExportDocument(); }, _DocumentMenuItems );
			AddItem( menu, "&Close", Shortcut.CtrlW, delegate( AppLogic a ) { a.CloseDocument(); }, _DocumentMenuItems );
			// A WinForms menu item with the text "-" shows as a separator. A null action leaves it
			// without a Click handler.
			AddItem( menu, "-", Shortcut.None, null );
			// Has no action of its own; its items are reached through MruMenu.
			_MruMenu = AddItem( menu, "Recent &Files", Shortcut.None, null );
			AddItem( menu, "-", Shortcut.None, null );
			// Closes the form itself instead of calling into AppLogic.
			AddItem( menu, "E&xit", Shortcut.None, delegate( AppLogic a ) { Close(); } );

			menu = AddMenu( "&Edit" );
			AddItem( menu, "&Find...", Shortcut.CtrlF, Actions.Find, _DocumentMenuItems );
			AddItem( menu, "Find &Next", Shortcut.F3, Actions.FindNext, _DocumentMenuItems );
			AddItem( menu, "Find &Previous", Shortcut.ShiftF3, Actions.FindPrevious, _DocumentMenuItems );
			AddItem( menu, "&Go to Line...", Shortcut.CtrlG, Actions.GoToLine, _DocumentMenuItems );
			AddItem( menu, "Matched &Bracket", Shortcut.CtrlB, Actions.GoToMatchedBracket, _DocumentMenuItems );
			AddItem( menu, "&Outline...", Shortcut.CtrlShiftO, Actions.ShowOutlineDialog, _DocumentMenuItems );
			AddItem( menu, "-", Shortcut.None, null );
			AddItem( menu, "Speak &Caret Position", Shortcut.CtrlShiftP, Actions.SpeakCaretPos, _DocumentMenuItems );
			AddItem( menu, "Speak &Selection", Shortcut.CtrlShiftE, Actions.SpeakSelection, _DocumentMenuItems );
			AddItem( menu, "Speak &Line", Shortcut.CtrlShiftL, Actions.SpeakLine, _DocumentMenuItems );

			_EditModeMenu = AddMenu( "&Mode" );
			// The whole top-level Mode menu joins the document group, so disabling the group greys
			// out the menu.
			_DocumentMenuItems.Add( _EditModeMenu );

			_WindowMenu = AddMenu( "&Window" );
			AddItem( _WindowMenu, "&Next Document", Shortcut.CtrlF6, delegate( AppLogic a ) { SwitchDocument(true); }, _SwitchMenuItems );
			AddItem( _WindowMenu, "&Previous Document", Shortcut.CtrlShiftF6, delegate( AppLogic a ) { SwitchDocument(false); }, _SwitchMenuItems );
			AddItem( _WindowMenu, "&Document List...", Shortcut.CtrlShiftD, Actions.ShowDocumentList, _SwitchMenuItems );
			// Ends the fixed items; per WindowMenu, one item for each document follows.
			AddItem( _WindowMenu, "-", Shortcut.None, null );

			menu = AddMenu( "&Tools" );
			AddItem( menu, "&Options...", Shortcut.None, delegate( AppLogic a ) { a.ShowOptionDialog(); } );
			AddItem( menu, "Start AiB &Terminal", Shortcut.CtrlShiftT, Actions.LaunchAiBTerminal );

			menu = AddMenu( "&Braille" );
			_BrailleMenuItem = AddItem( menu, "&Use Braille Display", Shortcut.None, ToggleBraille );
			AddItem( menu, "&Device Settings...", Shortcut.None, delegate( AppLogic a ) { a.ConfigureBrailleDevice(); } );
			AddItem( menu, "&Braille Settings...", Shortcut.None, delegate( AppLogic a ) { a.ConfigureBrailleSystem(); } );
			// Must come after _BrailleMenuItem is created, because the setter writes its Checked.
			// This only sets the check mark and does not call BeginUsingBraille.
			UsingBraille = AppConfig.UsingBraille;

			_TextBoxPanel.Dock = DockStyle.Fill;
			Controls.Add( _TextBoxPanel );
			Controls.Add( _TabControl );
			// Lets OnKeyUp see the Ctrl release even while an editor has the focus.
			KeyPreview = true;
			Size = new Size( 640, 480 );
			// An empty size means the window was never closed, so it keeps 640x480 and the default
			// start position.
			if( AppConfig.WindowSize != Size.Empty )
			{
				StartPosition = FormStartPosition.Manual;
				Location = AppConfig.WindowLocation;
				Size = AppConfig.WindowSize;
			}
			if( AppConfig.WindowMaximized )
				WindowState = FormWindowState.Maximized;
			// Sets the title; with no active document it is just "AiBEdit".
			ResetText();
		}

		#region Menus
		MyMenuItem AddMenu( string text )
		{
			MyMenuItem mi = new MyMenuItem();
			mi.Text = text;
			Menu.MenuItems.Add( mi );
			return mi;
		}

		MyMenuItem AddItem( MenuItem parent, string text, Shortcut shortcut, AiBEditAction action )
		{
			return AddItem( parent, text, shortcut, action, null );
		}

		/// <summary>
		/// Returns the item so that callers can keep it, as with _ReloadMenuItem and _MruMenu.
		/// </summary>
		MyMenuItem AddItem( MenuItem parent, string text, Shortcut shortcut, AiBEditAction action, List<MenuItem> group )
		{
			MyMenuItem mi = new MyMenuItem();
			mi.Text = text;
			mi.Shortcut = shortcut;
			if( action != null )
				mi.Click += delegate{ action( _App ); };
			parent.MenuItems.Add( mi );
			if( group != null )
				group.Add( mi );
			return mi;
		}

		public MenuItem MruMenu
		{
			get{ return _MruMenu; }
		}

		/// <summary>
		/// Gets the Mode menu: one item for each file type.
		/// </summary>
		public MenuItem EditModeMenu
		{
			get{ return _EditModeMenu; }
		}

		/// <summary>
		/// Gets the Window menu: next document, previous document, document list and a
		/// separator, then one item for each document.
		/// </summary>
		public MenuItem WindowMenu
		{
			get{ return _WindowMenu; }
		}

		/// <summary>
		/// Gets or sets whether the Braille menu shows the display as in use.
		/// </summary>
		public bool UsingBraille
		{
			get{ return _BrailleMenuItem.Checked; }
			set{ _BrailleMenuItem.Checked = value; }
		}

		/// <summary>
		/// Also covers Reload and the Mode menu, since both are in this group.
		/// </summary>
		public void EnableEditMenuItems( bool enabled )
		{
			foreach( MenuItem mi in _DocumentMenuItems )
				mi.Enabled = enabled;
		}

		public void EnableReloadMenuItem( bool enabled )
		{
			_ReloadMenuItem.Enabled = enabled;
		}

		public void EnableWindowSwitchMenuItems( bool enabled )
		{
			foreach( MenuItem mi in _SwitchMenuItems )
				mi.Enabled = enabled;
		}

		/// <summary>
		/// Chooses what to do from the menu's current check mark. This method does not change the
		/// mark itself.
		/// </summary>
		void ToggleBraille( AppLogic app )
		{
			if( UsingBraille )
				app.EndUsingBraille();
			else
			{
				app.BeginUsingBraille();
				TextEditorBrailler.Inst.UpdateDisplay(); // the caret line, as on activation
			}
		}
		#endregion

		#region Documents
		public AiBTabControl<Document> TabControl
		{
			get{ return _TabControl; }
		}

		/// <summary>
		/// Gets the panel that holds the editors of the documents.
		/// </summary>
		public Panel TextBoxPanel
		{
			get{ return _TextBoxPanel; }
		}

		/// <summary>
		/// Sets the title from the active document.
		/// </summary>
		public override void ResetText()
		{
			// For example, a modified active document "a.txt" gives "a.txt* - AiBEdit", since
			// Document.ToString adds the "*".
			if( _App == null || _App.ActiveDocument == null )
				Text = AppName;
			else
				Text = _App.ActiveDocument.ToString() + " - " + AppName;
		}

		/// <summary>
		/// Switches to the next or previous document; as one whole switch unless Ctrl+Tab
		/// switching is going on.
		/// </summary>
		void SwitchDocument( bool next )
		{
			// During a Ctrl+Tab cycle, Begin was already called in ProcessCmdKey, so only the move
			// is made here.
			if( _SwitchingDocument == false )
				_App.BeginSwitchingDocument();
			if( next )
				_App.SwitchToNextDocument();
			else
				_App.SwitchToPreviousDocument();
			if( _SwitchingDocument == false )
				_App.EndSwitchingDocument();
		}

		/// <summary>
		/// Ctrl+Tab and Ctrl+Shift+Tab cycle the documents until Ctrl is released.
		/// </summary>
		protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
		{
			// Masking off Shift makes both Ctrl+Tab and Ctrl+Shift+Tab match. For example, with
			// Ctrl+Shift+Tab the masked value equals Control|Tab and the Shift bit is set, so it
			// switches backward. Ctrl+Alt+Tab does not match.
			if( (keyData & ~Keys.Shift) == (Keys.Control | Keys.Tab) )
			{
				// With no documents the key is still consumed, but no cycle begins, so no Ctrl
				// release is awaited.
				if( 0 < _App.Documents.Count )
				{
					if( _SwitchingDocument == false )
					{
						_App.BeginSwitchingDocument();
						// Set after Begin so that the SwitchDocument call below skips its own
						// Begin/End.
						_SwitchingDocument = true;
					}
					SwitchDocument( (keyData & Keys.Shift) == 0 );
				}
				// Returning true keeps the key from reaching the editor or the tab control.
				return true;
			}
			return base.ProcessCmdKey( ref msg, keyData );
		}

		protected override void OnKeyUp( KeyEventArgs e )
		{
			// Only the Ctrl release ends the cycle; releasing Tab or Shift does not.
			if( _SwitchingDocument && e.KeyCode == Keys.ControlKey )
			{
				_SwitchingDocument = false;
				_App.EndSwitchingDocument();
			}
			base.OnKeyUp( e );
		}
		#endregion
	}
}
