/*
 * Builds a single quad at Z = height, facing +Z, with its own color at each corner, so the
 * rasterizer blends the colors into a gradient. Draw binds it as stream 0 and draws it as a
 * two-triangle strip.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
	public class GradientMesh
	{
		private VertexBuffer vertexBuffer;

		public GradientMesh(FloatRect2D rect, IList<Color> colors, float height, GraphicsDevice graphicsDevice)
		{
			VertexPositionNormalColoredTexture[] vertices = new VertexPositionNormalColoredTexture[4];
			vertices[0] = new VertexPositionNormalColoredTexture();
			// Corners run (minX, maxY), max, min, (maxX, minY), so the strip forms triangles 0-1-2
			// and 1-2-3. Vertex i takes colors[i], so at least four colors are needed.
			vertices[0].Position = new Vector3(rect.Min.X, rect.Max.Y, height);
			vertices[0].Normal = new Vector3(0, 0, 1);
			vertices[0].Color = colors[0];

			vertices[1] = new VertexPositionNormalColoredTexture();
			vertices[1].Position = new Vector3(rect.Max, height);
			vertices[1].Normal = new Vector3(0, 0, 1);
			vertices[1].Color = colors[1];

			vertices[2] = new VertexPositionNormalColoredTexture();
			vertices[2].Position = new Vector3(rect.Min, height);
			vertices[2].Normal = new Vector3(0, 0, 1);
			vertices[2].Color = colors[2];

			vertices[3] = new VertexPositionNormalColoredTexture();
			vertices[3].Position = new Vector3(rect.Max.X, rect.Min.Y, height);
			vertices[3].Normal = new Vector3(0, 0, 1);
			vertices[3].Color = colors[3];

			vertexBuffer = new VertexBuffer(graphicsDevice, 4 * VertexPositionNormalColoredTexture.SizeInBytes, BufferUsage.WriteOnly);
			vertexBuffer.SetData(vertices);
		}

		public void Draw(GraphicsDevice device)
		{
			// Only the vertex stream is set here; the vertex declaration and the effect come from
			// the caller.
			device.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormalColoredTexture.SizeInBytes);
			device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
		}
	}
}
