// Stand-in for XNA Framework 3.1: Color (4 packed bytes, written from the game's calls).
// XNA 3.1 keeps Color in Microsoft.Xna.Framework.Graphics; packed as A<<24 | R<<16 | G<<8 | B.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
	/// <summary>
	/// Holds a colour as one packed uint that only the constructors and channel properties below
	/// read or write. Unlike XNA's Color, this stub has no public PackedValue property.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	public struct Color : IEquatable<Color>
	{
		private uint packedValue;

		public Color(byte r, byte g, byte b, byte a)
		{
			packedValue = Pack(r, g, b, a);
		}

		public Color(float r, float g, float b)
		{
			packedValue = Pack(ToByte(r), ToByte(g), ToByte(b), 255);
		}

		public Color(float r, float g, float b, float a)
		{
			packedValue = Pack(ToByte(r), ToByte(g), ToByte(b), ToByte(a));
		}

		public Color(Vector3 vector)
		{
			packedValue = Pack(ToByte(vector.X), ToByte(vector.Y), ToByte(vector.Z), 255);
		}

		public Color(Vector4 vector)
		{
			packedValue = Pack(ToByte(vector.X), ToByte(vector.Y), ToByte(vector.Z), ToByte(vector.W));
		}

		public Color(Color rgb, float a)
		{
			packedValue = Pack(rgb.R, rgb.G, rgb.B, ToByte(a));
		}

		private static uint Pack(byte r, byte g, byte b, byte a)
		{
			return ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
		}

		// 0..1 (clamped) to 0..255, rounded to nearest.
		private static byte ToByte(float value)
		{
			if (float.IsNaN(value) || value <= 0f)
			{
				return 0;
			}
			if (value >= 1f)
			{
				return 255;
			}
			return (byte)(value * 255f + 0.5f);
		}

		private static byte ClampByte(float value)
		{
			if (float.IsNaN(value) || value <= 0f)
			{
				return 0;
			}
			if (value >= 255f)
			{
				return 255;
			}
			return (byte)(value + 0.5f);
		}

		public byte R
		{
			get { return (byte)(packedValue >> 16); }
			set { packedValue = (packedValue & 0xFF00FFFFu) | ((uint)value << 16); }
		}

		public byte G
		{
			get { return (byte)(packedValue >> 8); }
			set { packedValue = (packedValue & 0xFFFF00FFu) | ((uint)value << 8); }
		}

		public byte B
		{
			get { return (byte)packedValue; }
			set { packedValue = (packedValue & 0xFFFFFF00u) | value; }
		}

		public byte A
		{
			get { return (byte)(packedValue >> 24); }
			set { packedValue = (packedValue & 0x00FFFFFFu) | ((uint)value << 24); }
		}

		public Vector3 ToVector3()
		{
			return new Vector3(R / 255f, G / 255f, B / 255f);
		}

		public Vector4 ToVector4()
		{
			return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
		}

		public static Color Lerp(Color value1, Color value2, float amount)
		{
			Color c = new Color();
			c.R = ClampByte(value1.R + (value2.R - value1.R) * amount);
			c.G = ClampByte(value1.G + (value2.G - value1.G) * amount);
			c.B = ClampByte(value1.B + (value2.B - value1.B) * amount);
			c.A = ClampByte(value1.A + (value2.A - value1.A) * amount);
			return c;
		}

		public static bool operator ==(Color a, Color b)
		{
			return a.packedValue == b.packedValue;
		}

		public static bool operator !=(Color a, Color b)
		{
			return a.packedValue != b.packedValue;
		}

		public bool Equals(Color other)
		{
			return packedValue == other.packedValue;
		}

		public override bool Equals(object obj)
		{
			return obj is Color && ((Color)obj).packedValue == packedValue;
		}

		public override int GetHashCode()
		{
			return packedValue.GetHashCode();
		}

		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{R:" + R.ToString(c) + " G:" + G.ToString(c) + " B:" + B.ToString(c) + " A:" + A.ToString(c) + "}";
		}

		// Named colours used by the game (standard web/.NET values).
		private static Color Named(uint argb)
		{
			Color c = new Color();
			c.packedValue = argb;
			return c;
		}

		/// <summary>
		/// Only these fifteen named colours exist in this stub. XNA's Color offers the full
		/// standard web set, so using any other name here fails to compile.
		/// </summary>
		public static Color TransparentBlack { get { return Named(0x00000000u); } }
		public static Color Beige { get { return Named(0xFFF5F5DCu); } }
		public static Color Black { get { return Named(0xFF000000u); } }
		public static Color Blue { get { return Named(0xFF0000FFu); } }
		public static Color BurlyWood { get { return Named(0xFFDEB887u); } }
		public static Color CornflowerBlue { get { return Named(0xFF6495EDu); } }
		public static Color DarkBlue { get { return Named(0xFF00008Bu); } }
		public static Color Gray { get { return Named(0xFF808080u); } }
		public static Color Green { get { return Named(0xFF008000u); } }
		public static Color LightGreen { get { return Named(0xFF90EE90u); } }
		public static Color LightSeaGreen { get { return Named(0xFF20B2AAu); } }
		public static Color Orange { get { return Named(0xFFFFA500u); } }
		public static Color Red { get { return Named(0xFFFF0000u); } }
		public static Color White { get { return Named(0xFFFFFFFFu); } }
		public static Color Yellow { get { return Named(0xFFFFFF00u); } }
	}
}
