using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
    /// <summary>
    /// Textured, lit vertex; the element offsets below assume the field order Position, Color,
    /// Normal, TextureCoordinate.
    /// </summary>
    public struct VertexPositionNormalColoredTexture
    {
        #region fields
        /// <summary>
        /// Position of the vertex
        /// </summary>
        public Vector3 Position;
        public Color Color;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        /// <summary>
        /// How much memory (in bytes) one VertexPositionNormalColoredTexture takes
        /// </summary>
        public static int SizeInBytes = sizeof(float) * 3 + sizeof(int) + sizeof(float) * 3 + sizeof(float) * 2;

        /// <summary>
        /// Describes our vertex format. That includes how big it is, and
        /// what the individual components of it mean.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement(0, sizeof(float) * 3 + sizeof(int), VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, sizeof(float) * 3 + sizeof(int) + sizeof(float) * 3, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };
        #endregion
    }
}
