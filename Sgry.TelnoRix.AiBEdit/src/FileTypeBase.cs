using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// The part the file types share: the extension check and the outline, whose entries are
	/// the lines that the type's definition pattern matches.
	/// </summary>
	internal abstract class FileTypeBase : IFileType
	{
		/// <summary>
		/// The start of a line that defines a function or method: words (modifiers and the type),
		/// the name and an opening parenthesis, with no semicolon after it on the line. Lines
		/// starting with a statement keyword are calls, not definitions.
		/// </summary>
		protected const string MethodPattern = @"^[ \t]*(?!(?:return|else|new|throw|case|goto|delete|await|yield)\b)"
			+ @"(?:[\w<>,.*&~\[\]]+[ \t]+)+[*&]*[\w:~]+[ \t]*\([^;\n]*$";

		string _Name;
		string[] _Extensions;
		Regex _Definition;

		/// <param name="name">The name in the Mode menu.</param>
		/// <param name="extensions">The extensions handled, such as ".cs"; none handles every file.</param>
		/// <param name="definitionPattern">Matches a whole line that defines something.</param>
		protected FileTypeBase( string name, string[] extensions, string definitionPattern )
		{
			_Name = name;
			_Extensions = extensions;
			_Definition = new Regex( definitionPattern, RegexOptions.Multiline );
		}

		public string Name
		{
			get{ return _Name; }
		}

		public bool CanHandleFile( string filePath )
		{
			if( _Extensions.Length == 0 )
				return true;
			string ext = Path.GetExtension( filePath );
			return Array.Exists( _Extensions, delegate( string e ) { return string.Compare(e, ext, true) == 0; } );
		}

		/// <summary>
		/// Finds the definitions in the text (LF line ends); each match starts at its line's head.
		/// </summary>
		internal MatchCollection FindDefinitions( string text )
		{
			return _Definition.Matches( text );
		}

		public int ShowOutline( IWin32Window owner, string text, int caretIndex )
		{
			MatchCollection defs = FindDefinitions( text );
			if( defs.Count == 0 )
			{
				Win32.MessageBeep_Notify();
				return -1;
			}

			var items = new List<string>();
			int selectedIndex = 0;
			int lineNumber = 1, scanned = 0;
			foreach( Match def in defs )
			{
				if( def.Index <= caretIndex )
					selectedIndex = items.Count;
				for( ; scanned < def.Index; scanned++ )
					if( text[scanned] == '\n' )
						lineNumber++;
				items.Add( string.Format( "{0}: {1}", lineNumber, def.Value.Trim().TrimEnd( '{', ' ', '\t' ) ) );
			}

			using( var dlg = new OutlineDialog(items.ToArray(), selectedIndex) )
			{
				if( dlg.ShowDialog(owner) != DialogResult.OK )
					return -1;
				return defs[dlg.SelectedIndex].Index;
			}
		}
	}
}
