/*
 * Renders a low-resolution display as a grid of numX by numY quads. Each quad samples one point of
 * a source texture and lays a point texture across its own area. The constructor runs every
 * position through the supplied transform and stores the results in a static vertex buffer, six
 * vertices per point with no index buffer. Draw binds that buffer, passes the view, projection and
 * both textures to the effect, and uses an identity world matrix because the transform is already
 * applied. ScreenMode chooses which effect technique draws it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
	/// <summary>
	/// Packs a position and two texture coordinates into 28 bytes, and the element offsets 0, 12
	/// and 20 must follow this field order.
	/// </summary>
	internal struct JumbotronVertex
	{
		public const int SizeInBytes = sizeof(float) * 3 + sizeof(float) * 2 + sizeof(float) * 2;
		public Vector3 Position;
		public Vector2 SampleTextureCoordinate;
		public Vector2 PointTextureCoordinate;

		/// <summary>
		/// Usage index 0 carries the sample coordinate and usage index 1 carries the point
		/// coordinate, and these are the two channels the effect reads.
		/// </summary>
		public static readonly VertexElement[] VertexElements = new VertexElement[]
		{
				new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
				new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
				new VertexElement(0, sizeof(float) * 5, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 1)
		};
	};

	public class JumbotronScreen
	{
		private int numPoints;
		private VertexBuffer vertexBuffer;
		private VertexDeclaration vertexDeclaration;

		private Effect jumbotronEffect;
		private EJumbotronScreenMode screenMode;
		private Texture2D pointTexture;

		/// <summary>
		/// Setting the mode swaps the technique at once, and a value outside the four cases only
		/// stores the mode, leaving the previous technique active.
		/// </summary>
		public EJumbotronScreenMode ScreenMode
		{
			get
			{
				return screenMode;
			}
			set
			{
				screenMode = value;

				switch (screenMode)
				{
					case EJumbotronScreenMode.Color:
						jumbotronEffect.CurrentTechnique = jumbotronEffect.Techniques["Jumbotron"];
						break;
					case EJumbotronScreenMode.Amber:
						jumbotronEffect.CurrentTechnique = jumbotronEffect.Techniques["JumbotronAmber"];
						break;
					case EJumbotronScreenMode.Green:
						jumbotronEffect.CurrentTechnique = jumbotronEffect.Techniques["JumbotronGreen"];
						break;
					case EJumbotronScreenMode.BlackAndWhite:
						jumbotronEffect.CurrentTechnique = jumbotronEffect.Techniques["JumbotronBandW"];
						break;
				}
			}
		}

		/// <summary>
		/// Samples the whole source texture, from 0,0 to 1,1.
		/// </summary>
		public JumbotronScreen(float width, float height, int numX, int numY, Matrix transform)
			: this(width, height, numX, numY, transform, Vector2.Zero, Vector2.One)
		{
		}

		public JumbotronScreen(float width, float height, int numX, int numY, Matrix transform,
			Vector2 textureStart, Vector2 textureEnd)
		{
			// load the jumbotron effect
			jumbotronEffect = GameEngine.Engine.Content.Load<Effect>("Shaders\\Jumbotron");
			pointTexture = GameEngine.Engine.Content.Load<Texture2D>("Textures\\JumbotronPoint");

			//vertex declaration
			vertexDeclaration = new VertexDeclaration(GameEngine.Engine.GraphicsDevice, JumbotronVertex.VertexElements);

			// store number of points
			numPoints = numX * numY;

			// create a vertex to hold data
			int vbSize = JumbotronVertex.SizeInBytes * numPoints * 6;
			JumbotronVertex[] vertices = new JumbotronVertex[numPoints * 6];

			// create each individual jumbotron screen pixel
			float pointWidth = width / numX;
			float pointHeight = height / numY;
			// The grid is centered on the origin and filled row by row from the top-left, with x
			// growing rightward and y going down.
			float xStart = -width / 2;
			float yStart = height / 2;
			int vertexIndex = 0;
			for (int y = 0; y < numY; y++)
			{
				for (int x = 0; x < numX; x++)
				{
					// calculate x/y bounds of the point
					float xleft = xStart + x * pointWidth;
					float ytop = yStart - y * pointHeight;

					// also calculate the texture coordinates for this virtual pixel (center)
					Vector2 textureCoord = new Vector2((x + 0.5f) / numX, (y + 0.5f) / numY);
					textureCoord = new Vector2(XNAGameEngine.MathUtil.Lerp(textureStart.X, textureEnd.X, textureCoord.X),
					   XNAGameEngine.MathUtil.Lerp(textureStart.Y, textureEnd.Y, textureCoord.Y));

					// draw two triangles to form each pixel, generate a set of vertices for each

					// triangle 1
					vertices[vertexIndex].Position = Vector3.Transform(new Vector3(xleft, ytop, 0), transform);
					vertices[vertexIndex].SampleTextureCoordinate = textureCoord;
					vertices[vertexIndex].PointTextureCoordinate = new Vector2(0, 0);
					vertexIndex++;

					vertices[vertexIndex].Position = Vector3.Transform(new Vector3(xleft + pointWidth, ytop, 0), transform);
					vertices[vertexIndex].SampleTextureCoordinate = textureCoord;
					vertices[vertexIndex].PointTextureCoordinate = new Vector2(1, 0);
					vertexIndex++;

					vertices[vertexIndex].Position = Vector3.Transform(new Vector3(xleft, ytop - pointHeight, 0), transform);
					vertices[vertexIndex].SampleTextureCoordinate = textureCoord;
					vertices[vertexIndex].PointTextureCoordinate = new Vector2(0, 1);
					vertexIndex++;

					// triangle 2
					vertices[vertexIndex].Position = Vector3.Transform(new Vector3(xleft + pointWidth, ytop, 0), transform);
					vertices[vertexIndex].SampleTextureCoordinate = textureCoord;
					vertices[vertexIndex].PointTextureCoordinate = new Vector2(1, 0);
					vertexIndex++;

					vertices[vertexIndex].Position = Vector3.Transform(new Vector3(xleft + pointWidth, ytop - pointHeight, 0), transform);
					vertices[vertexIndex].SampleTextureCoordinate = textureCoord;
					vertices[vertexIndex].PointTextureCoordinate = new Vector2(1, 1);
					vertexIndex++;

					vertices[vertexIndex].Position = Vector3.Transform(new Vector3(xleft, ytop - pointHeight, 0), transform);
					vertices[vertexIndex].SampleTextureCoordinate = textureCoord;
					vertices[vertexIndex].PointTextureCoordinate = new Vector2(0, 1);
					vertexIndex++;
				}
			}

			// create and initalize the vertex buffers
			vertexBuffer = new VertexBuffer(GameEngine.Engine.GraphicsDevice, vbSize, BufferUsage.WriteOnly);
			vertexBuffer.SetData<JumbotronVertex>(vertices);
		}

		public void Draw(Texture2D sampleTexture)
		{
			// The declaration and stream are bound on every call because other drawing, such as
			// the water mesh, binds its own.
			GameEngine.Engine.GraphicsDevice.VertexDeclaration = vertexDeclaration;
			GameEngine.Engine.GraphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, JumbotronVertex.SizeInBytes);

			// set view matrix
			jumbotronEffect.Parameters["View"].SetValue(GameEngine.Engine.ViewMatrix);
			jumbotronEffect.Parameters["Projection"].SetValue(GameEngine.Engine.ProjectionMatrix);
			// Identity because the constructor already moved the positions into world space.
			jumbotronEffect.Parameters["World"].SetValue(Matrix.Identity);

			jumbotronEffect.Parameters["SampleTexture"].SetValue(sampleTexture);
			jumbotronEffect.Parameters["PointTexture"].SetValue(pointTexture);

			jumbotronEffect.Begin();
			// Only the first pass of the current technique is run.
			jumbotronEffect.CurrentTechnique.Passes[0].Begin();

			// Two triangles per point, so 512 points draws 1024 triangles from the 3072 vertices.
			GameEngine.Engine.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, numPoints * 2);

			jumbotronEffect.CurrentTechnique.Passes[0].End();
			jumbotronEffect.End();
		}
	}
}
