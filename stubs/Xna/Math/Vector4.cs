// Stand-in for XNA Framework 3.1: Vector4 (real math, written from the game's calls).
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Vector4 : IEquatable<Vector4>
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public Vector4(Vector3 value, float w)
		{
			X = value.X;
			Y = value.Y;
			Z = value.Z;
			W = w;
		}

		// Row vector times matrix: (x, y, z, w) * M.
		public static Vector4 Transform(Vector4 vector, Matrix matrix)
		{
			return new Vector4(
				vector.X * matrix.M11 + vector.Y * matrix.M21 + vector.Z * matrix.M31 + vector.W * matrix.M41,
				vector.X * matrix.M12 + vector.Y * matrix.M22 + vector.Z * matrix.M32 + vector.W * matrix.M42,
				vector.X * matrix.M13 + vector.Y * matrix.M23 + vector.Z * matrix.M33 + vector.W * matrix.M43,
				vector.X * matrix.M14 + vector.Y * matrix.M24 + vector.Z * matrix.M34 + vector.W * matrix.M44);
		}

		public static bool operator ==(Vector4 value1, Vector4 value2)
		{
			return value1.X == value2.X && value1.Y == value2.Y && value1.Z == value2.Z && value1.W == value2.W;
		}

		public static bool operator !=(Vector4 value1, Vector4 value2)
		{
			return !(value1 == value2);
		}

		public bool Equals(Vector4 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector4 && this == (Vector4)obj;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 104729);
		}

		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{X:" + X.ToString(c) + " Y:" + Y.ToString(c) + " Z:" + Z.ToString(c) + " W:" + W.ToString(c) + "}";
		}
	}
}
