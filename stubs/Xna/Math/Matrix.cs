// Stand-in for XNA Framework 3.1: Matrix (real math, written from the game's calls).
// Row-vector convention (v * M), translation in M41..M43, right-handed view/projection.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Holds a 4x4 transform for row vectors and provides only the builders, inverse, product and
	/// equality shown. Unlike XNA's Matrix, this stub has no Forward, Up, Right or similar
	/// direction properties. It also has no addition, subtraction, negation or division operators,
	/// and no Decompose, Lerp or CreateWorld methods.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Matrix : IEquatable<Matrix>
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		private static readonly Matrix identity = new Matrix(
			1f, 0f, 0f, 0f,
			0f, 1f, 0f, 0f,
			0f, 0f, 1f, 0f,
			0f, 0f, 0f, 1f);

		public static Matrix Identity { get { return identity; } }

		public Matrix(
			float m11, float m12, float m13, float m14,
			float m21, float m22, float m23, float m24,
			float m31, float m32, float m33, float m34,
			float m41, float m42, float m43, float m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14;
			M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34;
			M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}

		public Vector3 Translation
		{
			get { return new Vector3(M41, M42, M43); }
			set
			{
				M41 = value.X;
				M42 = value.Y;
				M43 = value.Z;
			}
		}

		public static Matrix CreateTranslation(Vector3 position)
		{
			Matrix m = identity;
			m.M41 = position.X;
			m.M42 = position.Y;
			m.M43 = position.Z;
			return m;
		}

		public static Matrix CreateScale(float scale)
		{
			Matrix m = identity;
			m.M11 = scale;
			m.M22 = scale;
			m.M33 = scale;
			return m;
		}

		public static Matrix CreateRotationX(float radians)
		{
			float c = (float)Math.Cos(radians);
			float s = (float)Math.Sin(radians);
			Matrix m = identity;
			m.M22 = c;
			m.M23 = s;
			m.M32 = -s;
			m.M33 = c;
			return m;
		}

		public static Matrix CreateRotationY(float radians)
		{
			float c = (float)Math.Cos(radians);
			float s = (float)Math.Sin(radians);
			Matrix m = identity;
			m.M11 = c;
			m.M13 = -s;
			m.M31 = s;
			m.M33 = c;
			return m;
		}

		public static Matrix CreateRotationZ(float radians)
		{
			float c = (float)Math.Cos(radians);
			float s = (float)Math.Sin(radians);
			Matrix m = identity;
			m.M11 = c;
			m.M12 = s;
			m.M21 = -s;
			m.M22 = c;
			return m;
		}

		public static Matrix CreateFromQuaternion(Quaternion quaternion)
		{
			float x = quaternion.X, y = quaternion.Y, z = quaternion.Z, w = quaternion.W;
			float xx = x * x, yy = y * y, zz = z * z;
			float xy = x * y, xz = x * z, yz = y * z;
			float xw = x * w, yw = y * w, zw = z * w;
			Matrix m = identity;
			m.M11 = 1f - 2f * (yy + zz);
			m.M12 = 2f * (xy + zw);
			m.M13 = 2f * (xz - yw);
			m.M21 = 2f * (xy - zw);
			m.M22 = 1f - 2f * (xx + zz);
			m.M23 = 2f * (yz + xw);
			m.M31 = 2f * (xz + yw);
			m.M32 = 2f * (yz - xw);
			m.M33 = 1f - 2f * (xx + yy);
			return m;
		}

		// Roll about Z first, then pitch about X, then yaw about Y.
		public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
		{
			return CreateRotationZ(roll) * CreateRotationX(pitch) * CreateRotationY(yaw);
		}

		public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
		{
			Vector3 zAxis = Vector3.Normalize(cameraPosition - cameraTarget);
			Vector3 xAxis = Vector3.Normalize(Vector3.Cross(cameraUpVector, zAxis));
			Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
			return new Matrix(
				xAxis.X, yAxis.X, zAxis.X, 0f,
				xAxis.Y, yAxis.Y, zAxis.Y, 0f,
				xAxis.Z, yAxis.Z, zAxis.Z, 0f,
				-Vector3.Dot(xAxis, cameraPosition), -Vector3.Dot(yAxis, cameraPosition), -Vector3.Dot(zAxis, cameraPosition), 1f);
		}

		// Right-handed: view space looks down -Z, depth maps to 0..1.
		public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
		{
			if (fieldOfView <= 0f || fieldOfView >= MathHelper.Pi)
			{
				throw new ArgumentOutOfRangeException("fieldOfView");
			}
			if (nearPlaneDistance <= 0f)
			{
				throw new ArgumentOutOfRangeException("nearPlaneDistance");
			}
			if (farPlaneDistance <= 0f)
			{
				throw new ArgumentOutOfRangeException("farPlaneDistance");
			}
			if (nearPlaneDistance >= farPlaneDistance)
			{
				throw new ArgumentOutOfRangeException("nearPlaneDistance");
			}
			float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f);
			float xScale = yScale / aspectRatio;
			float range = nearPlaneDistance - farPlaneDistance;
			return new Matrix(
				xScale, 0f, 0f, 0f,
				0f, yScale, 0f, 0f,
				0f, 0f, farPlaneDistance / range, -1f,
				0f, 0f, nearPlaneDistance * farPlaneDistance / range, 0f);
		}

		// Mirror through the (normalised) plane: p' = p - 2 (n.p + d) n.
		public static Matrix CreateReflection(Plane value)
		{
			Plane p = Plane.Normalize(value);
			float a = p.Normal.X, b = p.Normal.Y, c = p.Normal.Z, d = p.D;
			return new Matrix(
				1f - 2f * a * a, -2f * a * b, -2f * a * c, 0f,
				-2f * a * b, 1f - 2f * b * b, -2f * b * c, 0f,
				-2f * a * c, -2f * b * c, 1f - 2f * c * c, 0f,
				-2f * a * d, -2f * b * d, -2f * c * d, 1f);
		}

		public static Matrix Transpose(Matrix matrix)
		{
			return new Matrix(
				matrix.M11, matrix.M21, matrix.M31, matrix.M41,
				matrix.M12, matrix.M22, matrix.M32, matrix.M42,
				matrix.M13, matrix.M23, matrix.M33, matrix.M43,
				matrix.M14, matrix.M24, matrix.M34, matrix.M44);
		}

		// Inverse by 2x2 sub-determinants (Laplace expansion over the first two rows).
		public static Matrix Invert(Matrix matrix)
		{
			Matrix m = matrix;
			float s0 = m.M11 * m.M22 - m.M21 * m.M12;
			float s1 = m.M11 * m.M23 - m.M21 * m.M13;
			float s2 = m.M11 * m.M24 - m.M21 * m.M14;
			float s3 = m.M12 * m.M23 - m.M22 * m.M13;
			float s4 = m.M12 * m.M24 - m.M22 * m.M14;
			float s5 = m.M13 * m.M24 - m.M23 * m.M14;

			float c5 = m.M33 * m.M44 - m.M43 * m.M34;
			float c4 = m.M32 * m.M44 - m.M42 * m.M34;
			float c3 = m.M32 * m.M43 - m.M42 * m.M33;
			float c2 = m.M31 * m.M44 - m.M41 * m.M34;
			float c1 = m.M31 * m.M43 - m.M41 * m.M33;
			float c0 = m.M31 * m.M42 - m.M41 * m.M32;

			float det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
			float inv = 1f / det;

			Matrix r;
			r.M11 = (m.M22 * c5 - m.M23 * c4 + m.M24 * c3) * inv;
			r.M12 = (-m.M12 * c5 + m.M13 * c4 - m.M14 * c3) * inv;
			r.M13 = (m.M42 * s5 - m.M43 * s4 + m.M44 * s3) * inv;
			r.M14 = (-m.M32 * s5 + m.M33 * s4 - m.M34 * s3) * inv;

			r.M21 = (-m.M21 * c5 + m.M23 * c2 - m.M24 * c1) * inv;
			r.M22 = (m.M11 * c5 - m.M13 * c2 + m.M14 * c1) * inv;
			r.M23 = (-m.M41 * s5 + m.M43 * s2 - m.M44 * s1) * inv;
			r.M24 = (m.M31 * s5 - m.M33 * s2 + m.M34 * s1) * inv;

			r.M31 = (m.M21 * c4 - m.M22 * c2 + m.M24 * c0) * inv;
			r.M32 = (-m.M11 * c4 + m.M12 * c2 - m.M14 * c0) * inv;
			r.M33 = (m.M41 * s4 - m.M42 * s2 + m.M44 * s0) * inv;
			r.M34 = (-m.M31 * s4 + m.M32 * s2 - m.M34 * s0) * inv;

			r.M41 = (-m.M21 * c3 + m.M22 * c1 - m.M23 * c0) * inv;
			r.M42 = (m.M11 * c3 - m.M12 * c1 + m.M13 * c0) * inv;
			r.M43 = (-m.M41 * s3 + m.M42 * s1 - m.M43 * s0) * inv;
			r.M44 = (m.M31 * s3 - m.M32 * s1 + m.M33 * s0) * inv;
			return r;
		}

		public static Matrix operator *(Matrix a, Matrix b)
		{
			Matrix r;
			r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
			r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
			r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
			r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;

			r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
			r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
			r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
			r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;

			r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
			r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
			r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
			r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;

			r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
			r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
			r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
			r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
			return r;
		}

		public static bool operator ==(Matrix matrix1, Matrix matrix2)
		{
			return matrix1.M11 == matrix2.M11 && matrix1.M12 == matrix2.M12 && matrix1.M13 == matrix2.M13 && matrix1.M14 == matrix2.M14
				&& matrix1.M21 == matrix2.M21 && matrix1.M22 == matrix2.M22 && matrix1.M23 == matrix2.M23 && matrix1.M24 == matrix2.M24
				&& matrix1.M31 == matrix2.M31 && matrix1.M32 == matrix2.M32 && matrix1.M33 == matrix2.M33 && matrix1.M34 == matrix2.M34
				&& matrix1.M41 == matrix2.M41 && matrix1.M42 == matrix2.M42 && matrix1.M43 == matrix2.M43 && matrix1.M44 == matrix2.M44;
		}

		public static bool operator !=(Matrix matrix1, Matrix matrix2)
		{
			return !(matrix1 == matrix2);
		}

		public bool Equals(Matrix other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Matrix && this == (Matrix)obj;
		}

		public override int GetHashCode()
		{
			return M11.GetHashCode() ^ M12.GetHashCode() ^ M13.GetHashCode() ^ M14.GetHashCode()
				^ M21.GetHashCode() ^ M22.GetHashCode() ^ M23.GetHashCode() ^ M24.GetHashCode()
				^ M31.GetHashCode() ^ M32.GetHashCode() ^ M33.GetHashCode() ^ M34.GetHashCode()
				^ M41.GetHashCode() ^ M42.GetHashCode() ^ M43.GetHashCode() ^ M44.GetHashCode();
		}

		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{ {M11:" + M11.ToString(c) + " M12:" + M12.ToString(c) + " M13:" + M13.ToString(c) + " M14:" + M14.ToString(c) + "}"
				+ " {M21:" + M21.ToString(c) + " M22:" + M22.ToString(c) + " M23:" + M23.ToString(c) + " M24:" + M24.ToString(c) + "}"
				+ " {M31:" + M31.ToString(c) + " M32:" + M32.ToString(c) + " M33:" + M33.ToString(c) + " M34:" + M34.ToString(c) + "}"
				+ " {M41:" + M41.ToString(c) + " M42:" + M42.ToString(c) + " M43:" + M43.ToString(c) + " M44:" + M44.ToString(c) + "} }";
		}
	}
}
