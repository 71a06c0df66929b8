/*
 * Uploads a polyline that lies in the plane Z = height, in one color, to vertex and index buffers
 * on the engine's graphics device. Index i simply points at vertex i. Draw binds both buffers and
 * draws the points as connected segments.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
	public class LineStrip2D
	{
		protected VertexPositionColor[] points;
		protected VertexBuffer vertexBuffer;
		protected IndexBuffer indexBuffer;
		protected int numPoints;
		
		public LineStrip2D(Vector2[] vertices, float height, Color color)
		{
			numPoints = vertices.Length;
			points = new VertexPositionColor[numPoints];

			short[] indices = new short[numPoints];

			for(int i = 0; i < numPoints; ++i)
			{
				points[i] = new VertexPositionColor(new Vector3(vertices[i].X, vertices[i].Y, height), color);
				indices[i] = (short)i;
			}
			
			vertexBuffer = new VertexBuffer(GameEngine.Engine.Graphics.GraphicsDevice, VertexPositionColor.SizeInBytes * numPoints, BufferUsage.None);
			vertexBuffer.SetData<VertexPositionColor>(points);
	        
			indexBuffer = new IndexBuffer(GameEngine.Engine.Graphics.GraphicsDevice, sizeof(short) * indices.Length, BufferUsage.None, IndexElementSize.SixteenBits);
			indexBuffer.SetData<short>(indices);
		}

		public void Draw()
		{
			GameEngine.Engine.Graphics.GraphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionColor.SizeInBytes);
			GameEngine.Engine.Graphics.GraphicsDevice.Indices = indexBuffer;

			// A line strip of n points has n - 1 segments, so 5 points draw 4 lines. With fewer
			// than two points the buffers are still bound, but nothing is drawn.
			if (numPoints > 1)
				GameEngine.Engine.Graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.LineStrip, 0, 0, numPoints, 0, numPoints - 1);
		}
	}
}
