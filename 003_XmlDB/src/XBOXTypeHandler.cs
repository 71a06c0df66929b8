/*
 * Supplies string converters for the simple types that TypeStructure saves as element text.
 * XBOXTypeDescriptor.GetConverter picks one by type: an EnumConverter for enums, a shared instance
 * for string, Guid, bool, int, float, Vector2, Vector3 and Color, and NullConverter for anything
 * else. NullConverter's false answers make TypeStructure treat the type as a list or as a set of
 * members. Each converter turns a value into text with ConvertTo and parses that text back with
 * ConvertFrom.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XmlDB
{
	/// <summary>
	/// The base class answers true for any type and passes data through unchanged when parsing,
	/// which makes it the string converter.
	/// </summary>
	internal class XBOXTypeConverter
	{
		public virtual bool CanConvertFrom(Type type)
		{
			// Default implementation - can convert from a string
			return true;
		}

		public virtual bool CanConvertTo(Type type)
		{
			// Default implementation - can convert to a string
			return true;
		}

		public virtual object ConvertFrom(object data)
		{
			// Default - just return the original object
			return data;
		}

		public virtual object ConvertTo(object obj, Type convertType)
		{
			// Default
			return obj.ToString();
		}
	}

	internal class NullConverter : XBOXTypeConverter
	{
		public override bool CanConvertTo(Type type)
		{
			return false;
		}

		public override bool CanConvertFrom(Type type)
		{
			return false;
		}
	}

	internal class BoolConverter : XBOXTypeConverter
	{
		public override object ConvertTo(object obj, Type convertType)
		{
			return ((bool)obj).ToString();
		}

		public override object ConvertFrom(object data)
		{
			// Boolean.Parse ignores case, so both the True that ToString writes and a hand-written
			// true load.
			return Boolean.Parse((string)data);
		}
	}

	internal class IntConverter : XBOXTypeConverter
	{
		public override object ConvertTo(object obj, Type convertType)
		{
			return ((int)obj).ToString();
		}

		public override object ConvertFrom(object data)
		{
			// Int32.Parse throws on text outside the int range, such as 3000000000.
			return Int32.Parse((string)data);
		}
	}

	internal class FloatConverter : XBOXTypeConverter
	{
		public override object ConvertTo(object obj, Type convertType)
		{
			// The invariant culture keeps a dot as the decimal separator, so 0.5 is written and
			// parsed as 0.5 whatever the machine's locale.
			return ((float)obj).ToString(CultureInfo.InvariantCulture);
		}

		public override object ConvertFrom(object data)
		{
			return Single.Parse((string)data, CultureInfo.InvariantCulture);
		}
	}

	internal class GuidConverter : XBOXTypeConverter
	{
		public override object ConvertTo(object obj, Type convertType)
		{
			// Written in the hyphenated 36-character form, which the Guid constructor parses back.
			return ((Guid)obj).ToString();
		}

		public override object ConvertFrom(object data)
		{
			return new Guid((string)data);
		}
	}

	internal class EnumConverter : XBOXTypeConverter
	{
		Type enumType;

		public EnumConverter(Type enumType)
		{
			this.enumType = enumType;
		}

		public override object ConvertTo(object obj, Type convertType)
		{
			return obj.ToString();
		}

		public override object ConvertFrom(object data)
		{
			// Parsing ignores case, and a flags value that ToString wrote as "A, B" parses back to
			// the combined value.
			return Enum.Parse(enumType, (string)data, true);
		}
	}

	internal class Vector2Converter : XBOXTypeConverter
	{
		public override object ConvertTo(object obj, Type convertType)
		{
			// Written as plain comma-separated numbers in the invariant culture, the form the
			// parser below reads back, for example "1.5,2".
			return String.Format(CultureInfo.InvariantCulture, "{0},{1}", ((Vector2)obj).X, ((Vector2)obj).Y);
		}

		public override object ConvertFrom(object data)
		{
			// The split must give at least two parts; extra parts are ignored, and fewer throw
			// IndexOutOfRangeException.
			string[] dataArray = ((string)data).Split(',');
			return new Vector2(Single.Parse(dataArray[0], CultureInfo.InvariantCulture), 
				Single.Parse(dataArray[1], CultureInfo.InvariantCulture));
		}
	}

	internal class Vector3Converter : XBOXTypeConverter
	{
		public override object ConvertTo(object obj, Type convertType)
		{
			return String.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", ((Vector3)obj).X, ((Vector3)obj).Y, ((Vector3)obj).Z);
		}

		public override object ConvertFrom(object data)
		{
			string[] dataArray = ((string)data).Split(',');
			return new Vector3(Single.Parse(dataArray[0], CultureInfo.InvariantCulture), 
				Single.Parse(dataArray[1], CultureInfo.InvariantCulture),
				Single.Parse(dataArray[2], CultureInfo.InvariantCulture));
		}
	}

	internal class ColorConverter : XBOXTypeConverter
	{
		public override object ConvertTo(object obj, Type convertType)
		{
			// Channels are written as bytes from 0 to 255 in R,G,B,A order, e.g. opaque red as
			// 255,0,0,255; parsing needs at least four parts, each fitting a byte.
			return String.Format("{0},{1},{2},{3}", ((Color)obj).R, ((Color)obj).G, ((Color)obj).B, ((Color)obj).A);
		}

		public override object ConvertFrom(object data)
		{
			string[] dataArray = ((string)data).Split(',');
			return new Color(Byte.Parse(dataArray[0]), 
				Byte.Parse(dataArray[1]),
				Byte.Parse(dataArray[2]),
				Byte.Parse(dataArray[3]));
		}
	}

	/// <summary>
	/// Since TypeDescriptor.GetConverter won't work on the Xbox, implement a similar class
	/// </summary>
	internal class XBOXTypeDescriptor
	{
		/// <summary>
		/// These converters hold no state, so one instance of each is shared by every lookup.
		/// </summary>
		private static XBOXTypeConverter nullConverter = new NullConverter();
		private static XBOXTypeConverter stringConverter = new XBOXTypeConverter();
		private static XBOXTypeConverter guidConverter = new GuidConverter();
		private static XBOXTypeConverter boolConverter = new BoolConverter();
		private static XBOXTypeConverter intConverter = new IntConverter();
		private static XBOXTypeConverter floatConverter = new FloatConverter();
		private static XBOXTypeConverter vector2Converter = new Vector2Converter();
		private static XBOXTypeConverter vector3Converter = new Vector3Converter();
		private static XBOXTypeConverter colorConverter = new ColorConverter();

		public static XBOXTypeConverter GetConverter(Type type)
		{
			XBOXTypeConverter converter = nullConverter;

			// If it's an enum, return the enum type converter
			if (type.IsEnum)
			{
				// Enums get a new converter on each call because it holds the enum type.
				return new EnumConverter(type);
			}

			// Types are matched by full name; any other type, including long or double, keeps
			// nullConverter.
			switch (type.FullName)
			{
				case "System.String":
					converter = stringConverter;
					break;
				case "System.Guid":
					converter = guidConverter;
					break;
				case "System.Boolean":
					converter = boolConverter;
					break;
				case "System.Int32":
					converter = intConverter;
					break;
				case "System.Single":
					converter = floatConverter;
					break;
				case "Microsoft.Xna.Framework.Vector2":
					converter = vector2Converter;
					break;
				case "Microsoft.Xna.Framework.Vector3":
					converter = vector3Converter;
					break;
				case "Microsoft.Xna.Framework.Graphics.Color":
					converter = colorConverter;
					break;
			}

			return converter;
		}
	}
}
