using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Sgry.TelnoRix
{
	/// <summary>
	/// Looks up translated user interface strings.
	/// </summary>
	/// <remarks>
	/// A resource file is a plain UTF-8 text file named "NAME.LANG.txt" beside the program
	/// (LANG is the current UI culture's name such as "ja-JP", or its language such as "ja").
	/// Each line is "key=value"; "\n" and "\t" in a value stand for a line break and a tab,
	/// and lines starting with '#' are comments. Keys that are not found keep their defaults.
	/// </remarks>
	public class Localizer
	{
		Dictionary<string, string> _Strings = new Dictionary<string, string>();

		#region Loading
		/// <summary>
		/// Loads the resource file of the given name for the current UI language, if there is one.
		/// </summary>
		public void LoadResourceFile( string name )
		{
			string dirPath = Path.GetDirectoryName( Application.ExecutablePath );
			CultureInfo culture = CultureInfo.CurrentUICulture;
			foreach( string lang in new string[]{ culture.Name, culture.TwoLetterISOLanguageName } )
			{
				string filePath = Path.Combine( dirPath, name + "." + lang + ".txt" );
				if( lang != String.Empty && File.Exists(filePath) )
				{
					LoadFile( filePath );
					return;
				}
			}
		}

		void LoadFile( string filePath )
		{
			foreach( string line in File.ReadAllLines(filePath, Encoding.UTF8) )
			{
				int sep = line.IndexOf( '=' );
				if( line.StartsWith("#") || sep <= 0 )
				{
					continue;
				}
				string key = line.Substring( 0, sep ).Trim();
				string value = line.Substring( sep + 1 ).Replace( "\\n", "\n" ).Replace( "\\t", "\t" );
				_Strings[key] = value;
			}
		}
		#endregion

		#region TryGetString
		/// <summary>
		/// Gets the string of the key, or the default when the key is not found.
		/// </summary>
		public string TryGetString( string key, string defaultValue )
		{
			string value;
			if( _Strings.TryGetValue(key, out value) )
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Sets the string of the key to the variable when the key is found.
		/// </summary>
		public bool TryGetString( string key, ref string target )
		{
			string value;
			if( _Strings.TryGetValue(key, out value) == false )
			{
				return false;
			}
			target = value;
			return true;
		}

		public bool TryGetString( string key, Control control )
		{
			string text = control.Text;
			if( TryGetString(key, ref text) == false )
			{
				return false;
			}
			control.Text = text;
			return true;
		}

		public bool TryGetString( string key, MenuItem menuItem )
		{
			string text = menuItem.Text;
			if( TryGetString(key, ref text) == false )
			{
				return false;
			}
			menuItem.Text = text;
			return true;
		}

		public bool TryGetString( string key, ColumnHeader header )
		{
			string text = header.Text;
			if( TryGetString(key, ref text) == false )
			{
				return false;
			}
			header.Text = text;
			return true;
		}
		#endregion

		/// <summary>
		/// Localizes a form and every control on it by the key "FORM.Text" and "FORM.CONTROL.Text".
		/// </summary>
		public void Localize( Control form )
		{
			TryGetString( form.Name + ".Text", form );
			LocalizeChildren( form.Name, form );
		}

		void LocalizeChildren( string formName, Control parent )
		{
			foreach( Control child in parent.Controls )
			{
				TryGetString( formName + "." + child.Name + ".Text", child );
				LocalizeChildren( formName, child );
			}
		}
	}
}
