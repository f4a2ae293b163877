using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Sgry.TelnoRix.Gui;
using Sgry.TelnoRix.IO;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// A text being edited: its editor control, its file and how the file is encoded.
	/// </summary>
	class Document : IDisposable
	{
		#region Fields
		ITextEditor _Editor;
		IFileType _FileType;
		string _Path;
		string _DisplayName = String.Empty;
		Encoding _Encoding = TextFile.ShiftJis;
		bool _WithBom;
		EolCode _EolCode = EolCode.CRLF;
		DateTime _LastSaveTime;
		bool _IsOverwriteMode;
		#endregion

		/// <summary>
		/// Makes an empty document in an editor of the engine set in AppConfig.
		/// </summary>
		public Document()
		{
			if( AppConfig.EngineType == "Azuki" )
				_Editor = new AzukiEdit();
			else
				_Editor = new SgRichEdit();
			_Editor.Tag = this;
			((Control)_Editor).KeyUp += Editor_KeyUp;
		}

		#region Properties
		public ITextEditor Editor
		{
			get{ return _Editor; }
		}

		/// <summary>
		/// Gets or sets the file type; the editor follows it.
		/// </summary>
		public IFileType FileType
		{
			get{ return _FileType; }
			set
			{
				_FileType = value;
				_Editor.SetFileType( value.Name, AppConfig.AutoIndentMode );
			}
		}

		/// <summary>
		/// Gets the file's full path, or null until the document is saved.
		/// </summary>
		public string Path
		{
			get{ return _Path; }
		}

		/// <summary>
		/// Gets the file's name, or the display name until the document is saved.
		/// </summary>
		public string FileName
		{
			get{ return (_Path == null) ? _DisplayName : System.IO.Path.GetFileName( _Path ); }
		}

		/// <summary>
		/// Gets the name to show: the file name, or the name given ("Untitled1") until saved.
		/// </summary>
		public string DisplayName
		{
			get{ return FileName; }
			set{ _DisplayName = value; }
		}

		public Encoding Encoding
		{
			get{ return _Encoding; }
		}

		public bool WithBom
		{
			get{ return _WithBom; }
		}

		/// <summary>
		/// Gets the line end code of the file: as found on open, as written on save.
		/// </summary>
		public EolCode EolCode
		{
			get{ return _EolCode; }
		}

		/// <summary>
		/// Gets whether this is a new document never saved nor changed.
		/// </summary>
		public bool IsNewFile
		{
			get{ return _Path == null && IsModified == false; }
		}

		public bool IsModified
		{
			get{ return _Editor.IsDirty; }
		}

		/// <summary>
		/// Gets the write time of the file when this document last read or wrote it.
		/// </summary>
		public DateTime LastSaveTime
		{
			get{ return _LastSaveTime; }
		}

		/// <summary>
		/// Gets whether typing overwrites; the Insert key switches it once the key is handled.
		/// </summary>
		public bool IsOverwriteMode
		{
			get{ return _IsOverwriteMode; }
		}
		#endregion

		#region Files
		/// <summary>
		/// Reads a file into the document.
		/// </summary>
		/// <param name="encoding">The encoding, or null to detect it (see TextFile.Read).</param>
		/// <param name="withBom">Whether to write a BOM on save when the file has none (with a given encoding).</param>
		public void Open( string path, Encoding encoding, bool withBom )
		{
			bool fileHasBom;
			string text = TextFile.Read( path, ref encoding, out fileHasBom );
			if( text.Contains("\r\n") )
				_EolCode = EolCode.CRLF;
			else if( text.Contains("\r") )
				_EolCode = EolCode.CR;
			else if( text.Contains("\n") )
				_EolCode = EolCode.LF;
			_Editor.Text = text.Replace( "\r\n", "\n" ).Replace( '\r', '\n' );
			_Editor.IsDirty = false;
			_Path = System.IO.Path.GetFullPath( path );
			_Encoding = encoding;
			_WithBom = fileHasBom || withBom;
			_LastSaveTime = File.GetLastWriteTime( _Path );
		}

		/// <summary>
		/// Writes the document to a file, which becomes the document's file.
		/// </summary>
		public void Save( string path, Encoding encoding, bool withBom, EolCode eolCode )
		{
			TextFile.Write( path, _Editor.GetText(eolCode), encoding, withBom );
			_Path = System.IO.Path.GetFullPath( path );
			_Encoding = encoding;
			_WithBom = withBom;
			_EolCode = eolCode;
			_LastSaveTime = File.GetLastWriteTime( _Path );
		}

		/// <summary>
		/// Reads the file again, in the given encoding or, with null, in the current one (its BOM
		/// as the file has it).
		/// </summary>
		public void Reload( Encoding encoding, bool withBom )
		{
			if( encoding == null )
			{
				encoding = _Encoding;
				withBom = false;
			}
			Open( _Path, encoding, withBom );
		}
		#endregion

		#region Caret
		public void GetCaretIndex( out int lineIndex, out int columnIndex )
		{
			_Editor.GetCaretIndex( out lineIndex, out columnIndex );
		}

		public void SetCaretIndex( int lineIndex, int columnIndex )
		{
			_Editor.SetCaretIndex( lineIndex, columnIndex );
		}
		#endregion

		void Editor_KeyUp( object sender, KeyEventArgs e )
		{
			// switched after every handler of this key has seen the mode it was in
			if( e.KeyData == Keys.Insert )
				((Control)_Editor).BeginInvoke( (MethodInvoker)delegate{ _IsOverwriteMode = !_IsOverwriteMode; } );
		}

		public void Dispose()
		{
			((Control)_Editor).Dispose();
		}

		/// <summary>
		/// Gets the display name, with "*" when the document is modified.
		/// </summary>
		public override string ToString()
		{
			return DisplayName + (IsModified ? "*" : "");
		}
	}
}
