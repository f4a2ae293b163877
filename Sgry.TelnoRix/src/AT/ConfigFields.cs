using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Writes and reads the public fields of a settings object (such as DeviceConfig or
	/// BrailleConfig) as the "PREFIX.FIELD=value" lines of the programs' settings files.
	/// </summary>
	public static class ConfigFields
	{
		/// <summary>
		/// Writes each public field of a settings object as "PREFIX.FIELD=value" (a device as its ID).
		/// </summary>
		public static void Write( TextWriter writer, string prefix, object settings )
		{
			foreach( FieldInfo field in settings.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance) )
			{
				object value = field.GetValue( settings );
				if( value is BrailleDevice )
					value = ((BrailleDevice)value).ID;
				writer.WriteLine( "{0}.{1}={2}", prefix, field.Name, Convert.ToString(value, CultureInfo.InvariantCulture) );
			}
		}

		/// <summary>
		/// Sets the public fields of a settings object from "PREFIX.FIELD" values and returns it
		/// (boxed, for a structure); a field without a readable value keeps its own.
		/// </summary>
		public static object Read( Dictionary<string, string> values, string prefix, object settings )
		{
			foreach( FieldInfo field in settings.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance) )
			{
				string str;
				if( values.TryGetValue(prefix + "." + field.Name, out str) == false )
					continue;
				try
				{
					if( field.FieldType == typeof(BrailleDevice) )
						field.SetValue( settings, BrailleDevice.FromID(Int32.Parse(str)) );
					else if( field.FieldType.IsEnum )
						field.SetValue( settings, Enum.Parse(field.FieldType, str) );
					else
						field.SetValue( settings, Convert.ChangeType(str, field.FieldType, CultureInfo.InvariantCulture) );
				}
				catch( FormatException )
				{} // keeps the default
				catch( ArgumentException )
				{} // keeps the default
			}
			return settings;
		}
	}
}
