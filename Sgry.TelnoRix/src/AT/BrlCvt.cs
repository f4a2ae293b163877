using System;
using System.Runtime.InteropServices;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Converts Japanese text files into braille files through the braille file conversion library.
	/// </summary>
	public static class BrlCvt
	{
		#region Fields
		static bool _Initialized;
		#endregion

		#region Properties
		/// <summary>
		/// Gets whether the conversion library can be loaded.
		/// </summary>
		public static bool Installed
		{
			get
			{
				try
				{
					BrlCvtGetVersion();
					return true;
				}
				catch( DllNotFoundException )
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Gets whether Init succeeded.
		/// </summary>
		public static bool Initialized
		{
			get{ return _Initialized; }
		}
		#endregion

		#region Operations
		/// <summary>
		/// Initializes the conversion library.
		/// </summary>
		/// <exception cref="DllNotFoundException">The library is not installed.</exception>
		/// <exception cref="NbsException">The library failed to initialize.</exception>
		public static void Init()
		{
			int result = BrlCvtInit();
			if( result != 0 )
			{
				throw new NbsException( string.Format("Failed to initialize the braille file conversion library (code {0}).", result) );
			}
			_Initialized = true;
		}

		/// <summary>
		/// Sets the file that the library logs each conversion to.
		/// </summary>
		public static void SetLogFilePath( string path )
		{
			BrlCvtSetLogFilePath( path );
		}

		/// <summary>
		/// Converts a Shift_JIS text file into a braille file of the given format.
		/// </summary>
		/// <exception cref="NbsException">The conversion failed; the message says why.</exception>
		public static void ConvertFromKanji( string sourcePath, string outputPath, FileFormat format, BrlCvtParam param )
		{
			int result = BrlCvtConvertFromKanji( sourcePath, outputPath, (int)format, ref param );
			switch( result )
			{
			case 0:		return;
			case 1:		throw new NbsException( string.Format("Failed to convert: cannot read {0}.", sourcePath) );
			case 2:		throw new NbsException( string.Format("Failed to convert: cannot write {0}.", outputPath) );
			case 3:		throw new NbsException( "Failed to convert: invalid conversion options." );
			default:	throw new NbsException( string.Format("Failed to convert {0} (code {1}).", sourcePath, result) );
			}
		}
		#endregion

		#region DLL Methods
		[DllImport("BrlCvt.dll")]
		static extern int BrlCvtGetVersion();

		[DllImport("BrlCvt.dll")]
		static extern int BrlCvtInit();

		[DllImport("BrlCvt.dll", CharSet = CharSet.Ansi)]
		static extern void BrlCvtSetLogFilePath( string path );

		[DllImport("BrlCvt.dll", CharSet = CharSet.Ansi)]
		static extern int BrlCvtConvertFromKanji( string sourcePath, string outputPath, int format, ref BrlCvtParam param );
		#endregion
	}
}
