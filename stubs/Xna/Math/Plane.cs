// Stand-in for XNA Framework 3.1: Plane (real math, written from the game's calls).
// Points p on the plane satisfy Dot(Normal, p) + D = 0.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Only the Vector4 constructor and Normalize exist here. XNA's Plane also has other
	/// constructors and the Dot, DotCoordinate and Intersects methods.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Plane : IEquatable<Plane>
	{
		public Vector3 Normal;
		public float D;

		public Plane(Vector4 value)
		{
			Normal = new Vector3(value.X, value.Y, value.Z);
			D = value.W;
		}

		public void Normalize()
		{
			float length = Normal.Length();
			if (length > 0f)
			{
				float inv = 1f / length;
				Normal = Normal * inv;
				D *= inv;
			}
		}

		public static Plane Normalize(Plane value)
		{
			value.Normalize();
			return value;
		}

		public static bool operator ==(Plane lhs, Plane rhs)
		{
			return lhs.Normal == rhs.Normal && lhs.D == rhs.D;
		}

		public static bool operator !=(Plane lhs, Plane rhs)
		{
			return !(lhs == rhs);
		}

		public bool Equals(Plane other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Plane && this == (Plane)obj;
		}

		public override int GetHashCode()
		{
			return Normal.GetHashCode() ^ (D.GetHashCode() * 397);
		}

		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{Normal:" + Normal.ToString() + " D:" + D.ToString(c) + "}";
		}
	}
}
