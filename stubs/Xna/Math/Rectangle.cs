// Stand-in for XNA Framework 3.1: Rectangle (integer rectangle, written from the game's calls).
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Rectangle : IEquatable<Rectangle>
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public Rectangle(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public int Left { get { return X; } }
		public int Top { get { return Y; } }

		public static bool operator ==(Rectangle a, Rectangle b)
		{
			return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
		}

		public static bool operator !=(Rectangle a, Rectangle b)
		{
			return !(a == b);
		}

		public bool Equals(Rectangle other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Rectangle && this == (Rectangle)obj;
		}

		public override int GetHashCode()
		{
			return X ^ (Y * 397) ^ (Width * 7919) ^ (Height * 104729);
		}

		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{X:" + X.ToString(c) + " Y:" + Y.ToString(c) + " Width:" + Width.ToString(c) + " Height:" + Height.ToString(c) + "}";
		}
	}
}
