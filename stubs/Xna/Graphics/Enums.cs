// Stand-in for XNA Framework 3.1: graphics enumerations (declarations only; nothing is drawn).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	// Blend factors for RenderState.SourceBlend / DestinationBlend.
	public enum Blend
	{
		Zero = 1,
		One = 2,
		SourceColor = 3,
		InverseSourceColor = 4,
		SourceAlpha = 5,
		InverseSourceAlpha = 6,
		DestinationAlpha = 7,
		InverseDestinationAlpha = 8,
		DestinationColor = 9,
		InverseDestinationColor = 10,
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
		Stencil = 4,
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
		Unknown = -1,
		Depth15Stencil1 = 56,
		Depth16 = 54,
		Depth24 = 51,
		Depth24Stencil8 = 48,
		Depth32 = 52,
	}

	// Kind of device.
	public enum DeviceType
	{
		Hardware = 1,
		Reference = 2,
		NullReference = 4,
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
		NonMaskable = 1,
		TwoSamples = 2,
		FourSamples = 4,
		EightSamples = 8,
	}

	// Primitive topologies.
	public enum PrimitiveType
	{
		PointList = 1,
		LineList = 2,
		LineStrip = 3,
		TriangleList = 4,
		TriangleStrip = 5,
		TriangleFan = 6,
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
		Discard = 1,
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
		FlipHorizontally = 1,
		FlipVertically = 256,
	}

	// Sprite sorting.
	public enum SpriteSortMode
	{
		Deferred = 0,
		Immediate = 1,
		Texture = 2,
		BackToFront = 3,
		FrontToBack = 4,
	}

	// Pixel formats.
	public enum SurfaceFormat
	{
		Unknown = -1,
		Color = 1,
		Bgr32 = 2,
		Bgr565 = 3,
		Single = 34,
		HalfVector4 = 43,
		Vector4 = 40,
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
		Vector4 = 3,
		Color = 4,
		Byte4 = 5,
		Short2 = 6,
		Short4 = 7,
		Unused = 17,
	}

	// Tessellation method of one vertex element.
	public enum VertexElementMethod
	{
		Default = 0,
		UV = 4,
		LookUp = 5,
		LookUpPresampled = 6,
	}

	// Meaning of one vertex element.
	public enum VertexElementUsage
	{
		Position = 0,
		BlendWeight = 1,
		BlendIndices = 2,
		Normal = 3,
		PointSize = 4,
		TextureCoordinate = 5,
		Tangent = 6,
		Binormal = 7,
		TessellateFactor = 8,
		Color = 10,
		Fog = 11,
		Depth = 12,
		Sample = 13,
	}
}
