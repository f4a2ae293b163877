/*
 * Lists the directories and then the files in a working directory that match a wildcard filter,
 * one name per line or with size, time and attributes. Option turns the arguments into flags, a
 * directory and a filter, and Main reads them to list the entries or show help. Entries with the
 * Hidden attribute are skipped unless the all option is given.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Specialized;

// _dir.exe : A Win32 console application, like ls.exe at UNIX.

namespace _dir
{
	class _dirApp
	{
		class Utl
		{
			/// <summary>
			/// Appends one letter per set attribute in a fixed order, so a hidden directory gives
			/// "DH" and a plain archived file gives "A". No attribute gives an empty string.
			/// </summary>
			public static string ParseAttributes (FileAttributes attr)
			{
				string attrStr = "";
				if ( (attr & FileAttributes.ReparsePoint) != 0 )	attrStr += "r";
				if ( (attr & FileAttributes.Compressed) != 0 )	attrStr += "c";
				if ( (attr & FileAttributes.Directory) != 0 )	attrStr += "D";
				if ( (attr & FileAttributes.ReadOnly) != 0 )	attrStr += "R";
				if ( (attr & FileAttributes.Hidden) != 0 )	attrStr += "H";
				if ( (attr & FileAttributes.System) != 0 )	attrStr += "S";
				if ( (attr & FileAttributes.Archive) != 0 )	attrStr += "A";

				return attrStr;
			}
		}
		
		#region	Constants - Usage
		private const string	Usage_En =
@"Usage: _dir [options] [filter]
List directory contents.

Parameter:
  [filter]
        Specifies file-name pattern to be listed up.
        (can use wildcards: ?, *)

  [options]
        -l          show file's size, last modified date and attributes
        -a, --all   show hidden files
        -?, --help  show this help message

Example:
  _dir a*.txt
        list up all .txt files which name begins with 'a' in current directory.

  _dir ..\*.txt
        list up all files in parent directory.

  _dir C:\work\*
        list up all files in directory 'C:\work'.
";
		private const string	Usage_Ja =
@"Usage: _dir [オプション] [フィルター]
ディレクトリの内容を一覧表示します。

パラメータ：
  [フィルター]
        一覧表示するファイル名のパターンを指定します。
        （ワイルドカードを使えます: ?, *）

  [オプション]
        -l          ファイルのサイズ、更新日時、属性も表示
        -a, --all   隠し属性のファイルも表示
        -?, --help  このヘルプメッセージを表示します。

例:
  _dir a*.txt
        カレントディレクトリの a で始まるすべての .txt ファイルを表示

  _dir ..\*.txt
        親ディレクトリにあるすべての .txt ファイルを表示

  _dir C:\work\*
        C:\work にあるすべてのファイルを表示
";
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main (string[] args)
		{
			Option	opt = new Option( args );
			
			// Help takes priority, so the other options and the filter are ignored when it is
			// given.
			if ( opt.ShowUsage )
			{
				ShowUsage();
				return 0;
			}

			try
			{
				// Both calls use the same filter. Any I/O failure, such as a missing directory,
				// goes to the catch and gives exit code 1.
				string[]	dirs = System.IO.Directory.GetDirectories( opt.WorkDir, opt.Filter );
				string[]	files = System.IO.Directory.GetFiles( opt.WorkDir, opt.Filter );

				// The "not found" message is printed only when nothing matched at all. If every
				// match is hidden and filtered out below, the output is empty.
				if ( dirs.Length == 0  &&  files.Length == 0  )
				{
					Console.WriteLine( "ファイルが見つかりません。" );
					return 0;
				}

				DirectoryInfo	di;
				foreach ( string dir in dirs )
				{
					di = new DirectoryInfo( dir );
					if ( opt.ShowAll || ((di.Attributes & FileAttributes.Hidden) == 0) )
					{
						PrintDirectoryEntry( di, opt.UseLongFormat );
					}
				}

				FileInfo	fi;
				foreach ( string file in files )
				{
					fi = new FileInfo( file );
					if ( opt.ShowAll || ((fi.Attributes & FileAttributes.Hidden) == 0) )
					{
						PrintFileEntry( fi, opt.UseLongFormat );
					}
				}
			}
			catch ( Exception )
			{
				Console.WriteLine( "(error)" );
				return 1;
			}

			return 0;
		}

		#region	ファイルリスト出力メソッド
		private static void PrintFileEntry (FileInfo fileInfo, bool useLongFormat)
		{
			if ( useLongFormat )
			{
				Console.WriteLine(
					"{0}  {1}  {2}  {3}",
					fileInfo.Name,
					fileInfo.Length,
					fileInfo.LastWriteTime,
					Utl.ParseAttributes( fileInfo.Attributes )
					);
			}
			else
			{
				Console.WriteLine( fileInfo.Name );
			}
		}
		#endregion
		
		#region	ディレクトリリスト出力メソッド
		private static void PrintDirectoryEntry (DirectoryInfo dirInfo, bool useLongFormat)
		{
			if ( useLongFormat )
			{
				// Directories have no size column, and the separator appended to the name marks
				// them as directories in both formats.
				Console.WriteLine(
					"{0}  {1}  {2}",
					dirInfo.Name + Path.DirectorySeparatorChar,
					dirInfo.LastWriteTime,
					Utl.ParseAttributes( dirInfo.Attributes )
					);
			}
			else
			{
				Console.WriteLine( dirInfo.Name + Path.DirectorySeparatorChar );
			}
		}
		#endregion
		
		#region	ユーティリティメソッド（ShowUsage）
		private static int	ShowUsage ()
		{
			// 現在のカルチャを取得し、
			string	useDocument;
			// Only the exact culture name "ja-JP" selects the Japanese text. Every other culture
			// gets English.
			if ( CultureInfo.CurrentCulture.Name == "ja-JP" )	useDocument = Usage_Ja;
			else												useDocument = Usage_En;

			// 文字列を出力し、
			Console.Write( useDocument );
			
			// 終了する。
			return 0;
		}
		#endregion			
	}

	class Option
	{
		class Utl
		{
			/// <summary>
			/// Splits the last argument into a directory and a search pattern. An existing
			/// directory replaces only the directory and keeps the default pattern.
			/// </summary>
			public static void ParseLastToken (string lastToken, ref string io_workDir, ref string io_searchPattern)
			{
				if ( Directory.Exists(lastToken) )
				{
					io_workDir = lastToken;
					return;
				}

				// For "..\*.txt" this gives "..", and the pattern becomes "*.txt". For "a*.txt" it
				// gives an empty string, which fails the Exists check, so the current directory is
				// kept.
				string	workDir = Path.GetDirectoryName( lastToken );
				if ( Directory.Exists(workDir) )
				{
					io_workDir = workDir;
				}

				io_searchPattern = Path.GetFileName( lastToken );
			}
		}

		public bool		ShowUsage;
		public bool		ShowAll;
		public bool		UseLongFormat;
		public string	LastToken = "";
		public string	WorkDir = Environment.CurrentDirectory;
		/// <summary>
		/// These defaults stand when no path argument is given or parsing returned null: every
		/// entry in the current directory.
		/// </summary>
		public string	Filter = "*.*";

		public Option (string[] args)
		{
			StringDictionary	sd = Sgry.CliOptionParser.Parse( args );

			// null であるということはコマンドライン引数がひとつもなかったということ。
			if ( sd == null )  { return; }

			// The parser strips one leading dash, so "--help" arrives as "-help". StringDictionary
			// keys ignore case, so "-L" also matches "l".
			if ( sd.ContainsKey("?")  ||  sd.ContainsKey("-help") )
			{
				ShowUsage = true;
			}

			if ( sd.ContainsKey("a")  ||  sd.ContainsKey("-all") )
			{
				ShowAll = true;
			}

			if ( sd.ContainsKey("l") )
			{
				UseLongFormat = true;
			}

			// The empty key holds the final argument that did not start with '-', as stored by the
			// parser.
			if ( sd.ContainsKey(String.Empty) )
			{
				string	lastToken = sd[String.Empty];
				Option.Utl.ParseLastToken( lastToken, ref WorkDir, ref Filter );
			}
		}
	}
}
