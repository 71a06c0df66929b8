using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
	public class SphereMesh
	{
		private VertexBuffer vertexBuffer;
		private IndexBuffer indexBuffer;
		int numVertices;
		int numPrimitives;

		/// <summary>
		/// Builds a UV sphere as (stacks + 1) rows of (slices + 1) vertices; the seam column
		/// repeats so texture U can run from 0 to 1.
		/// </summary>
		public SphereMesh(int stacks, int slices, float radius, Color color, GraphicsDevice graphicsDevice)
		{
			// Example: stacks = 2, slices = 4 gives 3 * 5 = 15 vertices.
			numVertices = (stacks + 1) * (slices + 1);

			// Two triangles of three indices for each vertex in stacks rows; with 2 stacks and 4
			// slices that is 60 indices.
			int numIndices = 3 * stacks * (slices + 1) * 2;
			numPrimitives = numIndices / 3;

			int[] indices = new int[numIndices];

			VertexPositionNormalColoredTexture[] vertices =
				new VertexPositionNormalColoredTexture[numVertices];

			// phi runs from the top pole (0) to the bottom pole (pi); theta goes once around (0 to
			// 2 pi).
			float phiStep = (float)Math.PI / stacks;
			float thetaStep = ((float)Math.PI * 2.0f) / slices;


			//Used for index buffer
			int i = 0;

			//used for vertex buffer
			int j = 0;

			//index into triangle list used to set indices
			//because of the way traingle list it's multiplies by 3
			int k = 0;

			for (int stack = 0; stack < (stacks + 1); stack++)
			{
				//determines radius of the ring
				float r = (float)Math.Sin(stack * phiStep);
				// Y is the height along the pole axis, so the rings are stacked on Y.
				float y = (float)Math.Cos(stack * phiStep);

				for (int slice = 0; slice < (slices + 1); slice++)
				{
					float x = r * (float)Math.Sin(slice * thetaStep);
					float z = r * (float)Math.Cos(slice * thetaStep);
					vertices[j].Position = new Vector3(x * radius, y * radius, z * radius);
					vertices[j].Normal =
						Vector3.Normalize(new Vector3(x, y, z));
					vertices[j].TextureCoordinate =
						new Vector2((float)slice / slices, (float)stack / stacks);
					vertices[j].Color = color;
					j++;

					// Indices are only written on rows whose stack is not stacks - 1, so i
					// advances separately from j.
					if (stack != (stacks - 1))
					{
						//triangle 1 of square
						indices[k] = i + (slices + 1);
						k++;
						indices[k] = i + 1;
						k++;
						indices[k] = i;
						k++;

						//triangle 2 of square
						indices[k] = i + slices;
						k++;
						indices[k] = i + (slices + 1);
						k++;
						indices[k] = i;
						k++;
						//increment i, but only if its not a top vertex
						//otherwise wraps back around to 0.
						i++;
					}
				}
			}

			// The indices are 32-bit, so the device has to support 32-bit index buffers.
			vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionNormalColoredTexture), numVertices, BufferUsage.None);
			vertexBuffer.SetData<VertexPositionNormalColoredTexture>(vertices, 0, vertices.Length);
			
			//Initialize the indices of the triangles.
			indexBuffer = new IndexBuffer(graphicsDevice, typeof(int), numIndices, BufferUsage.None);
			indexBuffer.SetData<int>(indices, 0, indices.Length);
		}

		public void Draw(GraphicsDevice graphicsDevice)
		{
			graphicsDevice.Indices = indexBuffer;
			graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormalColoredTexture.SizeInBytes);
			// numPrimitives is numIndices / 3: every triangle in the index buffer is drawn.
			graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, numVertices, 0, numPrimitives);
		}
	}
}
