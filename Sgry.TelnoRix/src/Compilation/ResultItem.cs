/*
 * Immutable record of one compiler result: the message, file path, line, column and type are fixed
 * in the constructor and exposed read-only.
 */
using System;

namespace Sgry.TelnoRix.Compilation
{
	/// <summary>
	/// Stores information parsed from a log of Microsoft CLI compiler.
	/// </summary>
	public class ResultItem
	{
		// Fields
		private string _Message;
		private string _FilePath;
		/// <summary>
		/// Line and column are kept as given; ErrorListForm passes them unchanged as text to the
		/// editor's --line and --column options.
		/// </summary>
		private int _LineIndex;
		private int _ColumnIndex;
		private ResultType _Type;

		// Constructor
		public ResultItem( string message, string filePath, int lineIndex, int columnIndex, ResultType type )
		{
			_Message = message;
			_FilePath = filePath;
			_LineIndex = lineIndex;
			_ColumnIndex = columnIndex;
			_Type = type;
		}

		// Accessors
		public string Message
		{
			get{ return _Message; }
		}
		public string FilePath
		{
			get{ return _FilePath; }
		}
		public int LineIndex
		{
			get{ return _LineIndex; }
		}
		public int ColumnIndex
		{
			get{ return _ColumnIndex; }
		}
		public ResultType Type
		{
			get{ return _Type; }
		}
	}
}
