// Stand-in for XNA Framework 3.1: Viewport (real Project/Unproject, written from the game's calls).
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Viewport
	{
		private int x;
		private int y;
		private int width;
		private int height;
		private float minDepth;
		private float maxDepth;

		public int X { get { return x; } set { x = value; } }
		public int Y { get { return y; } set { y = value; } }
		public int Width { get { return width; } set { width = value; } }
		public int Height { get { return height; } set { height = value; } }
		public float MinDepth { get { return minDepth; } set { minDepth = value; } }
		public float MaxDepth { get { return maxDepth; } set { maxDepth = value; } }

		public float AspectRatio
		{
			get
			{
				if (height == 0 || width == 0)
				{
					return 0f;
				}
				return (float)width / (float)height;
			}
		}

		// On Windows the whole viewport is title safe (no TV overscan).
		public Rectangle TitleSafeArea
		{
			get { return new Rectangle(x, y, width, height); }
		}

		// Object space -> screen pixels (x, y) and depth in MinDepth..MaxDepth (z).
		public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
		{
			Matrix m = world * view * projection;
			Vector4 clip = Vector4.Transform(new Vector4(source, 1f), m);
			float w = clip.W;
			Vector3 ndc = new Vector3(clip.X, clip.Y, clip.Z);
			if (!WithinEpsilon(w, 1f))
			{
				ndc = ndc / w;
			}
			return new Vector3(
				(ndc.X + 1f) * 0.5f * width + x,
				(1f - ndc.Y) * 0.5f * height + y,
				ndc.Z * (maxDepth - minDepth) + minDepth);
		}

		// Screen pixels and depth -> object space; the inverse of Project.
		public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
		{
			Matrix inv = Matrix.Invert(world * view * projection);
			float nx = (source.X - x) / width * 2f - 1f;
			float ny = -((source.Y - y) / height * 2f - 1f);
			float nz = (source.Z - minDepth) / (maxDepth - minDepth);
			Vector4 v = Vector4.Transform(new Vector4(nx, ny, nz, 1f), inv);
			Vector3 result = new Vector3(v.X, v.Y, v.Z);
			if (!WithinEpsilon(v.W, 1f))
			{
				result = result / v.W;
			}
			return result;
		}

		private static bool WithinEpsilon(float a, float b)
		{
			float d = a - b;
			return -float.Epsilon <= d && d <= float.Epsilon;
		}

		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return "{X:" + x.ToString(c) + " Y:" + y.ToString(c) + " Width:" + width.ToString(c) + " Height:" + height.ToString(c)
				+ " MinDepth:" + minDepth.ToString(c) + " MaxDepth:" + maxDepth.ToString(c) + "}";
		}
	}
}
