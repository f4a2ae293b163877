/*
 * Holds one shared instance of each editor file type and finds the type for a name or a file path,
 * falling back to plain text when nothing matches.
 */
namespace Sgry.TelnoRix.AiBEdit
{
	internal class FileTypeRepository
	{
		#region Static Fields
		private static CppFileType		_CppFileType = new CppFileType();
		private static CsharpFileType	_CsharpFileType= new CsharpFileType();
		private static JavaFileType		_JavaFileType = new JavaFileType();
		private static RubyFileType		_RubyFileType = new RubyFileType();
		private static TextFileType		_TextFileType = new TextFileType();
		/// <summary>
		/// Array order sets lookup priority, with the text type placed last.
		/// </summary>
		private static IFileType[]		_FileTypes = new IFileType[] {
			_CppFileType, _CsharpFileType, _JavaFileType, _RubyFileType, _TextFileType,
		};

		public static IFileType[] AllFileTypes
		{
			get{ return _FileTypes; }
		}

		public static IFileType GetByTypeName( string fileTypeName )
		{
			foreach( IFileType ft in _FileTypes )
			{
				// The name comparison ignores case; an unknown name returns the shared text
				// instance.
				if( string.Compare(ft.Name, fileTypeName, true) == 0 )
					return ft;
			}
			return _TextFileType;
		}

		public static IFileType GetByFilePath( string filePath )
		{
			foreach( IFileType ft in _FileTypes )
			{
				if( ft.CanHandleFile(filePath) )
					return ft;
			}
			// Unlike GetByTypeName, an unmatched path gets a new TextFileType rather than the
			// shared one.
			return new TextFileType();
		}
		#endregion
	}
}
