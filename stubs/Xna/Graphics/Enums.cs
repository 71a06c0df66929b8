// Stand-in for XNA Framework 3.1: graphics enumerations (declarations only; nothing is drawn).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	// Blend factors for RenderState.SourceBlend / DestinationBlend.
	public enum Blend
	{
		Zero = 1,
		One = 2,
		SourceAlpha = 5,
		InverseSourceAlpha = 6,
	}

	// How a buffer is used; combined with |.
	[Flags]
	public enum BufferUsage
	{
		None = 0,
		WriteOnly = 8,
		Points = 64,
	}

	// What GraphicsDevice.Clear clears; combined with |.
	[Flags]
	public enum ClearOptions
	{
		Target = 1,
		DepthBuffer = 2,
	}

	// Face culling.
	public enum CullMode
	{
		None = 1,
		CullClockwiseFace = 2,
		CullCounterClockwiseFace = 3,
	}

	// Depth-stencil buffer formats.
	public enum DepthFormat
	{
		Depth24Stencil8 = 48,
	}

	// Kind of device.
	public enum DeviceType
	{
		Hardware = 1,
	}

	// Size of one index in an IndexBuffer.
	public enum IndexElementSize
	{
		SixteenBits = 0,
		ThirtyTwoBits = 1,
	}

	// Multisampling (anti-aliasing) levels.
	public enum MultiSampleType
	{
		None = 0,
		TwoSamples = 2,
		FourSamples = 4,
	}

	// Primitive topologies.
	public enum PrimitiveType
	{
		PointList = 1,
		LineStrip = 3,
		TriangleList = 4,
		TriangleStrip = 5,
	}

	// Whether Begin/End save and restore the device state.
	public enum SaveStateMode
	{
		None = 0,
		SaveState = 1,
	}

	// How SetData treats existing buffer contents.
	[Flags]
	public enum SetDataOptions
	{
		None = 0,
		NoOverwrite = 2,
	}

	// Sprite blending.
	public enum SpriteBlendMode
	{
		None = 0,
		AlphaBlend = 1,
		Additive = 2,
	}

	// Sprite mirroring.
	[Flags]
	public enum SpriteEffects
	{
		None = 0,
	}

	// Sprite sorting.
	public enum SpriteSortMode
	{
		Deferred = 0,
		Immediate = 1,
	}

	// Pixel formats.
	public enum SurfaceFormat
	{
		Color = 1,
	}

	// Texture creation options.
	[Flags]
	public enum TextureUsage
	{
		None = 0,
		AutoGenerateMipMap = 1024,
	}

	// Data type of one vertex element.
	public enum VertexElementFormat
	{
		Single = 0,
		Vector2 = 1,
		Vector3 = 2,
		Color = 4,
	}

	// Tessellation method of one vertex element.
	public enum VertexElementMethod
	{
		Default = 0,
	}

	// Meaning of one vertex element.
	public enum VertexElementUsage
	{
		Position = 0,
		Normal = 3,
		TextureCoordinate = 5,
		Color = 10,
		Fog = 11,
	}
}
