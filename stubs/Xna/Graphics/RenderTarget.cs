// Stand-in for XNA Framework 3.1: render targets (plain; keep their size, GetTexture gives a blank texture).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	// Base of render targets; Width and Height are read to size blur offsets and quads.
	public abstract class RenderTarget : GraphicsResource
	{
		public int Width { get; internal set; }

		public int Height { get; internal set; }

		public SurfaceFormat Format { get; internal set; }

		public MultiSampleType MultiSampleType { get; internal set; }

		public int MultiSampleQuality { get; internal set; }

		public int LevelCount { get; internal set; }
	}

	// A 2-D render target; GetTexture returns the same blank texture of its size every time.
	public class RenderTarget2D : RenderTarget
	{
		private Texture2D texture;

		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
			: this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0)
		{
		}

		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
		{
			GraphicsDevice = graphicsDevice;
			Width = width;
			Height = height;
			LevelCount = numberLevels < 1 ? 1 : numberLevels;
			Format = format;
			MultiSampleType = multiSampleType;
			MultiSampleQuality = multiSampleQuality;
		}

		public Texture2D GetTexture()
		{
			if (texture == null)
				texture = new Texture2D(GraphicsDevice, Width, Height, 1, TextureUsage.None, Format);
			return texture;
		}
	}
}
