/*
 * Builds a textured quad on top of TriangleStripMesh. The constructor fills in the base class's
 * corner positions, height and color, then calls Init. The override gives vertex i the matching
 * corner of the texture rectangle, so each sprite corner shows the same corner of
 * textureCoordinates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
	/// <summary>
	/// A triangle strip that is used for drawing sprites
	/// </summary>
	public class SpriteMesh: TriangleStripMesh
	{
		private FloatRect2D textureCoordinates;

		public SpriteMesh(FloatRect2D spriteRect, FloatRect2D textureCoordinates, float height, Color color, GraphicsDevice graphicsDevice)
		{
			// The corner order (minX, maxY), max, min, (maxX, minY) makes two triangles when drawn
			// as a strip.
			srcVertices = new Vector2[] {
				new Vector2(spriteRect.Min.X, spriteRect.Max.Y),
				spriteRect.Max,
				spriteRect.Min,
				new Vector2(spriteRect.Max.X, spriteRect.Min.Y)};

			// Stored before Init runs, so the override below already has it if Init reaches it.
			this.textureCoordinates = textureCoordinates;
			this.height = height;
			this.color = color;

			Init(graphicsDevice);
		}

		protected override void CalculateTextureCoordinates(VertexPositionNormalColoredTexture[] vertices)
		{
			vertices[0].TextureCoordinate = new Vector2(textureCoordinates.Min.X, textureCoordinates.Max.Y);
			vertices[1].TextureCoordinate = textureCoordinates.Max;
			vertices[2].TextureCoordinate = textureCoordinates.Min;
			vertices[3].TextureCoordinate = new Vector2(textureCoordinates.Max.X, textureCoordinates.Min.Y);
		}
	}
}
