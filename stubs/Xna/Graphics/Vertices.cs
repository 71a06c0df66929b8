// Stand-in for XNA Framework 3.1: vertex declarations, elements and the two built-in vertex types
// (plain; layouts are kept, nothing is uploaded).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	// One element of a vertex layout.
	public struct VertexElement
	{
		/// <summary>
		/// Held in private fields with no getters in this stub, unlike XNA, where each value is
		/// readable through a public property.
		/// </summary>
		private short stream;
		private short offset;
		private VertexElementFormat elementFormat;
		private VertexElementMethod elementMethod;
		private VertexElementUsage elementUsage;
		private byte usageIndex;

		public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
		{
			this.stream = stream;
			this.offset = offset;
			this.elementFormat = elementFormat;
			this.elementMethod = elementMethod;
			this.elementUsage = elementUsage;
			this.usageIndex = usageIndex;
		}
	}

	// A vertex layout for the device.
	public class VertexDeclaration : GraphicsResource
	{
		/// <summary>
		/// Copied but never read back here, while XNA returns the elements through
		/// GetVertexElements.
		/// </summary>
		private readonly VertexElement[] elements;

		public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
		{
			if (elements == null)
				throw new ArgumentNullException("elements");
			GraphicsDevice = graphicsDevice;
			this.elements = (VertexElement[])elements.Clone();
		}
	}

	// Position and colour (16 bytes).
	public struct VertexPositionColor
	{
		public Vector3 Position;
		public Color Color;

		public static readonly VertexElement[] VertexElements = new VertexElement[]
		{
			new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
			new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
		};

		public VertexPositionColor(Vector3 position, Color color)
		{
			Position = position;
			Color = color;
		}

		public static int SizeInBytes
		{
			get { return 16; }
		}
	}

	// Position and texture coordinate (20 bytes).
	public struct VertexPositionTexture
	{
		public Vector3 Position;
		public Vector2 TextureCoordinate;

		public static readonly VertexElement[] VertexElements = new VertexElement[]
		{
			new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
			new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
		};

		public static int SizeInBytes
		{
			get { return 20; }
		}
	}
}
