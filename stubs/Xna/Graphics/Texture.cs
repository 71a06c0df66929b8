// Stand-in for XNA Framework 3.1: textures (plain; keep their size, hold no pixels).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	// Base of all textures.
	public abstract class Texture : GraphicsResource
	{
		public int LevelCount { get; internal set; }

		public TextureUsage TextureUsage { get; internal set; }

		public SurfaceFormat Format { get; internal set; }
	}

	// A 2-D texture. Width and Height are kept because the UI lays out images with them.
	public class Texture2D : Texture
	{
		// Size of a blank texture made for a content placeholder.
		internal const int BlankSize = 64;

		private int width;
		private int height;

		// Blank placeholder for ContentManager: a 64x64 Color texture with no device.
		internal Texture2D()
			: this(null, BlankSize, BlankSize, 1, TextureUsage.None, SurfaceFormat.Color)
		{
		}

		public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
		{
			GraphicsDevice = graphicsDevice;
			this.width = width;
			this.height = height;
			LevelCount = numberLevels < 1 ? 1 : numberLevels;
			TextureUsage = usage;
			Format = format;
		}

		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}

		// Pixels are accepted and dropped.
		public void SetData<T>(T[] data) where T : struct
		{
			if (data == null)
				throw new ArgumentNullException("data");
		}
	}

	// Target of GraphicsDevice.ResolveBackBuffer (a copy of the back buffer; here blank).
	public class ResolveTexture2D : Texture2D
	{
		public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
			: base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format)
		{
		}
	}
}
