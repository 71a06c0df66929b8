// Stand-in for XNA Framework 3.1: a depth-stencil buffer (plain; keeps its size and format only).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	public class DepthStencilBuffer : IDisposable
	{
		public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
			: this(graphicsDevice, width, height, format, MultiSampleType.None, 0)
		{
		}

		public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
		{
			GraphicsDevice = graphicsDevice;
			Width = width;
			Height = height;
			Format = format;
			MultiSampleType = multiSampleType;
			MultiSampleQuality = multiSampleQuality;
		}

		public GraphicsDevice GraphicsDevice { get; private set; }

		public int Width { get; private set; }

		public int Height { get; private set; }

		public DepthFormat Format { get; private set; }

		public MultiSampleType MultiSampleType { get; private set; }

		public int MultiSampleQuality { get; private set; }

		public bool IsDisposed { get; private set; }

		/// <summary>
		/// Only sets IsDisposed; nothing is freed and no Disposing event is raised, unlike XNA.
		/// </summary>
		public void Dispose()
		{
			IsDisposed = true;
		}
	}
}
