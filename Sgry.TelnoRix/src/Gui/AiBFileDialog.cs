using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// The suite's file dialog, made of plain controls that the braillers can show: a view of
	/// the current folder (its parent, sub folders to enter, and the files matching the filter),
	/// a file name box, a filter list and a panel that derived dialogs fill with their options.
	/// </summary>
	public class AiBFileDialog : AiBDialogBase
	{
		#region Fields
		protected Panel _CustomPanel = new Panel();
		protected Button _OkButton = new Button();
		protected Button _CancelButton = new Button();
		protected ControlBrailler _ControlBrailler = new ControlBrailler();
		ListBoxBrailler _ListBoxBrailler = new ListBoxBrailler();
		TextBoxBrailler _TextBoxBrailler = new TextBoxBrailler();
		ComboBoxBrailler _ComboBoxBrailler = new ComboBoxBrailler();
		Label _FolderLabel = new Label();
		ListBox _FileList = new ListBox();
		Label _FileNameLabel = new Label();
		TextBox _FileNameBox = new TextBox();
		Label _FilterLabel = new Label();
		ComboBox _FilterCombo = new ComboBox();
		Localizer _Localizer = new Localizer();
		string[] _Patterns = new string[0];
		int _FilterIndex;
		string _Folder;
		string _FileName = "";
		string _InitialDirectory;
		#endregion

		public AiBFileDialog()
		{
			_Localizer.LoadResourceFile( "CommonUtl" );
			InitializeComponent();
			SetupCustomPanel();
			int buttonTop = _CustomPanel.Bottom + 8;
			_OkButton.Location = new Point( 304, buttonTop );
			_CancelButton.Location = new Point( 392, buttonTop );
			ClientSize = new Size( 480, buttonTop + 32 );
			LocalizeComponent();
		}

		#region Properties
		/// <summary>
		/// Gets or sets the file name; after OK, the full path of the chosen file.
		/// </summary>
		public string FileName
		{
			get{ return _FileName; }
			set{ _FileName = (value == null) ? "" : value; }
		}

		/// <summary>
		/// Sets the folder shown first; the current folder when it is not set.
		/// </summary>
		public string InitialDirectory
		{
			set{ _InitialDirectory = value; }
		}

		/// <summary>
		/// Sets the filters as "description|pattern;pattern|description|pattern...".
		/// </summary>
		public string Filter
		{
			set
			{
				string[] parts = value.Split( '|' );
				_Patterns = new string[parts.Length / 2];
				_FilterCombo.Items.Clear();
				for( int i = 0; i < _Patterns.Length; i++ )
				{
					_FilterCombo.Items.Add( parts[2*i] );
					_Patterns[i] = parts[2*i + 1];
				}
				FilterIndex = _FilterIndex;
			}
		}

		/// <summary>
		/// Gets or sets the 0-based index of the filter in use.
		/// </summary>
		public int FilterIndex
		{
			get{ return _FilterIndex; }
			set
			{
				_FilterIndex = value;
				if( 0 <= value && value < _FilterCombo.Items.Count )
					_FilterCombo.SelectedIndex = value;
			}
		}

		protected Localizer Localizer
		{
			get{ return _Localizer; }
		}
		#endregion

		#region Overridables
		/// <summary>
		/// Checks the chosen path before the dialog closes with OK; false keeps it open.
		/// </summary>
		protected virtual bool ValidateFileName( string path )
		{
			return true;
		}

		/// <summary>
		/// Puts the derived dialog's controls on _CustomPanel and sets its height.
		/// </summary>
		protected virtual void SetupCustomPanel()
		{}

		protected virtual void LocalizeComponent()
		{
			Localizer.TryGetString( "AiBFileDialog._FileNameLabel.Text", _FileNameLabel );
			Localizer.TryGetString( "AiBFileDialog._FilterLabel.Text", _FilterLabel );
			Localizer.TryGetString( "AiBFileDialog._OkButton.Text", _OkButton );
			Localizer.TryGetString( "AiBFileDialog._CancelButton.Text", _CancelButton );
		}

		protected override void InstallBraillers()
		{
			_ControlBrailler.Init();
			_ListBoxBrailler.Init();
			_TextBoxBrailler.Init();
			_ComboBoxBrailler.Init();
			_ListBoxBrailler.Add( _FileList );
			_TextBoxBrailler.Add( _FileNameBox );
			_ComboBoxBrailler.Add( _FilterCombo );
			_ControlBrailler.Add( _OkButton );
			_ControlBrailler.Add( _CancelButton );
		}

		protected override void UninstallBraillers()
		{
			_ControlBrailler.Dispose();
			_ListBoxBrailler.Dispose();
			_TextBoxBrailler.Dispose();
			_ComboBoxBrailler.Dispose();
		}
		#endregion

		#region Folder view
		protected override void OnLoad( EventArgs e )
		{
			_Folder = Directory.Exists( _InitialDirectory ) ? _InitialDirectory : Environment.CurrentDirectory;
			_FileNameBox.Text = Path.GetFileName( _FileName );
			ShowFolder( _Folder );
			ActiveControl = _FileNameBox;
			base.OnLoad( e );
		}

		void ShowFolder( string folder )
		{
			_Folder = Path.GetFullPath( Path.Combine(folder, ".") ); // without a trailing separator
			_FolderLabel.Text = _Folder;
			_FileList.BeginUpdate();
			_FileList.Items.Clear();
			try
			{
				if( Directory.GetParent(_Folder) != null )
					_FileList.Items.Add( ".." + Path.DirectorySeparatorChar );
				string[] dirs = Directory.GetDirectories( _Folder );
				Array.Sort( dirs, StringComparer.OrdinalIgnoreCase );
				foreach( string dir in dirs )
					_FileList.Items.Add( Path.GetFileName(dir) + Path.DirectorySeparatorChar );

				List<string> files = new List<string>();
				string patterns = (_FilterIndex < _Patterns.Length) ? _Patterns[_FilterIndex] : "*";
				foreach( string pattern in patterns.Split(';') )
				{
					foreach( string file in Directory.GetFiles(_Folder, pattern.Trim()) )
					{
						if( files.Contains(Path.GetFileName(file)) == false )
							files.Add( Path.GetFileName(file) );
					}
				}
				files.Sort( StringComparer.OrdinalIgnoreCase );
				_FileList.Items.AddRange( files.ToArray() );
			}
			catch( IOException )
			{
				Win32.MessageBeep_Notify();
			}
			catch( UnauthorizedAccessException )
			{
				Win32.MessageBeep_Notify();
			}
			_FileList.EndUpdate();
		}

		static bool IsFolderItem( object item )
		{
			return item != null && item.ToString().EndsWith( Path.DirectorySeparatorChar.ToString() );
		}

		void FileList_SelectedIndexChanged( object sender, EventArgs e )
		{
			if( _FileList.SelectedItem != null && IsFolderItem(_FileList.SelectedItem) == false )
				_FileNameBox.Text = _FileList.SelectedItem.ToString();
		}

		void FilterCombo_SelectedIndexChanged( object sender, EventArgs e )
		{
			_FilterIndex = _FilterCombo.SelectedIndex;
			if( _Folder != null )
				ShowFolder( _Folder );
		}

		void FileList_PreviewKeyDown( object sender, PreviewKeyDownEventArgs e )
		{
			if( e.KeyCode == Keys.Return )
				e.IsInputKey = true; // opens the item rather than pressing OK
		}

		void FileList_KeyDown( object sender, KeyEventArgs e )
		{
			if( e.KeyCode == Keys.Return )
			{
				e.Handled = true;
				OpenListItem( sender, e );
			}
		}

		/// <summary>
		/// Enters the chosen folder, or accepts the chosen file.
		/// </summary>
		void OpenListItem( object sender, EventArgs e )
		{
			if( IsFolderItem(_FileList.SelectedItem) )
				ShowFolder( Path.Combine(_Folder, _FileList.SelectedItem.ToString()) );
			else if( _FileList.SelectedItem != null )
				OkButton_Click( sender, e );
		}

		/// <summary>
		/// Accepts the typed file name when it passes ValidateFileName, or enters the typed folder.
		/// </summary>
		void OkButton_Click( object sender, EventArgs e )
		{
			string name = _FileNameBox.Text.Trim();
			if( name == String.Empty )
			{
				Win32.MessageBeep_Notify();
				return;
			}
			string path = Path.Combine( _Folder, name );
			if( Directory.Exists(path) )
			{
				_FileNameBox.Text = String.Empty;
				ShowFolder( path );
				return;
			}
			if( ValidateFileName(path) == false )
				return;
			_FileName = Path.GetFullPath( path );
			DialogResult = DialogResult.OK;
		}
		#endregion

		void InitializeComponent()
		{
			_FolderLabel.SetBounds( 8, 8, 464, 16 );
			_FolderLabel.AutoEllipsis = true;
			_FileList.SetBounds( 8, 28, 464, 220 );
			_FileList.IntegralHeight = false;
			_FileList.SelectedIndexChanged += FileList_SelectedIndexChanged;
			_FileList.DoubleClick += OpenListItem;
			_FileList.PreviewKeyDown += FileList_PreviewKeyDown;
			_FileList.KeyDown += FileList_KeyDown;
			_FileNameLabel.SetBounds( 8, 259, 96, 16 );
			_FileNameLabel.Text = "File &name:";
			_FileNameBox.SetBounds( 108, 256, 364, 20 );
			_FilterLabel.SetBounds( 8, 287, 96, 16 );
			_FilterLabel.Text = "Files of &type:";
			_FilterCombo.SetBounds( 108, 284, 364, 20 );
			_FilterCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			_FilterCombo.SelectedIndexChanged += FilterCombo_SelectedIndexChanged;
			_CustomPanel.SetBounds( 8, 314, 464, 0 );
			_OkButton.Size = _CancelButton.Size = new Size( 80, 24 );
			_OkButton.Text = "OK";
			_OkButton.Click += OkButton_Click;
			_CancelButton.Text = "Cancel";
			_CancelButton.DialogResult = DialogResult.Cancel;

			Controls.AddRange( new Control[] {
				_FolderLabel, _FileList, _FileNameLabel, _FileNameBox, _FilterLabel, _FilterCombo,
				_CustomPanel, _OkButton, _CancelButton
			} );
			for( int i = 0; i < Controls.Count; i++ )
				Controls[i].TabIndex = i;
			AcceptButton = _OkButton;
			CancelButton = _CancelButton;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			Text = "Select a file";
		}
	}
}
