// Stand-in for XNA Framework 3.1: vertex and index buffers (plain; data is accepted and dropped,
// sizes are kept).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
	public class VertexBuffer : GraphicsResource
	{
		public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
		{
			GraphicsDevice = graphicsDevice;
			SizeInBytes = sizeInBytes;
			BufferUsage = usage;
		}

		public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage)
			: this(graphicsDevice, SizeOf(vertexType) * elementCount, usage)
		{
		}

		public int SizeInBytes { get; private set; }

		public BufferUsage BufferUsage { get; private set; }

		/// <summary>
		/// Only a null array is checked and the data is dropped, as in every SetData here; XNA
		/// copies it into the buffer and rejects a start or count outside the array.
		/// </summary>
		public void SetData<T>(T[] data) where T : struct
		{
			if (data == null)
				throw new ArgumentNullException("data");
		}

		public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct
		{
			if (data == null)
				throw new ArgumentNullException("data");
		}

		// Size of one element of a struct type, 0 when it cannot be told.
		internal static int SizeOf(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			try
			{
				return Marshal.SizeOf(type);
			}
			catch (ArgumentException)
			{
				return 0;
			}
		}
	}

	// A vertex buffer refilled every frame (particles).
	public class DynamicVertexBuffer : VertexBuffer
	{
		public DynamicVertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
			: base(graphicsDevice, sizeInBytes, usage)
		{
		}

		/// <summary>
		/// The options are ignored as well, since nothing is kept to discard or append to.
		/// </summary>
		public void SetData<T>(T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
		{
			if (data == null)
				throw new ArgumentNullException("data");
		}
	}

	public class IndexBuffer : GraphicsResource
	{
		public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize)
		{
			GraphicsDevice = graphicsDevice;
			SizeInBytes = sizeInBytes;
			BufferUsage = usage;
			IndexElementSize = elementSize;
		}

		public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
			: this(graphicsDevice, VertexBuffer.SizeOf(indexType) * elementCount, usage,
				VertexBuffer.SizeOf(indexType) == 4 ? IndexElementSize.ThirtyTwoBits : IndexElementSize.SixteenBits)
		{
		}

		public int SizeInBytes { get; private set; }

		public BufferUsage BufferUsage { get; private set; }

		public IndexElementSize IndexElementSize { get; private set; }

		public void SetData<T>(T[] data) where T : struct
		{
			if (data == null)
				throw new ArgumentNullException("data");
		}

		public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct
		{
			if (data == null)
				throw new ArgumentNullException("data");
		}
	}
}
