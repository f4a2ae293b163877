using System;
using System.Collections.Generic;
using System.IO;

namespace Sgry.TelnoRix.Completion
{
	/// <summary>
	/// Completes the last word of a command line to the name of a file or folder.
	/// </summary>
	public static class FileNameCompleter
	{
		/// <summary>
		/// Gets the names of the files and folders in the folder that start with the last word
		/// of the line (case ignored), sorted; null when there is none.
		/// </summary>
		public static string[] GetCandidates( string folderPath, string line )
		{
			string word = line.Substring( GetLastWordIndex(line) );
			List<string> names = new List<string>();
			foreach( string path in Directory.GetFileSystemEntries(folderPath) )
			{
				string name = Path.GetFileName( path );
				if( name.StartsWith(word, StringComparison.OrdinalIgnoreCase) )
				{
					names.Add( name );
				}
			}
			if( names.Count == 0 )
			{
				return null;
			}
			names.Sort( StringComparer.OrdinalIgnoreCase );
			return names.ToArray();
		}

		/// <summary>
		/// Gets the line with its last word replaced by the chosen name.
		/// </summary>
		public static string Apply( string line, string choice )
		{
			return line.Substring( 0, GetLastWordIndex(line) ) + choice;
		}

		/// <summary>
		/// Gets where the last word starts: after the last space or tab of the line.
		/// </summary>
		static int GetLastWordIndex( string line )
		{
			return line.LastIndexOfAny( new char[]{ ' ', '\t' } ) + 1;
		}
	}
}
