/*
 * Drives a multi-document text editor. The constructor loads localized strings and config, builds
 * the main form, and opens either the file given on the command line or an untitled document. Open
 * documents live in _Documents, most recently added or switched-to first. The DocViewMan_ methods
 * keep that list, the window menu, the tab bar, the editor panel, the speech reader and the
 * braille output in step whenever a document is added, activated or removed. Opening, saving,
 * reloading and closing ask the user through message boxes and return a bool that callers chain
 * on. Braille output is held back between NbsEngine BeginUpdate and EndUpdate around activation
 * and opening, and is attached, unlocked or detached as the form activates, deactivates and
 * closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ComponentModel = System.ComponentModel;

using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;
using Sgry.Azuki.Windows;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Owns the main form and every open Document. Dispose releases the form, the speech reader,
	/// the braille hooks and the shared-data file.
	/// </summary>
	class AppLogic : IDisposable
	{
		#region Const

		/// <summary>
		/// Label and pattern pairs separated by '|' for the open and save dialogs. Filter indexes
		/// are 1-based, so index 1 selects the "All files" pair.
		/// </summary>
		const string FileSelectionFilter = "All files(*.*)|*.*|Text files(*.txt, *.c, ...)|*.txt;*.tex;*.java;*.rb;*.pl;*.py;*.c;*.cpp;*.cxx;*.cs;*.h;*.hpp;*.hxx;*.vbs;*.bat;*.ini;*.inf;*.js";

		#endregion

		#region Variables

		/// <summary>
		/// Assigned once by the constructor through the MainForm setter, which also hooks the
		/// form's events.
		/// </summary>
		AiBEditForm _MainForm;
		/// <summary>
		/// The document whose editor is shown. It is null while no document is open and after
		/// Form_Closing has disposed them all.
		/// </summary>
		Document _ActiveDocument;
		/// <summary>
		/// New documents go in at index 0, and EndSwitchingDocument moves the chosen one to index
		/// 0, so the front entries are the most recently used.
		/// </summary>
		List<Document> _Documents = new List<Document>( 8 );
		AzukiEditReader _AzukiEditReader = new AzukiEditReader();
		/// <summary>
		/// Only ever incremented, so closing Untitled2 does not let a later document reuse that
		/// name.
		/// </summary>
		int _UntitledDocumentNum = 1;
		/// <summary>
		/// Set through Utl.InterlockedSetFlagTrue so that an Activated event raised while
		/// Form_Activated is still showing its reload questions returns at once.
		/// </summary>
		bool _ProcessingActivatedEvent;
		/// <summary>
		/// Position in _Documents while cycling. It is meaningful only between
		/// BeginSwitchingDocument and EndSwitchingDocument.
		/// </summary>
		int _SwitchingDocument_Index;

		static Localizer _Localizer = new Localizer();

		// message strings
		string _Msg_OverwriteModeOn = "overwrite mode";
		/// <summary>
		/// These are English defaults. The constructor replaces each one with a localized string
		/// wherever TryGetString finds its key. A {0} placeholder takes an exception message.
		/// </summary>
		string _Msg_OverwriteModeOff = "insert mode";
		string _Msg_NoCharactersToExport = "There is no characters in this document.";
		string _Msg_NBSEngineNotInstalled = "NBS Engine is not installed.";
		string _Msg_FailedToInitializeBrailleDisplay = "Failed to initialize Braille display. {0}";
		string _Msg_BrailleConverterNotInstalled = "Braille file conversion library is not installed.";
		string _Msg_BrailleConverterFailedToInitialized = "failed to initialize library to convert braille file.";

		#endregion

		#region Init / Dispose
		/// <summary>
		/// line and column are 1-based, and zero or negative values mean the first line or column.
		/// An empty filePath opens an untitled document instead of a file.
		/// </summary>
		public AppLogic( int line, int column, string filePath )
		{
			// Must run before the TryGetString calls below, which read from the loaded resource.
			Localizer.LoadResourceFile( "AiBEdit" );

			// load config
			AppConfig.Init();
			AppConfig.LoadConfig();
			
			// init braille-output-library
			try
			{
				// A failure here is swallowed. ExportDocument checks BrlCvt.Installed and
				// BrlCvt.Initialized later and tells the user at that point.
				BrlCvt.Init();
				BrlCvt.SetLogFilePath( AppConfig.ExportLogFilePath );
			}
			catch
			{} // because calling Init(...) without displaying initialization error is available
			
			// get message strings
			Localizer.TryGetString( "AppLogic._Msg_OverwriteModeOn", ref _Msg_OverwriteModeOn );
			Localizer.TryGetString( "AppLogic._Msg_OverwriteModeOff", ref _Msg_OverwriteModeOff );
			Localizer.TryGetString( "AppLogic._Msg_NoCharactersToExport", ref _Msg_NoCharactersToExport );
			Localizer.TryGetString( "AppLogic._Msg_NBSEngineNotInstalled", ref _Msg_NBSEngineNotInstalled );
			Localizer.TryGetString( "AppLogic._Msg_BrailleConverterNotInstalled", ref _Msg_BrailleConverterNotInstalled );
			Localizer.TryGetString( "AppLogic._Msg_BrailleConverterFailedToInitialized", ref _Msg_BrailleConverterFailedToInitialized );
			
			// creation of main window
			MainForm = new AiBEditForm( this );

			// settings of shared data to parent AiBEdit process
			SharedData.Init( MainForm.Handle );

			// open specified file
			if( filePath != string.Empty )
			{
				// OpenDocument has already shown its own error when it returns false.
				bool opened = OpenDocument( filePath );
				if( opened )
				{
					int lineIndex = (line<=0) ? 0 : line-1;
					int columnIndex = (column<=0) ? 0 : column-1;
					ActiveDocument.SetCaretIndex( lineIndex, columnIndex );
				}
				else
				{
					// Nothing has been added yet, so CloseDocument finds no active document. It
					// only resets the form, disables the edit menus and clears the braille display
					// before the untitled document is created.
					CloseDocument();
					CreateUntitledDocument();
				}
			}
			else
			{
				CreateUntitledDocument();
			}

			// apply fetched config
			ApplyAppConfig();
		}

		/// <summary>
		/// The form is disposed first, then the shared services the editors were registered with,
		/// and finally the shared-data file is deleted.
		/// </summary>
		public void Dispose()
		{
			if( _MainForm != null )
				_MainForm.Dispose();

			TextEditorBrailler.Inst.Dispose();
			_AzukiEditReader.Dispose();
			SharedData.DeleteSharedDataFile();
			NbsEngine.Dispose();
		}
		#endregion
		
		public void Run()
		{
			// Blocks until the main form closes, so Form_Closing and Form_Closed have both run by
			// the time it returns.
			Application.Run( _MainForm );
		}

		/// <summary>
		/// Pushes the current AppConfig to the speech reader and to every open editor. It runs at
		/// the end of the constructor and after the option dialog is accepted.
		/// </summary>
		public void ApplyAppConfig()
		{
			// make editor instance apply new config
			_AzukiEditReader.SpeaksAfterCaretOnLineChange = AppConfig.AzukiOption.SpeaksLineFromCaret;
			_AzukiEditReader.SpeaksChangedPartOnSelect = AppConfig.AzukiOption.SpeaksChangedPartOnSelect;
			foreach( Document doc in _Documents )
				ApplyEditorConfig( doc );
		}

		/// <summary>
		/// Called on each new document by CreateDocument and on every open document by
		/// ApplyAppConfig. SetFileType receives the document's current file type name together with
		/// the auto-indent mode.
		/// </summary>
		public void ApplyEditorConfig( Document doc )
		{
			// common settings
			doc.Editor.UseSmartHome = AppConfig.UseSmartHome;
			doc.Editor.SetFileType( doc.FileType.Name, AppConfig.AutoIndentMode );

			// Azuki ConTrol specific settings
			if( doc.Editor is AzukiEdit )
			{
				// These options exist only on the Azuki control; other editor types keep their own
				// settings.
				AzukiEdit ctrl = (AzukiEdit)doc.Editor;
				ctrl.ConvertsFullWidthSpaceToSpace = AppConfig.AzukiOption.ConvertsFullWidthSpaceToSpaces;
				ctrl.ConvertsTabToSpaces = AppConfig.AzukiOption.ConvertsTabToSpaces;
				ctrl.HighlightsCurrentLine = AppConfig.AzukiOption.HighlightsCurrentLine;
				ctrl.ShowsLineNumber = AppConfig.AzukiOption.ShowsLineNumber;
				ctrl.TabWidth = AppConfig.AzukiOption.TabWidth;
			}
		}

		#region Forms
		#region Main Form
		public static Localizer Localizer
		{
			get{ return _Localizer; }
		}
		
		/// <summary>
		/// The setter hooks the form events and fills the edit-mode menu with one item per
		/// registered file type. It is assigned once, by the constructor.
		/// </summary>
		public AiBEditForm MainForm
		{
			get{ return _MainForm; }
			set
			{
				_MainForm = value;
				_MainForm.Closing += Form_Closing;
				_MainForm.Closed += Form_Closed;
				_MainForm.Activated += Form_Activated;
				_MainForm.Deactivate += Form_Deactivate;
				_MainForm.Shown += Form_Shown;
				_MainForm.TabControl.TabClicked
					+= new AiBTabControl<Document>.TabClickedEventHandler(TabControl_TabClicked);
				foreach( IFileType fileType in FileTypeRepository.AllFileTypes )
				{
					MyMenuItem mi = new MyMenuItem();
					mi.Text = fileType.Name;
					// The Tag keeps the IFileType, so EditModeMenuItem_Click and
					// UpdateEditModeMenu can map the item back to its file type.
					mi.Tag = fileType;
					mi.Click += new EventHandler( EditModeMenuItem_Click );
					_MainForm.EditModeMenu.MenuItems.Add( mi );
				}
				UpdateMruFileMenu();
			}
		}
		#endregion

		public Document ActiveDocument
		{
			get{ return _ActiveDocument; }
		}

		public List<Document> Documents
		{
			get{ return _Documents; }
		}

		/// <summary>
		/// Rebuilds the MRU submenu from AppConfig on each call. When the list is empty, the menu
		/// is only disabled and its old items are not cleared.
		/// </summary>
		void UpdateMruFileMenu()
		{
			string[] mruPaths = AppConfig.Get17MruFilePaths();
			if( mruPaths.Length == 0 )
			{
				_MainForm.MruMenu.Enabled = false;
				return;
			}

			_MainForm.MruMenu.Enabled = true;
			_MainForm.MruMenu.MenuItems.Clear();
			for( int i=0; i < mruPaths.Length; i++ )
			{
				string path = mruPaths[i];
				string fileName = Path.GetFileName( path );
				MyMenuItem mi = new MyMenuItem();
				// The prefix is the index in hexadecimal. For example, i = 10 gives "A readme.txt"
				// and i = 16 gives "10 readme.txt".
				mi.Text = string.Format( "{0:X} {1}", i, fileName );
				mi.Tag = path;
				mi.Click += MruMenuItem_Clicked;
				_MainForm.MruMenu.MenuItems.Add( mi );
			}
		}

		/// <summary>
		/// The Tag holds the full path. OpenDocument only activates the file if it is already open.
		/// </summary>
		void MruMenuItem_Clicked( object sender, EventArgs e )
		{
			MyMenuItem mi = (MyMenuItem)sender;
			string path = (string)mi.Tag;
			OpenDocument( path );
		}

		/// <summary>
		/// The item whose Tag has the same hash code as the active document's file type is checked,
		/// and every other item is unchecked.
		/// </summary>
		void UpdateEditModeMenu()
		{
			foreach( MyMenuItem mi in _MainForm.EditModeMenu.MenuItems )
			{
				if( ActiveDocument.FileType.GetHashCode() == mi.Tag.GetHashCode() )
					mi.Checked = true;
				else
					mi.Checked = false;
			}
		}
		#endregion

		#region Option
		/// <summary>
		/// The braille config is pushed to a live engine whether the dialog was accepted or
		/// cancelled. The editor settings are stored and applied only on OK. Open editors are
		/// reconfigured rather than recreated, so EngineType is only recorded in AppConfig here.
		/// </summary>
		public void ShowOptionDialog()
		{
			using( OptionDialog dlg = new OptionDialog() )
			{
				DialogResult dlgResult = dlg.ShowDialog( _MainForm );

				if( NbsEngine.Instance != null )
					NbsEngine.Instance.BrailleConfig = AppConfig.BrailleConfig;

				if( dlgResult == DialogResult.OK )
				{
					AppConfig.EngineType = (dlg.UseAzuki) ? "Azuki" : "RichEdit";
					AppConfig.UseSmartHome = dlg.UseSmartHome;
					AppConfig.AutoIndentMode = dlg.AutoIndentMode;
					AppConfig.AzukiOption = dlg.AzukiOption;
					ApplyAppConfig();
				}
			}
		}
		#endregion

		#region Document Operations
		#region Document View Management
		/// <summary>
		/// Window menu entries carry their Document in Tag, which DocViewMan_Add sets.
		/// </summary>
		void DocMenu_Click( object sender, EventArgs e )
		{
			MyMenuItem mi = (MyMenuItem)sender;
			DocViewMan_Activate( (Document)mi.Tag );
		}

		/// <summary>
		/// A left click activates the document and speaks its name. A middle click activates it
		/// first so that CloseDocument() closes the clicked tab. Other buttons are ignored.
		/// </summary>
		void TabControl_TabClicked( MouseButtons button, int index, object tag )
		{
			if( button == MouseButtons.Left )
			{
				DocViewMan_Activate( (Document)tag );
				AutoSpeaker.Instance.Stop();
				AutoSpeaker.Instance.Speak( ActiveDocument.DisplayName );
			}
			else if( button == MouseButtons.Middle )
			{
				DocViewMan_Activate( (Document)tag );
				CloseDocument();
			}
		}
		#endregion

		#region Document Switching
		/// <summary>
		/// Starts cycling from the active document, which a tab click or the Window menu may have
		/// changed since the last switch.
		/// </summary>
		public void BeginSwitchingDocument()
		{
			// With documents open but none active, IndexOf returns -1, and the next
			// SwitchToNextDocument step lands on index 0.
			_SwitchingDocument_Index = _Documents.IndexOf( _ActiveDocument );
		}

		/// <summary>
		/// Moves the chosen document to the front. For example, list A,B,C with index 2 becomes
		/// C,A,B and the index becomes 0.
		/// </summary>
		public void EndSwitchingDocument()
		{
			Document doc = _Documents[_SwitchingDocument_Index];
			_Documents.RemoveAt( _SwitchingDocument_Index );
			_Documents.Insert( 0, doc );
			_SwitchingDocument_Index = 0;
		}

		/// <summary>
		/// Wraps past the end, so with three documents index 2 goes to 0. DocViewMan_Activate does
		/// not reorder _Documents, so the cycle walks a fixed order until EndSwitchingDocument.
		/// </summary>
		public void SwitchToNextDocument()
		{
			if( _SwitchingDocument_Index < _Documents.Count-1 )
				_SwitchingDocument_Index++;
			else
				_SwitchingDocument_Index = 0;

			DocViewMan_Activate( _Documents[_SwitchingDocument_Index] );
		}

		/// <summary>
		/// Wraps before the start, so index 0 goes to Count-1.
		/// </summary>
		public void SwitchToPreviousDocument()
		{
			if( 0 < _SwitchingDocument_Index )
				_SwitchingDocument_Index--;
			else
				_SwitchingDocument_Index = _Documents.Count-1;

			DocViewMan_Activate( _Documents[_SwitchingDocument_Index] );
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Changes only the active document's file type. The menu checks are set here directly: the
		/// clicked item is checked and all the others are cleared.
		/// </summary>
		void EditModeMenuItem_Click( object sender, EventArgs e )
		{
			MyMenuItem menuItem = (MyMenuItem)sender;
			
			// set active document's filetype
			ActiveDocument.FileType = (IFileType)menuItem.Tag;
			
			// update ui
			foreach( MyMenuItem mi in _MainForm.EditModeMenu.MenuItems )
			{
				if( mi != menuItem )
					mi.Checked = false;
			}
			menuItem.Checked = true;
		}

		/// <summary>
		/// The editor's Tag holds its Document. Refreshing it rebuilds the window-menu text from
		/// doc.ToString() and repaints the tabs.
		/// </summary>
		void Document_DirtyStateChanged( object sender, EventArgs e )
		{
			ITextEditor ctrl = (ITextEditor)sender;
			DocViewMan_UpdateUI( (Document)ctrl.Tag );
		}
		#endregion

		#region Util
		/// <summary>
		/// Offers Yes and No only. ReloadDocument goes on only when the answer is Yes.
		/// </summary>
		DialogResult ConfirmDiscardChanges( Document doc )
		{
			string format = Localizer.TryGetString( "AiBEditForm.Msg_DiscardChanges",
													"{0} was changed. Are you sure to discard changes?" );
			return NbsMessageBox.Show( _MainForm,
										string.Format(format, doc.FileName),
										MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation );
		}
		#endregion
		#endregion

		#region Document Operation
		#region Event Handlers
		/// <summary>
		/// Asks about each modified document in list order. A Cancel, or a Yes whose save fails,
		/// cancels the form close and leaves every document open, including any already saved. Only
		/// when every prompt passes are the documents disposed, and that happens without
		/// DocViewMan_Remove.
		/// </summary>
		void Form_Closing( object sender, ComponentModel.CancelEventArgs e )
		{
			// close all
			foreach( Document doc in _Documents )
			{
				if( doc.IsModified )
				{
					DialogResult result = Utl.AskToSaveDocument( _MainForm, doc );
					if( result == DialogResult.Yes )
					{
						if( SaveDocument( doc ) == false )
							result = DialogResult.Cancel;
					}
					if( result == DialogResult.Cancel )
					{
						e.Cancel = true;
						return;
					}
				}
			}
			// Removing from the end keeps the indexes valid as the list shrinks.
			while( 0 < _Documents.Count )
			{
				_Documents[_Documents.Count - 1].Dispose();
				_Documents.RemoveAt( _Documents.Count - 1 );
			}
			_ActiveDocument = null;
		}

		/// <summary>
		/// Location and size are stored only when the window is not maximized, so the last normal
		/// bounds are kept. The config is saved before braille is released.
		/// </summary>
		void Form_Closed( object sender, EventArgs e )
		{
			// remember the state of window
			if( _MainForm.WindowState == FormWindowState.Maximized )
			{
				AppConfig.WindowMaximized = true;
			}
			else
			{
				AppConfig.WindowMaximized = false;
				AppConfig.WindowLocation = _MainForm.Location;
				AppConfig.WindowSize = _MainForm.Size;
			}

			// save config
			AppConfig.SaveConfig();

			// release braille
			EndUsingBraille();
		}

		/// <summary>
		/// Stops speech from that speaker, if it is running, when the form first appears.
		/// </summary>
		void Form_Shown( object sender, EventArgs e )
		{
			if( JawsSpeaker.IsAlive() )
				JawsSpeaker.Instance.Stop();
		}

		/// <summary>
		/// Looks for documents whose file on disk is newer than their last save. All the questions
		/// are asked first, and the accepted reloads run afterwards. The flag is set on entry and
		/// cleared at the end, so an activation that arrives in between is ignored.
		/// </summary>
		void Form_Activated( object sender, EventArgs e )
		{
			if( Utl.InterlockedSetFlagTrue(this, ref _ProcessingActivatedEvent) == false )
				return;

			// check living and updated state of all documents
			List<Document> docsToReload = new List<Document>( _Documents.Count );
			foreach( Document doc in _Documents )
			{
				// File.Exists is false for untitled documents with no path, so they are skipped.
				if( File.Exists(doc.Path) && doc.LastSaveTime < File.GetLastWriteTime(doc.Path) )
				{
					DialogResult result = Form_Activated_ConfirmReload( doc );
					if( result == DialogResult.Yes )
					{
						docsToReload.Add( doc );
					}
				}
			}

			// reload all marked documents
			foreach( Document doc in docsToReload )
			{
				// The caret is read before the reload so it can be put back at the same line and
				// column afterwards.
				int currentLine, currentColumn;
				doc.GetCaretIndex( out currentLine, out currentColumn );
				
				// if reloaded, restore caret position
				bool reloaded = ReloadDocument( doc );
				if( reloaded )
				{
					doc.SetCaretIndex( currentLine, currentColumn );
					doc.Editor.ScrollToCaret();
				}
			}

			// resume accessing to display if using brailler
			if( AppConfig.UsingBraille )
			{
				BeginUsingBraille();
				TextEditorBrailler.Inst.UpdateDisplay();
			}

			_ProcessingActivatedEvent = false;
		}

		DialogResult Form_Activated_ConfirmReload( Document doc )
		{
			string format = Localizer.TryGetString( "AiBEditForm.Msg_UpdatedByOtherProcess",
													"{0} was modified by other program. Reload file?" );
			string msg = string.Format( format, Path.GetFileName(doc.Path) );
			return NbsMessageBox.Show( _MainForm,
										msg,
										MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation );
		}

		/// <summary>
		/// Only unlocks the display. The engine stays attached, and the next Form_Activated locks
		/// it again through BeginUsingBraille.
		/// </summary>
		void Form_Deactivate( object sender, EventArgs e )
		{
			// unlock display
			//  BG -> MAIN is handled by TextEditorBrailler (TelnoRix.AT.NSB)
			if( AppConfig.UsingBraille
			&&  NbsEngine.Instance != null && NbsEngine.Instance.IsAttached )
				NbsEngine.Instance.Unlock();
		}
		#endregion

		#region Braille
		/// <summary>
		/// On a missing engine or an AttachFailedException, UsingBraille is turned off in both
		/// AppConfig and the form and the user is told. Other exceptions are not caught here.
		/// </summary>
		public void BeginUsingBraille()
		{
			if( NbsEngine.Installed == false )
			{
				AppConfig.UsingBraille = _MainForm.UsingBraille = false;
				string msg = Localizer.TryGetString( "AiBEditForm.Msg_NBSEngineNotInstalled",
													 "NBS Engine is not installed." );
				NbsMessageBox.Show( _MainForm, msg,
									MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return;
			}

			try
			{
				NbsEngine.Instance.DeviceConfig = AppConfig.DeviceConfig;
				NbsEngine.Instance.AttachToServer();
				NbsEngine.Instance.Lock();
				NbsEngine.Instance.BrailleConfig = AppConfig.BrailleConfig;
				// The flag is set once attach, lock and config have all succeeded, just before the
				// first display update.
				AppConfig.UsingBraille = _MainForm.UsingBraille = true;
				NbsEngine.Instance.UpdateDisplay();
			}
			catch( AttachFailedException ex )
			{
				string msg = string.Format( _Msg_FailedToInitializeBrailleDisplay, ex.Message );
				NbsMessageBox.Show( _MainForm, msg,
									MessageBoxButtons.OK, MessageBoxIcon.Hand );
				AppConfig.UsingBraille = _MainForm.UsingBraille = false;
			}
		}

		/// <summary>
		/// Clears the display and pauses the calling thread about 80 ms before detaching; Join on
		/// the current thread returns only after the timeout. UsingBraille is turned off
		/// afterwards.
		/// </summary>
		public void EndUsingBraille()
		{
			NbsEngine.Instance.ClearDisplay();
			Thread.CurrentThread.Join( 80 );
			NbsEngine.Instance.DetachFromServer();
			AppConfig.UsingBraille = _MainForm.UsingBraille = false;
		}

		/// <summary>
		/// If the device changed, TenyakuMaxWidth is set to the new device's cell count. When
		/// braille is in use, it is stopped, paused about 2 seconds and started again so that the
		/// new device config is used for the attach.
		/// </summary>
		public void ConfigureBrailleDevice()
		{
			BrailleDevice oldDevice = AppConfig.DeviceConfig.Device;
			using( DeviceConfigForm dlg = new DeviceConfigForm( AppConfig.DeviceConfig ) )
			{
				dlg.StartPosition = FormStartPosition.CenterParent;
				DialogResult ret = dlg.ShowDialog( _MainForm );
				if( ret != DialogResult.OK )
					return;

				AppConfig.DeviceConfig = dlg.DeviceConfig;
				if( oldDevice != AppConfig.DeviceConfig.Device )
					AppConfig.BrailleConfig.TenyakuMaxWidth = AppConfig.DeviceConfig.CellCount;
			}
			if( AppConfig.UsingBraille )
			{
				EndUsingBraille();
				Thread.CurrentThread.Join(2000);
				BeginUsingBraille();
			}
		}

		/// <summary>
		/// On OK, the braille system settings go to AppConfig and to a live engine. Cancel returns
		/// before the display refresh.
		/// </summary>
		public void ConfigureBrailleSystem()
		{
			using( BrailleConfigForm dlg = new BrailleConfigForm(AppConfig.BrailleConfig) )
			{
				dlg.StartPosition = FormStartPosition.CenterParent;
				DialogResult ret = dlg.ShowDialog( _MainForm );
				if( ret != DialogResult.OK )
					return;

				AppConfig.BrailleConfig = dlg.BrailleConfig;
				if( NbsEngine.Instance != null )
					NbsEngine.Instance.BrailleConfig = AppConfig.BrailleConfig;
			} // using

			TextEditorBrailler.Inst.UpdateDisplay();
		}
		#endregion

		#region Basis of Doc Handling
		/// <summary>
		/// Shows only the exception's message, with an error icon.
		/// </summary>
		void Alert( Exception ex )
		{
			NbsMessageBox.Show( _MainForm, ex.Message,
								MessageBoxButtons.OK, MessageBoxIcon.Hand );
		}

		/// <summary>
		/// A new document gets the file type for a null type name and the current editor settings.
		/// It is not yet registered in _Documents or shown.
		/// </summary>
		Document CreateDocument()
		{
			Document doc = new Document();
			doc.FileType = FileTypeRepository.GetByTypeName( null );
			ApplyEditorConfig( doc );
			return doc;
		}
		#endregion

		#region Doc Handling
		/// <summary>
		/// Each call takes the next number; the third call names its document "Untitled3". The
		/// document is added and then made active.
		/// </summary>
		public void CreateUntitledDocument()
		{
			Document doc = CreateDocument();
			doc.DisplayName = "Untitled" + (_UntitledDocumentNum++);
			DocViewMan_Add( doc );
			DocViewMan_Activate( doc );
		}

		/// <summary>
		/// Returns true when the user cancelled, in which case the document stays active, and false
		/// once it is closed. After a close, the front document is activated and its name spoken.
		/// With nothing left, the form title is reset, the edit and window-switch menus are
		/// disabled and the braille display is cleared.
		/// </summary>
		public bool CloseDocument()
		{
			bool cancelled;

			Document doc = _ActiveDocument;
			cancelled = CloseDocument( doc );
			if( cancelled )
			{
				_ActiveDocument = doc;
				return true;
			}
			else
			{
				if( 0 < _Documents.Count )
				{
					// CloseDocument(doc) may already have activated a neighbour. This then
					// switches to the front of the list instead.
					DocViewMan_Activate( _Documents[0] );
					AutoSpeaker.Instance.Speak( ActiveDocument.DisplayName );
				}
				else
				{
					_MainForm.ResetText();
					_MainForm.EnableEditMenuItems( false );
					_MainForm.EnableWindowSwitchMenuItems( false );

					// release display
					if( NbsEngine.Instance != null )
						NbsEngine.Instance.ClearDisplay();
				}
				return false;
			}
		}

		/// <summary>
		/// Returns true when the close was cancelled, either by Cancel or by a Yes whose save
		/// failed. No discards the changes. A null document returns false and does nothing. Only
		/// documents with a file are added to the MRU list.
		/// </summary>
		public bool CloseDocument( Document doc )
		{
			if( doc == null )
				return false;

			bool saved;

			// If is modified, confirm to save.
			// Even if "No" is selected, operation should be continued.
			if( doc.IsModified )
			{
				DialogResult result = Utl.AskToSaveDocument( _MainForm, doc );
				if( result == DialogResult.Yes )
				{
					saved = SaveDocument( doc );
					if( saved == false )
						return true;
				}
				else if( result == DialogResult.Cancel )
				{
					return true;
				}
			}

			// close
			AutoSpeaker.Instance.Stop();
			AutoSpeaker.Instance.Speak( "Close" );
			if( doc.IsNewFile == false )
				AppConfig.AddMru( doc );
			// The index is taken before removal so that a neighbour can be chosen. With A,B,C,
			// closing C at index 2 activates B, and closing A at index 0 activates B, which moved
			// into index 0. Closing the last document gives -1 and leaves nothing active.
			int idx = _Documents.IndexOf( doc );
			DocViewMan_Remove( doc );
			if( ActiveDocument == doc )
			{
				if( _Documents.Count <= idx )
					idx = _Documents.Count - 1;
				if( 0 <= idx )
					DocViewMan_Activate( _Documents[idx] );
				else
					_ActiveDocument = null;
			}
			// Disposed only after it has been removed from the list, the menus and the tab bar.
			doc.Dispose();

			return false;
		}

		#region Doc OPENING
		/// <summary>
		/// A typed name that does not exist is first created as an empty file, so there is a file
		/// to open. These catches cover the dialog, the file creation and the path lookups. Load
		/// errors from doc.Open are reported inside the three-argument overload.
		/// </summary>
		public void OpenDocument()
		{
			try
			{
				string path;
				Encoding enc;
				bool withBom;

				// select file path and ... etc.
				using( OpenFileDialog dlg = new OpenFileDialog() )
				{
					dlg.StartPosition = FormStartPosition.CenterParent;
					dlg.Filter = FileSelectionFilter;
					dlg.FilterIndex = 1;
					if( ActiveDocument != null )
					{
						if( File.Exists(ActiveDocument.Path) )
							dlg.InitialDirectory = Path.GetDirectoryName( ActiveDocument.Path );
						dlg.FileName = ActiveDocument.FileName;
					}
					DialogResult ret = dlg.ShowDialog( _MainForm );
					if( ret == DialogResult.Cancel )
					{
						// The braille display is refreshed on the cancel path and on each caught
						// error.
						TextEditorBrailler.Inst.UpdateDisplay();
						return;
					}
					if( File.Exists(dlg.FileName) == false )
					{ // maybe typed a file name which does not exist
						File.Create( dlg.FileName ).Close();
					}
					path = dlg.FileName;
					enc = dlg.Encoding;
					withBom = dlg.WithBom;
				} // using

				// try to open, and sets related informations
				OpenDocument( path, enc, withBom );
			}
			catch( IOException ex )
			{
				Alert( ex );
				TextEditorBrailler.Inst.UpdateDisplay();
			}
			catch( UnauthorizedAccessException ex )
			{
				Alert( ex );
				TextEditorBrailler.Inst.UpdateDisplay();
			}
			catch( NotSupportedException ex )
			{
				Alert( ex );
				TextEditorBrailler.Inst.UpdateDisplay();
			}
			catch( System.Security.SecurityException ex )
			{
				Alert( ex );
				TextEditorBrailler.Inst.UpdateDisplay();
			}
		}

		/// <summary>
		/// Returns true when the file ends up open and active, including when it was already open.
		/// </summary>
		public bool OpenDocument( string filePath )
		{
			return OpenDocument( filePath, null, false );
		}

		/// <summary>
		/// Every return path that is reached calls NbsEngine EndUpdate to balance the BeginUpdate
		/// below. A document already open under the same path is only activated.
		/// </summary>
		bool OpenDocument( string filePath, Encoding encoding, bool withBom )
		{
			Document doc;
			int line = 0, col = 0;
			IFileType fileType = null;

			// suppress braille display update
			NbsEngine.Instance.BeginUpdate();

			// fetch path string exactly formed with current case type of each character
			//  ..so that false-detecting of update of editing file can be avoidable.
			filePath = Utl.ReGetFilePath( filePath );

			// if the document is already opended, just activate it
			Document existingDoc = Utl.FindDocumentByPath( _Documents, filePath );
			if( existingDoc != null )
			{
				DocViewMan_Activate( existingDoc );
				NbsEngine.Instance.EndUpdate();
				return true;
			}

			// fetch encoding
			AppConfig.GetMruFileInfo( filePath, ref encoding, ref withBom, ref line, ref col );
			// fileType is still null at this point, so the type comes from the file path.
			if( fileType == null )
				fileType = FileTypeRepository.GetByFilePath( filePath );

			// create and init document instance
			doc = CreateDocument();
			try
			{
				doc.Open( filePath, encoding, withBom );
				doc.FileType = fileType;
				doc.SetCaretIndex( line, col );
				doc.Editor.ScrollToCaret();
			}
			catch( Exception ex ) when( ex is IOException || ex is UnauthorizedAccessException )
			{
				NbsEngine.Instance.EndUpdate();
				Utl.AlertFailedToOpenFile( _MainForm,
										   Path.GetFileName(filePath),
										   ex );
				doc.Dispose();
				return false;
			}

			// Remenber the file path
			AppConfig.AddMru( doc );

			// clear dirty flag (it might be already set true by caret operation)
			doc.Editor.IsDirty = false;

			// add to manager
			DocViewMan_Add( doc );
			// An active untitled document is replaced by the opened file. The new document is
			// added first, then the untitled one is removed and disposed.
			if( _ActiveDocument != null && _ActiveDocument.IsNewFile )
			{
				DocViewMan_Remove( _ActiveDocument );
				_ActiveDocument.Dispose();
				_ActiveDocument = null;
			}
			DocViewMan_Activate( doc );

			// notify braille display of the change
			TextEditorBrailler.Inst.UpdateDisplay();

			// speak
			if( AutoSpeaker.IsAlive() )
			{
				// The announcement is made only when the speaker instance is alive.
				string msgOpened = Localizer.TryGetString("Msg_Opened", "{0} was opened.");
				AutoSpeaker.Instance.Stop();
				AutoSpeaker.Instance.Speak( string.Format(msgOpened, ActiveDocument.DisplayName) );
			}

			// resume braille update
			NbsEngine.Instance.EndUpdate();

			return true;
		}
		#endregion
		#region Doc SAVING
		/// <summary>
		/// A document with no path is made the active one and goes through Save As, which saves the
		/// active document.
		/// </summary>
		public bool SaveDocument( Document doc )
		{
			if( doc.Path == null )
			{
				DocViewMan_Activate( doc );
				return SaveDocumentAs();
			}
			else if( doc.IsModified == false )
				return true;

			// re-save to current file
			bool saved = SaveDocument( doc, doc.Path, doc.Encoding, doc.WithBom, doc.EolCode );
			if( saved == false )
				return false;

			// update UI
			DocViewMan_UpdateUI( doc );

			return true;
		}

		/// <summary>
		/// Saves the active document. A Cancel returns false. After writing there are three cases:
		/// the target is the active document's own file (plain overwrite); the target is another
		/// open document (the active one is closed and the other activated, and Form_Activated then
		/// runs its disk-change check, which can offer to reload it); or the target is a new path
		/// (the file type is taken from that path).
		/// </summary>
		public bool SaveDocumentAs()
		{
			bool saved;
			string path;
			Encoding enc;
			bool withBom;
			EolCode eol;

			// ask user for target path etc.
			using( SaveFileDialog dlg = new SaveFileDialog() )
			{
				dlg.StartPosition = FormStartPosition.CenterParent;
				dlg.FileName = ActiveDocument.FileName;
				dlg.Filter = FileSelectionFilter;
				dlg.Encoding = ActiveDocument.Encoding;
				dlg.WithBom = ActiveDocument.WithBom;
				dlg.EolCode = ActiveDocument.EolCode;
				if( File.Exists(ActiveDocument.Path) )
					dlg.InitialDirectory = Path.GetDirectoryName( ActiveDocument.Path );
				DialogResult dlgRet = dlg.ShowDialog( _MainForm );
				if( dlgRet == DialogResult.Cancel )
					return false;
		
				// backup options
				path = dlg.FileName;
				enc = dlg.Encoding;
				withBom = dlg.WithBom;
				eol = dlg.EolCode;
			} // using

			// save
			Document doc = Utl.FindDocumentByPath( _Documents, path );
			saved = SaveDocument( ActiveDocument, path, enc, withBom, eol );
			if( saved == false )
				return false;

			// main window update
			// if other opened one is reloaded...
			if( doc == ActiveDocument )
			{ // overwrite operation
				_MainForm.ResetText();
				_MainForm.TabControl.Refresh();
			}
			else if( doc != null )
			{ // " save as " operation
				CloseDocument();
				DocViewMan_Activate( doc );

				// resume Activated event management which is supressed by CloseDocument.
				Form_Activated( this, EventArgs.Empty );
			}
			else
			{
				ActiveDocument.FileType = FileTypeRepository.GetByFilePath( path );
				DocViewMan_UpdateUI( ActiveDocument );
			}

			return true;
		}
		
		/// <summary>
		/// On success the file is added to the MRU list and the dirty flag is cleared. On access
		/// denial, the read-only attribute is checked to give a specific message. If the attributes
		/// cannot be read, the general save failure is shown instead. Every caught failure returns
		/// false.
		/// </summary>
		bool SaveDocument( Document doc, string filePath, Encoding encoding, bool withBom, EolCode eolCode )
		{
			// save
			try
			{
				doc.Save( filePath, encoding, withBom, eolCode );
			}
			catch( UnauthorizedAccessException ex )
			{
				try
				{ // check readonly of the file
					FileAttributes attr = File.GetAttributes( filePath );
					if( (attr & FileAttributes.ReadOnly) != 0 )
					{
						Utl.AlertFailedToSaveFile_ReadOnly( _MainForm, filePath );
						return false;
					}
				}
				catch{} // ignore error to fetch attribute

				Utl.AlertFailedToSaveFile( _MainForm, ex );
				return false;
			}
			catch( System.Security.SecurityException ex )
			{
				Utl.AlertFailedToSaveFile( _MainForm, ex );
				return false;
			}
			catch( IOException ex )
			{
				Utl.AlertFailedToSaveFile( _MainForm, ex );
				return false;
			}

			// remenber the file path
			AppConfig.AddMru( doc );

			// clear dirty flag
			doc.Editor.IsDirty = false;

			return true;
		}
		#endregion

		public bool ReloadDocument( Document doc )
		{
			return ReloadDocument( doc, null, false );
		}

		/// <summary>
		/// A document with no path beeps and returns false. A modified one needs a Yes to discard;
		/// clearing the dirty flag then keeps the CloseDocument call on a read error from asking to
		/// save. On a read error the document is closed and false is returned.
		/// </summary>
		public bool ReloadDocument( Document doc, Encoding encoding, bool withBom )
		{
			if( doc.Path == null )
			{ // do nothing for newfile
				Win32.MessageBeep_Notify();
				return false;
			}

			if( doc.IsModified )
			{
				DialogResult result = ConfirmDiscardChanges( doc );
				if( result != DialogResult.Yes )
					return false;
				doc.Editor.IsDirty = false;
			}

			// re-open document
			try
			{
				doc.Reload( encoding, withBom );
			}
			catch( IOException ex )
			{
				Utl.AlertFailedToOpenFile( _MainForm,
										   Path.GetFileName(doc.Path),
										   ex );
				CloseDocument( doc );
				return false;
			}
			catch( UnauthorizedAccessException ex )
			{
				Utl.AlertFailedToOpenFile( _MainForm,
										   Path.GetFileName(doc.Path),
										   ex );
				CloseDocument( doc );
				return false;
			}

			// re-binding
			_MainForm.ResetText();
			_MainForm.TabControl.Refresh();

			return true;
		}
		#region Doc Exporting
		/// <summary>
		/// The converter must be both installed and initialized. The export uses the selection, or
		/// the whole text when nothing is selected, and stops with a message when both are empty.
		/// </summary>
		public void ExportDocument()
		{
			// check if required dlls are ready
			if( BrlCvt.Installed == false )
			{
				NbsMessageBox.Show( MainForm, _Msg_BrailleConverterNotInstalled,
									MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				return;
			}
			if( BrlCvt.Initialized == false )
			{
				NbsMessageBox.Show( MainForm, _Msg_BrailleConverterFailedToInitialized,
									MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				return;
			}

			// fetch selected string or whole content of current document
			string docStr = ActiveDocument.Editor.SelectedText;
			if( docStr == string.Empty )
			{
				docStr = ActiveDocument.Editor.GetText( EolCode.None );
				if( docStr == string.Empty )
				{
					NbsMessageBox.Show( _Msg_NoCharactersToExport );
					return;
				}
			}

			// ask the way to convert
			using( ExportFileDialog dlg = new ExportFileDialog() )
			{
				dlg.StartPosition = FormStartPosition.CenterParent;
				if( ActiveDocument != null )
				{
					if( File.Exists(ActiveDocument.Path) )
						dlg.InitialDirectory = Path.GetDirectoryName( ActiveDocument.Path );
					dlg.FileName = ActiveDocument.FileName;
				}
				DialogResult dlgRet = dlg.ShowDialog( MainForm );
				if( dlgRet != DialogResult.OK )
					return;

				// convert
				ExportDocument( docStr, dlg.FileName, dlg.FileFormat, dlg.ConversionParam );
			}
		}

		/// <summary>
		/// The text is written to a temporary file as Shift_JIS, which BrlCvt.ConvertFromKanji then
		/// converts into outputPath. Any exception from either step is shown to the user and not
		/// rethrown.
		/// </summary>
		void ExportDocument( string content, string outputPath, FileFormat outputFormat, BrlCvtParam convParam )
		{
			try
			{
				// write out specified string into a temporally file
				File.WriteAllText( AppConfig.ExportTempFilePath, content, Encoding.GetEncoding("Shift_JIS") );

				// convert
				BrlCvt.ConvertFromKanji( AppConfig.ExportTempFilePath, outputPath, outputFormat, convParam );
			}
			catch( Exception ex )
			{
				NbsMessageBox.Show( MainForm, ex.Message,
									MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}
		#endregion
		#endregion
		#endregion

		#region Doc View Management
		/// <summary>
		/// Registers a document in the window menu, the tab bar, the speech reader, the braille
		/// output and the editor panel. It then hooks the editor events, inserts the document at
		/// the front of _Documents and refreshes its entry. It does not activate the document.
		/// </summary>
		void DocViewMan_Add( Document doc )
		{
			// add entry for new document to window menu
			MyMenuItem wndMenuItem = new MyMenuItem();
			int visMenuItemCount = _MainForm.WindowMenu.MenuItems.Count;
			wndMenuItem.Tag = doc;
			wndMenuItem.Click += new EventHandler( DocMenu_Click );
			// The window menu holds four fixed items before the document entries, so the first
			// document gets "&0". The number is the entry's place; a close renumbers the rest.
			wndMenuItem.Text = string.Format( "&{0} {1}", visMenuItemCount - 4, doc.ToString() );
			_MainForm.WindowMenu.MenuItems.Add( wndMenuItem );

			// add entry for new document to tab bar
			_MainForm.TabControl.Add( doc );
			_MainForm.TabControl.Select( doc );

			// add editor into the window
			if( doc.Editor is AzukiEdit )
			{
				_AzukiEditReader.Add( (AzukiEdit)doc.Editor );
			}
			// Every editor is registered with the braille output, whatever its type.
			TextEditorBrailler.Inst.Add( doc.Editor );
			Control editor = (Control)doc.Editor;
			// All editors share this panel, filling it. DocViewMan_Activate shows the active
			// editor and hides the previous one.
			_MainForm.TextBoxPanel.Controls.Add( editor );

			// enable menu items related to editing
			if( _Documents.Count == 1 )
			{
				_MainForm.EnableEditMenuItems( true );
				_MainForm.EnableWindowSwitchMenuItems( true );
				_MainForm.EnableReloadMenuItem( doc.IsNewFile == false );
			}

			// hook events of the control
			editor.Dock = DockStyle.Fill;
			editor.KeyUp += DocViewMan_Control_KeyUp;
			doc.Editor.DirtyStateChanged += Document_DirtyStateChanged;

			// Register document instance at first of list
			_Documents.Insert( 0, doc );

			// update UI
			DocViewMan_UpdateUI( doc );
		}

		/// <summary>
		/// Numbers the entry by its menu position. For example, an entry at index 6 becomes
		/// "&amp;2". The first-document menu enabling also runs here, after the insert.
		/// </summary>
		void DocViewMan_UpdateUI( Document doc )
		{
			// update child window title
			MyMenuItem mi = Utl.FindWindowMenuItem( _MainForm, doc );
			mi.Text = string.Format( "&{0} {1}", mi.Index - 4, doc.ToString() );

			// update tab window
			_MainForm.TabControl.Invalidate();
			_MainForm.ResetText();

			// first opned document update
			if( _Documents.Count == 1 )
			{
				_MainForm.EnableEditMenuItems( true );
				_MainForm.EnableWindowSwitchMenuItems( true );
				_MainForm.EnableReloadMenuItem( doc.IsNewFile == false );
			}
		}

		/// <summary>
		/// Undoes the registrations made by DocViewMan_Add. It neither disposes the document nor
		/// changes _ActiveDocument; callers do both. Afterwards every remaining entry is renumbered
		/// so the menu numbers stay contiguous.
		/// </summary>
		void DocViewMan_Remove( Document doc )
		{
			// disable control to do not allow user's input...
			// because rare case fires a bug that "not disabled text box
			// receives key up event even after disposed".
			Control ctrl = (Control)doc.Editor;
			ctrl.Enabled = false;

			// remove the control from UI
			_MainForm.Controls.Remove( ctrl );
			Utl.RemoveDocumentFromWindowMenu( _MainForm, doc );
			_MainForm.TabControl.Remove( doc );
			if( doc.Editor is AzukiEdit )
			{
				_AzukiEditReader.Remove( (AzukiEdit)doc.Editor );
			}
			TextEditorBrailler.Inst.Remove( doc.Editor );

			// unhook events
			doc.Editor.DirtyStateChanged -= Document_DirtyStateChanged;

			// remove it from registered documents
			_Documents.Remove( doc );
			foreach( Document other in _Documents )
				DocViewMan_UpdateUI( other );
		}

		/// <summary>
		/// インサートキー押下時のみ反応するイベントハンドラです。
		/// </summary>
		void DocViewMan_Control_KeyUp( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			// Only the Insert key is acted on. The spoken message is chosen from IsOverwriteMode
			// as read at key-up.
			if( e.KeyData == System.Windows.Forms.Keys.Insert )
			{
				AutoSpeaker.Instance.Stop();
				if( ActiveDocument.IsOverwriteMode )
					AutoSpeaker.Instance.Speak( _Msg_OverwriteModeOff );
				else
					AutoSpeaker.Instance.Speak( _Msg_OverwriteModeOn );
			}
		}

		/// <summary>
		/// Returns at once if the document is already active. Braille updates are held back while
		/// the new editor is shown and focused, the old one hidden, and the tab, title, window-menu
		/// checks, reload menu, edit-mode menu and MRU menu are updated. The order of _Documents is
		/// not changed.
		/// </summary>
		public void DocViewMan_Activate( Document doc )
		{
			Document oldDoc = _ActiveDocument;

			// Do not waste time
			if( ActiveDocument == doc )
				return;

			// suppress braille update while operation
			NbsEngine.Instance.BeginUpdate();

			// bring to focus forcibly because menu item click
			// seems to take focus away from main window.
			_ActiveDocument = doc;
			doc.Editor.Show();
			doc.Editor.Select();
			doc.Editor.Focus();

			// hide currently active editor...
			if( oldDoc != null )
			{
				oldDoc.Editor.Hide();

				// update document list
				MenuItem menuItem = Utl.FindWindowMenuItem( _MainForm, oldDoc );
				if( menuItem != null )
					menuItem.Checked = false;
			}

			// update workarea
			_MainForm.TabControl.Select( doc );
			_MainForm.TabControl.Invalidate();
			_MainForm.ResetText(); // re-set text out

			// update document list
			Utl.FindWindowMenuItem( _MainForm, doc ).Checked = true;

			// update recovery menu
			_MainForm.EnableReloadMenuItem( doc.Path != null );

			// update edit mode menu
			UpdateEditModeMenu();

			// update MRU file list
			UpdateMruFileMenu();

			// resume braille output
			NbsEngine.Instance.EndUpdate();
		}
		#endregion

		#region Utility
		class Utl
		{
			/// <summary>
			/// Tests and sets the flag under a lock on lockObj. Only the caller that turns it from
			/// false to true gets true, and that caller must clear the flag itself.
			/// </summary>
			public static bool InterlockedSetFlagTrue( object lockObj, ref bool flag )
			{
				lock( lockObj )
				{
					bool succeeded = false;
					if( flag == false )
					{
						flag = true;
						succeeded = true;
					}
					return succeeded;
				} // lock( lockObj )
			}

			/// <summary>
			/// Matches Tag by reference and returns null when no entry holds the document.
			/// </summary>
			public static MyMenuItem FindWindowMenuItem( AiBEditForm form, Document doc )
			{
				foreach( MyMenuItem mi in form.WindowMenu.MenuItems )
				{
					if( mi.Tag == doc )
						return mi;
				}
				return null;
			}

			public static void RemoveDocumentFromWindowMenu( AiBEditForm form, Document doc )
			{
				MyMenuItem mi = FindWindowMenuItem( form, doc );
				form.WindowMenu.MenuItems.Remove( mi );
				// Clearing Tag drops the menu item's reference to the document.
				mi.Tag = null; // .. to make document instance released from memory
				mi.Dispose();
			}

			public static void AlertFailedToOpenFile( AiBEditForm form, string fileName, Exception ex )
			{
				string fmtMessage = AppLogic.Localizer.TryGetString(
										"AiBEditForm.Msg_FailedToOpenFile",
										"Failed to open file \"{0}\". {1}" );
				NbsMessageBox.Show( form, string.Format(fmtMessage, fileName, ex.Message),
									MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}

			public static void AlertFailedToSaveFile_ReadOnly( AiBEditForm form, string filePath )
			{
				string fmtMessage = AppLogic.Localizer.TryGetString(
										"AiBEditForm.Msg_CannotWriteToReadonlyFile",
										"Cannot write into a read only file. {0} is readonly." );
				NbsMessageBox.Show( form,
									string.Format(fmtMessage, filePath) );
			}

			public static void AlertFailedToSaveFile( AiBEditForm form, Exception ex )
			{
				string fmtMessage = AppLogic.Localizer.TryGetString(
										"AiBEditForm.Msg_FailedToSaveFile",
										"Failed to save file. {0}" );
				NbsMessageBox.Show( form,
									string.Format(fmtMessage, ex.Message) );
			}

			/// <summary>
			/// Offers Yes, No and Cancel. Callers save on Yes, discard on No and stop on Cancel.
			/// </summary>
			public static DialogResult AskToSaveDocument( AiBEditForm form, Document doc )
			{
				// create message
				string msg;
				string fmtMessage = AppLogic.Localizer.TryGetString(
										"AiBEditForm.Msg_NotSavedYet",
										"{0} has been modified. Save before close?" );
				msg = string.Format(fmtMessage, doc.DisplayName);
		
				// show message
				return NbsMessageBox.Show( form,
										   msg,
										   MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk );
			}

			/// <summary>
			/// Uses exact, case-sensitive string equality and returns the first match or null.
			/// </summary>
			public static Document FindDocumentByPath( List<Document> docs, string filePath )
			{
				foreach( Document doc in docs )
				{
					if( doc.Path == filePath )
						return doc;
				}
				return null;
			}

			/// <summary>
			/// Returns the path unchanged when no file exists there. Otherwise it searches the
			/// absolute directory with the name as pattern and returns the first result. Only the
			/// name part takes the case stored on disk; the directory part keeps the case given.
			/// </summary>
			public static string ReGetFilePath( string filePath )
			{
				if( File.Exists(filePath) == false )
					return filePath;

				// fetch dir part
				string directory = Path.GetDirectoryName( filePath );
				directory = Path.GetFullPath( directory );

				// fetch name part
				string name = Path.GetFileName( filePath );

				// fetch genuine file path
				return Directory.GetFiles( directory, name )[0];
			}
		} // class Utl
		#endregion
	}
}
