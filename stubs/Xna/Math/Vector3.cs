// Stand-in for XNA Framework 3.1: Vector3 (real math, written from the game's calls).
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Vector3 : IEquatable<Vector3>
	{
		public float X;
		public float Y;
		public float Z;

		private static readonly Vector3 zero = new Vector3(0f, 0f, 0f);
		private static readonly Vector3 one = new Vector3(1f, 1f, 1f);
		private static readonly Vector3 up = new Vector3(0f, 1f, 0f);
		private static readonly Vector3 down = new Vector3(0f, -1f, 0f);

		public static Vector3 Zero { get { return zero; } }
		public static Vector3 One { get { return one; } }
		public static Vector3 Up { get { return up; } }
		public static Vector3 Down { get { return down; } }

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public Vector3(Vector2 value, float z)
		{
			X = value.X;
			Y = value.Y;
			Z = z;
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		public void Normalize()
		{
			float inv = 1f / (float)Math.Sqrt(X * X + Y * Y + Z * Z);
			X *= inv;
			Y *= inv;
			Z *= inv;
		}

		public static Vector3 Normalize(Vector3 value)
		{
			value.Normalize();
			return value;
		}

		public static float Dot(Vector3 vector1, Vector3 vector2)
		{
			return vector1.X * vector2.X + vector1.Y * vector2.Y + vector1.Z * vector2.Z;
		}

		public static Vector3 Cross(Vector3 vector1, Vector3 vector2)
		{
			return new Vector3(
				vector1.Y * vector2.Z - vector1.Z * vector2.Y,
				vector1.Z * vector2.X - vector1.X * vector2.Z,
				vector1.X * vector2.Y - vector1.Y * vector2.X);
		}

		public static Vector3 Lerp(Vector3 value1, Vector3 value2, float amount)
		{
			return new Vector3(
				value1.X + (value2.X - value1.X) * amount,
				value1.Y + (value2.Y - value1.Y) * amount,
				value1.Z + (value2.Z - value1.Z) * amount);
		}

		public static void Lerp(ref Vector3 value1, ref Vector3 value2, float amount, out Vector3 result)
		{
			result = Lerp(value1, value2, amount);
		}

		// Row vector times matrix: (x, y, z, 1) * M, no perspective divide.
		public static Vector3 Transform(Vector3 position, Matrix matrix)
		{
			return new Vector3(
				position.X * matrix.M11 + position.Y * matrix.M21 + position.Z * matrix.M31 + matrix.M41,
				position.X * matrix.M12 + position.Y * matrix.M22 + position.Z * matrix.M32 + matrix.M42,
				position.X * matrix.M13 + position.Y * matrix.M23 + position.Z * matrix.M33 + matrix.M43);
		}

		// Rotates by the quaternion (q v q*), the same rotation as Matrix.CreateFromQuaternion.
		public static Vector3 Transform(Vector3 value, Quaternion rotation)
		{
			float x = rotation.X, y = rotation.Y, z = rotation.Z, w = rotation.W;
			// t = 2 * cross(q.xyz, v); v' = v + w * t + cross(q.xyz, t)
			float tx = 2f * (y * value.Z - z * value.Y);
			float ty = 2f * (z * value.X - x * value.Z);
			float tz = 2f * (x * value.Y - y * value.X);
			return new Vector3(
				value.X + w * tx + (y * tz - z * ty),
				value.Y + w * ty + (z * tx - x * tz),
				value.Z + w * tz + (x * ty - y * tx));
		}

		public static Vector3 operator +(Vector3 value1, Vector3 value2)
		{
			return new Vector3(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z);
		}

		public static Vector3 operator -(Vector3 value1, Vector3 value2)
		{
			return new Vector3(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z);
		}

		public static Vector3 operator -(Vector3 value)
		{
			return new Vector3(-value.X, -value.Y, -value.Z);
		}

		public static Vector3 operator *(Vector3 value, float scaleFactor)
		{
			return new Vector3(value.X * scaleFactor, value.Y * scaleFactor, value.Z * scaleFactor);
		}

		public static Vector3 operator /(Vector3 value, float divider)
		{
			float inv = 1f / divider;
			return new Vector3(value.X * inv, value.Y * inv, value.Z * inv);
		}

		public static bool operator ==(Vector3 value1, Vector3 value2)
		{
			return value1.X == value2.X && value1.Y == value2.Y && value1.Z == value2.Z;
		}

		public static bool operator !=(Vector3 value1, Vector3 value2)
		{
			return !(value1 == value2);
		}

		public bool Equals(Vector3 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector3 && this == (Vector3)obj;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
		}

		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{X:" + X.ToString(c) + " Y:" + Y.ToString(c) + " Z:" + Z.ToString(c) + "}";
		}
	}
}
