// Stand-in for XNA Framework 3.1: Quaternion (real math, written from the game's calls).
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Provides only the members below. Unlike XNA's Quaternion, this stub has no Identity property
	/// and no Conjugate, Inverse, Lerp or CreateFromYawPitchRoll methods, so code that needs them
	/// will not compile against it.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Quaternion(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
		}

		public void Normalize()
		{
			float inv = 1f / Length();
			X *= inv;
			Y *= inv;
			Z *= inv;
			W *= inv;
		}

		public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
		{
			float half = angle * 0.5f;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, (float)Math.Cos(half));
		}

		// Inverse of Matrix.CreateFromQuaternion, picking the largest component for stability.
		public static Quaternion CreateFromRotationMatrix(Matrix matrix)
		{
			Matrix m = matrix;
			float trace = m.M11 + m.M22 + m.M33;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q.W = 0.25f * s;
				q.X = (m.M23 - m.M32) / s;
				q.Y = (m.M31 - m.M13) / s;
				q.Z = (m.M12 - m.M21) / s;
			}
			else if (m.M11 >= m.M22 && m.M11 >= m.M33)
			{
				float s = (float)Math.Sqrt(1f + m.M11 - m.M22 - m.M33) * 2f;
				q.X = 0.25f * s;
				q.Y = (m.M12 + m.M21) / s;
				q.Z = (m.M13 + m.M31) / s;
				q.W = (m.M23 - m.M32) / s;
			}
			else if (m.M22 > m.M33)
			{
				float s = (float)Math.Sqrt(1f + m.M22 - m.M11 - m.M33) * 2f;
				q.Y = 0.25f * s;
				q.X = (m.M12 + m.M21) / s;
				q.Z = (m.M23 + m.M32) / s;
				q.W = (m.M31 - m.M13) / s;
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m.M33 - m.M11 - m.M22) * 2f;
				q.Z = 0.25f * s;
				q.X = (m.M13 + m.M31) / s;
				q.Y = (m.M23 + m.M32) / s;
				q.W = (m.M12 - m.M21) / s;
			}
			return q;
		}

		public static float Dot(Quaternion quaternion1, Quaternion quaternion2)
		{
			return quaternion1.X * quaternion2.X + quaternion1.Y * quaternion2.Y + quaternion1.Z * quaternion2.Z + quaternion1.W * quaternion2.W;
		}

		// Spherical interpolation along the shorter arc; falls back to linear when nearly parallel.
		public static Quaternion Slerp(Quaternion quaternion1, Quaternion quaternion2, float amount)
		{
			float cos = Dot(quaternion1, quaternion2);
			float sign = 1f;
			if (cos < 0f)
			{
				cos = -cos;
				sign = -1f;
			}
			float w1, w2;
			if (cos > 0.999999f)
			{
				w1 = 1f - amount;
				w2 = amount * sign;
			}
			else
			{
				float angle = (float)Math.Acos(cos);
				float invSin = 1f / (float)Math.Sin(angle);
				w1 = (float)Math.Sin((1f - amount) * angle) * invSin;
				w2 = (float)Math.Sin(amount * angle) * invSin * sign;
			}
			return new Quaternion(
				w1 * quaternion1.X + w2 * quaternion2.X,
				w1 * quaternion1.Y + w2 * quaternion2.Y,
				w1 * quaternion1.Z + w2 * quaternion2.Z,
				w1 * quaternion1.W + w2 * quaternion2.W);
		}

		public static void Slerp(ref Quaternion quaternion1, ref Quaternion quaternion2, float amount, out Quaternion result)
		{
			result = Slerp(quaternion1, quaternion2, amount);
		}

		// Hamilton product.
		public static Quaternion operator *(Quaternion quaternion1, Quaternion quaternion2)
		{
			float x1 = quaternion1.X, y1 = quaternion1.Y, z1 = quaternion1.Z, w1 = quaternion1.W;
			float x2 = quaternion2.X, y2 = quaternion2.Y, z2 = quaternion2.Z, w2 = quaternion2.W;
			return new Quaternion(
				w1 * x2 + x1 * w2 + y1 * z2 - z1 * y2,
				w1 * y2 - x1 * z2 + y1 * w2 + z1 * x2,
				w1 * z2 + x1 * y2 - y1 * x2 + z1 * w2,
				w1 * w2 - x1 * x2 - y1 * y2 - z1 * z2);
		}

		public static bool operator ==(Quaternion quaternion1, Quaternion quaternion2)
		{
			return quaternion1.X == quaternion2.X && quaternion1.Y == quaternion2.Y && quaternion1.Z == quaternion2.Z && quaternion1.W == quaternion2.W;
		}

		public static bool operator !=(Quaternion quaternion1, Quaternion quaternion2)
		{
			return !(quaternion1 == quaternion2);
		}

		public bool Equals(Quaternion other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Quaternion && this == (Quaternion)obj;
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
