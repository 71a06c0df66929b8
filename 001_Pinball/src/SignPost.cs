/*
 * Builds a static sign from three stacked extruded pieces: a post, a board raised to the top of
 * the post, and a slightly smaller face textured by a text renderer. The renderer is kept so that
 * RenderText and ClearText can redraw the face after construction. The text texture has ten texels
 * per world unit of board size.
 */
using Microsoft.Xna.Framework;
using Box2D.XNA;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
	public class SignPost : DrawablePolygonBody
	{
		public SignPost(Vector3 startPoint, float width, float height, float postHeight, float rotation, Color color)
			: base()
		{
			this.width = width;
			this.height = height;

			// A 6 by 2 board gives a 60 by 20 texture, and the cast truncates, so board sizes
			// under 0.1 give zero texels.
			this.texWidth = (int)(width * 10);
			this.texHeight = (int)(height * 10);

			// create the polygon
			CompositeModel model = new CompositeModel();

			// create the post
			model.Components.Add(new PolygonVectorModel(Util.GenerateSquareVertices(0.5f), new SceneModelParameters() { Color = color, Extrusion = postHeight, IsCollisionEnabled = false }));
			model.Components.Add(new PolygonVectorModel(Util.GenerateRectangleVertices(width, 0.5f), new SceneModelParameters() { Color = color, Extrusion = height, HeightOffset = postHeight, IsCollisionEnabled = false }));
			textRenderer = new TextTextureRenderer(texWidth, texHeight);
			// Renders empty text first so the texture exists before it is handed to the face model
			// below.
			textRenderer.RenderText("", GameEngine.Engine.StandardFont, 1.0f, Color.White, Color.Black, null, Color.White);
			// The face is 95% of the board width and 90% of its height, and it is centered
			// vertically by the 5% offset. Its 0.55 depth exceeds the board's 0.5, so it stands
			// out past both board faces.
			model.Components.Add(new PolygonVectorModel(Util.GenerateRectangleVertices(width * 0.95f, 0.55f), new SceneModelParameters()
			{
				Color = Color.White,
				Extrusion = height * 0.9f,
				HeightOffset = postHeight + height * 0.05f,
				Texture = textRenderer.GetTexture(),
				TextureName = startPoint.ToString(),
				TextureScaleFactor = -2.0f
			}));

			// startPoint.Z goes to Init, and X and Y become the 2D body position.
			Init(model, startPoint.Z, true);
			Position = new Vector2(startPoint.X, startPoint.Y);
			Rotation = rotation;
		}

		public void RenderText(string text, float textHeight)
		{
			textRenderer.RenderText(text, GameEngine.Engine.StandardFont, textHeight, Color.White, Color.Black, null, Color.White);
		}

		public void ClearText()
		{
			// Clearing redraws an empty string rather than releasing the texture, so the face
			// keeps a blank texture.
			RenderText("", 1.0f);
		}

		private float width;
		private float height;

		private int texWidth;
		private int texHeight;

		private TextTextureRenderer textRenderer;
	}
}
