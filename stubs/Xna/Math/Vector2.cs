// Stand-in for XNA Framework 3.1: Vector2 (real math, written from the game's calls).
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Vector2 : IEquatable<Vector2>
	{
		public float X;
		public float Y;

		private static readonly Vector2 zero = new Vector2(0f, 0f);
		private static readonly Vector2 one = new Vector2(1f, 1f);

		public static Vector2 Zero { get { return zero; } }
		public static Vector2 One { get { return one; } }

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public Vector2(float value)
		{
			X = value;
			Y = value;
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		public void Normalize()
		{
			float inv = 1f / (float)Math.Sqrt(X * X + Y * Y);
			X *= inv;
			Y *= inv;
		}

		public static float Distance(Vector2 value1, Vector2 value2)
		{
			float dx = value1.X - value2.X;
			float dy = value1.Y - value2.Y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		public static void Distance(ref Vector2 value1, ref Vector2 value2, out float result)
		{
			result = Distance(value1, value2);
		}

		public static float Dot(Vector2 value1, Vector2 value2)
		{
			return value1.X * value2.X + value1.Y * value2.Y;
		}

		public static void Dot(ref Vector2 value1, ref Vector2 value2, out float result)
		{
			result = value1.X * value2.X + value1.Y * value2.Y;
		}

		public static void Add(ref Vector2 value1, ref Vector2 value2, out Vector2 result)
		{
			result = new Vector2(value1.X + value2.X, value1.Y + value2.Y);
		}

		public static Vector2 Subtract(Vector2 value1, Vector2 value2)
		{
			return new Vector2(value1.X - value2.X, value1.Y - value2.Y);
		}

		public static void Subtract(ref Vector2 value1, ref Vector2 value2, out Vector2 result)
		{
			result = new Vector2(value1.X - value2.X, value1.Y - value2.Y);
		}

		public static Vector2 Lerp(Vector2 value1, Vector2 value2, float amount)
		{
			return new Vector2(value1.X + (value2.X - value1.X) * amount, value1.Y + (value2.Y - value1.Y) * amount);
		}

		// Cubic Hermite spline between value1 and value2 with the given tangents.
		public static Vector2 Hermite(Vector2 value1, Vector2 tangent1, Vector2 value2, Vector2 tangent2, float amount)
		{
			float s = amount;
			float s2 = s * s;
			float s3 = s2 * s;
			float h1 = 2f * s3 - 3f * s2 + 1f;
			float h2 = -2f * s3 + 3f * s2;
			float h3 = s3 - 2f * s2 + s;
			float h4 = s3 - s2;
			return new Vector2(
				value1.X * h1 + value2.X * h2 + tangent1.X * h3 + tangent2.X * h4,
				value1.Y * h1 + value2.Y * h2 + tangent1.Y * h3 + tangent2.Y * h4);
		}

		// Row vector times matrix: (x, y, 0, 1) * M.
		public static Vector2 Transform(Vector2 position, Matrix matrix)
		{
			return new Vector2(
				position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M41,
				position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M42);
		}

		public static Vector2 operator +(Vector2 value1, Vector2 value2)
		{
			return new Vector2(value1.X + value2.X, value1.Y + value2.Y);
		}

		public static Vector2 operator -(Vector2 value1, Vector2 value2)
		{
			return new Vector2(value1.X - value2.X, value1.Y - value2.Y);
		}

		public static Vector2 operator -(Vector2 value)
		{
			return new Vector2(-value.X, -value.Y);
		}

		public static Vector2 operator *(Vector2 value, float scaleFactor)
		{
			return new Vector2(value.X * scaleFactor, value.Y * scaleFactor);
		}

		public static Vector2 operator *(float scaleFactor, Vector2 value)
		{
			return new Vector2(value.X * scaleFactor, value.Y * scaleFactor);
		}

		public static Vector2 operator /(Vector2 value1, float divider)
		{
			float inv = 1f / divider;
			return new Vector2(value1.X * inv, value1.Y * inv);
		}

		public static bool operator ==(Vector2 value1, Vector2 value2)
		{
			return value1.X == value2.X && value1.Y == value2.Y;
		}

		public static bool operator !=(Vector2 value1, Vector2 value2)
		{
			return !(value1 == value2);
		}

		public bool Equals(Vector2 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector2 && this == (Vector2)obj;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() * 397);
		}

		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{X:" + X.ToString(c) + " Y:" + Y.ToString(c) + "}";
		}
	}
}
