/*
 * Describes a vertex holding a position, a packed colour and a normal, with its byte size and
 * element layout for the graphics device.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
    public struct VertexPositionNormalColored
    {
        #region fields
        public Vector3 Position;
        public Color Color;
        public Vector3 Normal;

        /// <summary>
        /// 3 floats + 3 floats + one 4-byte packed colour = 12 + 12 + 4 = 28 bytes.
        /// </summary>
        public static int SizeInBytes = sizeof(float) * 3 + sizeof(float) * 3 + sizeof(int);

        /// <summary>
        /// All elements are in stream 0. Position is at offset 0, Color at 12 and Normal at 16,
        /// following the field order.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement(0, sizeof(float) * 3 + sizeof(int), VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0)
        };
        #endregion
    }
}
