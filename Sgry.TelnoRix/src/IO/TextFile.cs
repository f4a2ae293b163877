using System;
using System.IO;
using System.Text;

namespace Sgry.TelnoRix.IO
{
	/// <summary>
	/// Reads and writes text files in a given or detected encoding, with or without a BOM.
	/// </summary>
	public static class TextFile
	{
		static readonly Encoding[] _BomEncodings = {
			new UTF8Encoding( true ),
			new UnicodeEncoding( false, true ),
			new UnicodeEncoding( true, true ),
		};

		/// <summary>
		/// Gets the Shift_JIS encoding, the suite's default for text that is not Unicode.
		/// </summary>
		public static Encoding ShiftJis
		{
			get{ return Encoding.GetEncoding( 932 ); }
		}

		/// <summary>
		/// Reads a whole text file.
		/// </summary>
		/// <param name="encoding">
		/// The encoding to read with, or null to detect it: a BOM decides first, then valid UTF-8
		/// is taken as UTF-8 and anything else as Shift_JIS.
		/// </param>
		/// <param name="withBom">Receives whether the file starts with the encoding's BOM.</param>
		public static string Read( string path, ref Encoding encoding, out bool withBom )
		{
			byte[] data = File.ReadAllBytes( path );
			withBom = false;
			foreach( Encoding bomEncoding in _BomEncodings )
			{
				if( StartsWith(data, bomEncoding.GetPreamble())
				 && (encoding == null || encoding.CodePage == bomEncoding.CodePage) )
				{
					encoding = bomEncoding;
					withBom = true;
					int bomLength = encoding.GetPreamble().Length;
					return encoding.GetString( data, bomLength, data.Length - bomLength );
				}
			}
			if( encoding == null )
			{
				encoding = IsValidUtf8( data ) ? new UTF8Encoding( false ) : ShiftJis;
			}
			return encoding.GetString( data );
		}

		/// <summary>
		/// Writes a whole text file, with the encoding's BOM when asked.
		/// </summary>
		public static void Write( string path, string text, Encoding encoding, bool withBom )
		{
			using( FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write) )
			{
				byte[] bom = encoding.GetPreamble();
				if( withBom && bom.Length == 0 && encoding.CodePage == 65001 )
					bom = new byte[]{ 0xEF, 0xBB, 0xBF };
				if( withBom )
					stream.Write( bom, 0, bom.Length );
				byte[] data = encoding.GetBytes( text );
				stream.Write( data, 0, data.Length );
			}
		}

		static bool StartsWith( byte[] data, byte[] head )
		{
			if( data.Length < head.Length )
				return false;
			for( int i = 0; i < head.Length; i++ )
			{
				if( data[i] != head[i] )
					return false;
			}
			return true;
		}

		static bool IsValidUtf8( byte[] data )
		{
			try
			{
				new UTF8Encoding( false, true ).GetString( data );
				return true;
			}
			catch( ArgumentException )
			{
				return false;
			}
		}
	}
}
