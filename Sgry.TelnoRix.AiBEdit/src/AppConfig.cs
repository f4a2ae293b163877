using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// AiBEdit's settings, kept in one "key=value" text file in the user's application data
	/// folder (AiBEdit/AiBEdit.ini), with the recent files and how each was opened.
	/// </summary>
	static class AppConfig
	{
		#region Fields
		const int MaxMruCount = 64;
		static string _DirPath;
		static List<MruEntry> _Mru = new List<MruEntry>();

		public static bool WindowMaximized;
		public static Point WindowLocation;
		/// <summary>
		/// The window's size; empty until the window was closed once.
		/// </summary>
		public static Size WindowSize;
		/// <summary>
		/// The editor engine of new documents: "RichEdit" or "Azuki".
		/// </summary>
		public static string EngineType;
		public static bool UseSmartHome;
		public static AutoIndentMode AutoIndentMode;
		public static AzukiOption AzukiOption;
		public static bool UsingBraille;
		public static DeviceConfig DeviceConfig;
		public static BrailleConfig BrailleConfig;
		public static FindCondition FindCondition;
		/// <summary>
		/// The export options of each braille file format.
		/// </summary>
		public static Dictionary<FileFormat, BrlCvtParam> BrlCvtParams;
		#endregion

		/// <summary>
		/// A recent file and how it was opened.
		/// </summary>
		class MruEntry
		{
			public string Path;
			public int CodePage;
			public bool WithBom;
			public int Line, Column;
		}

		#region Files
		/// <summary>
		/// Sets every setting to its default and makes the settings folder.
		/// </summary>
		public static void Init()
		{
			_DirPath = Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AiBEdit" );
			Directory.CreateDirectory( _DirPath );
			WindowMaximized = false;
			WindowLocation = Point.Empty;
			WindowSize = Size.Empty;
			EngineType = "RichEdit";
			UseSmartHome = false;
			AutoIndentMode = AutoIndentMode.None;
			AzukiOption = new AzukiOption();
			UsingBraille = false;
			DeviceConfig = new DeviceConfig();
			BrailleConfig = new BrailleConfig();
			FindCondition = new FindCondition();
			BrlCvtParams = new Dictionary<FileFormat, BrlCvtParam>();
			foreach( FileFormat format in Enum.GetValues(typeof(FileFormat)) )
				BrlCvtParams[format] = BrlCvtParam.Default;
			_Mru.Clear();
		}

		static string ConfigFilePath
		{
			get{ return Path.Combine( _DirPath, "AiBEdit.ini" ); }
		}

		public static string ExportLogFilePath
		{
			get{ return Path.Combine( _DirPath, "Export.log" ); }
		}

		public static string ExportTempFilePath
		{
			get{ return Path.Combine( _DirPath, "Export.tmp" ); }
		}

		/// <summary>
		/// Gets the folder of the settings file.
		/// </summary>
		public static string DirPath
		{
			get{ return _DirPath; }
		}

		/// <summary>
		/// Reads the settings file if there is one; a missing or broken value keeps its default.
		/// </summary>
		public static void LoadConfig()
		{
			if( File.Exists(ConfigFilePath) == false )
				return;

			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach( string line in File.ReadAllLines(ConfigFilePath, Encoding.UTF8) )
			{
				int sep = line.IndexOf( '=' );
				if( sep <= 0 )
					continue;
				string key = line.Substring( 0, sep );
				string value = Unescape( line.Substring(sep + 1) );
				if( key == "Mru" )
				{
					string[] fields = value.Split( new char[]{'|'}, 5 );
					MruEntry entry = new MruEntry();
					if( fields.Length == 5
					 && Int32.TryParse(fields[0], out entry.CodePage) && Boolean.TryParse(fields[1], out entry.WithBom)
					 && Int32.TryParse(fields[2], out entry.Line) && Int32.TryParse(fields[3], out entry.Column) )
					{
						entry.Path = fields[4];
						_Mru.Add( entry );
					}
				}
				else
				{
					values[key] = value;
				}
			}

			string setting;
			bool boolValue;
			int[] numbers;
			if( values.TryGetValue("WindowMaximized", out setting) && Boolean.TryParse(setting, out boolValue) )
				WindowMaximized = boolValue;
			if( values.TryGetValue("WindowLocation", out setting) && (numbers = ParseInts(setting)) != null )
				WindowLocation = new Point( numbers[0], numbers[1] );
			if( values.TryGetValue("WindowSize", out setting) && (numbers = ParseInts(setting)) != null )
				WindowSize = new Size( numbers[0], numbers[1] );
			if( values.TryGetValue("EngineType", out setting) )
				EngineType = setting;
			if( values.TryGetValue("UseSmartHome", out setting) && Boolean.TryParse(setting, out boolValue) )
				UseSmartHome = boolValue;
			if( values.TryGetValue("AutoIndentMode", out setting) && Enum.IsDefined(typeof(AutoIndentMode), setting) )
				AutoIndentMode = (AutoIndentMode)Enum.Parse( typeof(AutoIndentMode), setting );
			if( values.TryGetValue("UsingBraille", out setting) && Boolean.TryParse(setting, out boolValue) )
				UsingBraille = boolValue;
			if( values.TryGetValue("FindCondition.Pattern", out setting) )
				FindCondition.Pattern = setting;
			ConfigFields.Read( values, "AzukiOption", AzukiOption );
			ConfigFields.Read( values, "DeviceConfig", DeviceConfig );
			ConfigFields.Read( values, "BrailleConfig", BrailleConfig );
			foreach( FileFormat format in Enum.GetValues(typeof(FileFormat)) )
				BrlCvtParams[format] = (BrlCvtParam)ConfigFields.Read( values, "BrlCvtParams." + format, BrlCvtParams[format] );
		}

		public static void SaveConfig()
		{
			using( StreamWriter writer = new StreamWriter(ConfigFilePath, false, new UTF8Encoding(false)) )
			{
				writer.WriteLine( "WindowMaximized=" + WindowMaximized );
				writer.WriteLine( "WindowLocation={0},{1}", WindowLocation.X, WindowLocation.Y );
				writer.WriteLine( "WindowSize={0},{1}", WindowSize.Width, WindowSize.Height );
				writer.WriteLine( "EngineType=" + Escape(EngineType) );
				writer.WriteLine( "UseSmartHome=" + UseSmartHome );
				writer.WriteLine( "AutoIndentMode=" + AutoIndentMode );
				writer.WriteLine( "UsingBraille=" + UsingBraille );
				writer.WriteLine( "FindCondition.Pattern=" + Escape(FindCondition.Pattern) );
				ConfigFields.Write( writer, "AzukiOption", AzukiOption );
				ConfigFields.Write( writer, "DeviceConfig", DeviceConfig );
				ConfigFields.Write( writer, "BrailleConfig", BrailleConfig );
				foreach( KeyValuePair<FileFormat, BrlCvtParam> pair in BrlCvtParams )
					ConfigFields.Write( writer, "BrlCvtParams." + pair.Key, pair.Value );
				foreach( MruEntry entry in _Mru )
				{
					writer.WriteLine( "Mru={0}|{1}|{2}|{3}|{4}", entry.CodePage, entry.WithBom,
									  entry.Line, entry.Column, Escape(entry.Path) );
				}
			}
		}
		#endregion

		#region Recent files
		/// <summary>
		/// Puts the saved document at the top of the recent files, with its encoding, BOM and caret.
		/// </summary>
		public static void AddMru( Document doc )
		{
			if( doc.Path == null )
				return;
			RemoveMru( doc.Path );
			MruEntry entry = new MruEntry();
			entry.Path = doc.Path;
			entry.CodePage = doc.Encoding.CodePage;
			entry.WithBom = doc.WithBom;
			doc.GetCaretIndex( out entry.Line, out entry.Column );
			_Mru.Insert( 0, entry );
			if( MaxMruCount < _Mru.Count )
				_Mru.RemoveAt( MaxMruCount );
		}

		static void RemoveMru( string path )
		{
			_Mru.RemoveAll( delegate( MruEntry entry ){ return entry.Path == path; } );
		}

		/// <summary>
		/// Gets how a recent file was opened: its caret, and its encoding and BOM unless an
		/// encoding is given. Nothing changes for a file that is not recent.
		/// </summary>
		public static void GetMruFileInfo( string path, ref Encoding encoding, ref bool withBom, ref int line, ref int column )
		{
			MruEntry entry = _Mru.Find( delegate( MruEntry e ){ return e.Path == path; } );
			if( entry == null )
				return;
			if( encoding == null )
			{
				try
				{
					encoding = Encoding.GetEncoding( entry.CodePage );
					withBom = entry.WithBom;
				}
				catch( NotSupportedException )
				{} // detected again
			}
			line = entry.Line;
			column = entry.Column;
		}

		/// <summary>
		/// Gets the paths of the 17 most recent files, newest first.
		/// </summary>
		public static string[] Get17MruFilePaths()
		{
			List<string> paths = new List<string>();
			for( int i = 0; i < _Mru.Count && i < 17; i++ )
				paths.Add( _Mru[i].Path );
			return paths.ToArray();
		}
		#endregion

		#region Utilities
		static string Escape( string text )
		{
			return text.Replace( "\\", "\\\\" ).Replace( "\r", "\\r" ).Replace( "\n", "\\n" );
		}

		static string Unescape( string text )
		{
			StringBuilder buf = new StringBuilder( text.Length );
			for( int i = 0; i < text.Length; i++ )
			{
				if( text[i] == '\\' && i + 1 < text.Length )
				{
					i++;
					buf.Append( (text[i] == 'n') ? '\n' : (text[i] == 'r') ? '\r' : text[i] );
				}
				else
				{
					buf.Append( text[i] );
				}
			}
			return buf.ToString();
		}

		static int[] ParseInts( string text )
		{
			string[] parts = text.Split( ',' );
			int[] numbers = new int[2];
			if( parts.Length != 2 || !Int32.TryParse(parts[0], out numbers[0]) || !Int32.TryParse(parts[1], out numbers[1]) )
				return null;
			return numbers;
		}
		#endregion
	}
}
