// Stand-in for XNA Framework 3.1: the device's vertex streams, clip planes and texture slots
// (plain; entries are made on first use and only keep what is set on them).
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
	// One vertex stream: remembers the buffer set on it (null is accepted).
	public class VertexStream
	{
		internal VertexStream()
		{
		}

		public VertexBuffer VertexBuffer { get; private set; }

		public int OffsetInBytes { get; private set; }

		public int VertexStride { get; private set; }

		public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
		{
			VertexBuffer = vb;
			OffsetInBytes = offsetInBytes;
			VertexStride = vertexStride;
		}
	}

	// GraphicsDevice.Vertices: Vertices[i] is never null.
	public class VertexStreamCollection
	{
		private readonly Dictionary<int, VertexStream> streams = new Dictionary<int, VertexStream>();

		internal VertexStreamCollection()
		{
		}

		public VertexStream this[int index]
		{
			get
			{
				if (index < 0)
					throw new ArgumentOutOfRangeException("index");
				VertexStream stream;
				if (!streams.TryGetValue(index, out stream))
				{
					stream = new VertexStream();
					streams[index] = stream;
				}
				return stream;
			}
		}
	}

	// One user clip plane.
	public class ClipPlane
	{
		internal ClipPlane()
		{
		}

		public bool IsEnabled { get; set; }

		public Plane Plane { get; set; }
	}

	// GraphicsDevice.ClipPlanes: ClipPlanes[i] is never null.
	public class ClipPlaneCollection
	{
		private readonly Dictionary<int, ClipPlane> planes = new Dictionary<int, ClipPlane>();

		internal ClipPlaneCollection()
		{
		}

		public ClipPlane this[int index]
		{
			get
			{
				if (index < 0)
					throw new ArgumentOutOfRangeException("index");
				ClipPlane plane;
				if (!planes.TryGetValue(index, out plane))
				{
					plane = new ClipPlane();
					planes[index] = plane;
				}
				return plane;
			}
		}
	}

	// GraphicsDevice.Textures: texture slots, null until set.
	public class TextureCollection
	{
		private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

		internal TextureCollection()
		{
		}

		public Texture this[int index]
		{
			get
			{
				Texture texture;
				textures.TryGetValue(index, out texture);
				return texture;
			}
			set
			{
				if (index < 0)
					throw new ArgumentOutOfRangeException("index");
				textures[index] = value;
			}
		}
	}
}
