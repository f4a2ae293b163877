/*
 * Turns command-line arguments into a StringDictionary. Each argument starting with '-' becomes a
 * key holding the text after '=', or an empty string when there is none, and a final argument
 * without '-' is stored under the empty-string key. Any exception makes Parse return null.
 */
using System;
using System.Collections.Specialized;

namespace Sgry
{
	/// <summary>
	/// 	コマンドラインオプションを解析し、StringDictionary に格納します。
	/// </summary>
	public class CliOptionParser
	{
		/// <summary>
		/// 	コマンドライン引数を解析して、それらを格納した StringDictionary を返します。
		/// </summary>
		/// <param name="args"> Main メソッドの引数をそのまま渡してください。 </param>
		/// <returns> Main メソッドから渡された string[] 型コマンドライン引数を解析して格納した、StringDictionary </returns>
		public static StringDictionary Parse (string[] args)
		{
			try
			{
				StringDictionary sd = new StringDictionary();

				// Parse all options.
				for ( int i = 0; i < args.Length; i++ )
				{
					string	opt, val;
					string	rawOpt = args[i];
					// Arguments not starting with '-' are skipped here; only the last one is used,
					// below. An empty argument makes rawOpt[0] throw, so the result is null.
					if ( rawOpt[0] == '-' )
					{
						int sep = rawOpt.IndexOf( '=' );
						if ( sep != -1 )
						{
							// For "-x=5", sep is 2, so opt is "x" and val is "5". A repeated
							// option overwrites the earlier value.
							opt = rawOpt.Substring( 1, sep-1 ).Trim();
							val = rawOpt.Substring( sep+1 ).Trim();
							sd[opt] = val;
						}
						else
						{
							opt = rawOpt.Substring( 1 ).Trim();
							sd[opt] = String.Empty;
						}
					}
				}

				// Parse last token.
				if ( !args[ args.Length-1 ].StartsWith( "-" ) )
				{
					string lastToken = args[ args.Length-1 ];
					// A quoted last argument ending in a backslash, such as "C:\work\", reaches
					// args with its closing quote taken as a literal character, so the text
					// between the last two quotes of the raw command line is used instead.
					if ( Environment.CommandLine.EndsWith( "\\\"" ) )
					{
						int cmdLineLength = Environment.CommandLine.Length;
						int lastTokenIdx = Environment.CommandLine.LastIndexOf( '"', cmdLineLength-2 ) + 1;
						if ( lastTokenIdx != 0 )
						{
							lastToken = Environment.CommandLine.Substring( lastTokenIdx, cmdLineLength-lastTokenIdx-1 );
						}
					}
					sd[String.Empty] = lastToken;
				}

				return sd;
			}
			catch ( Exception )
			{
				return null;
			}
		}
	}
}
