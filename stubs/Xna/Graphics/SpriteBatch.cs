// Stand-in for XNA Framework 3.1: the sprite batch (plain; sprites are not drawn). DrawString hands
// its text to the text screen, which is what the user sees. A sprite of a one-pixel texture is a
// plain colour fill; Draw hands the area it covers (rotation aside) to the text screen too, so
// that it can tell text drawn over a highlight bar.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	public class SpriteBatch : GraphicsResource
	{
		public SpriteBatch(GraphicsDevice graphicsDevice)
		{
			GraphicsDevice = graphicsDevice;
		}

		public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
		{
		}

		public void End()
		{
		}

		public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
		{
			ShowFill(texture, new Vector2(destinationRectangle.X, destinationRectangle.Y), new Vector2(destinationRectangle.Width, destinationRectangle.Height), color);
		}

		public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
		{
			ShowFill(texture, new Vector2(destinationRectangle.X, destinationRectangle.Y), new Vector2(destinationRectangle.Width, destinationRectangle.Height), color);
		}

		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
		{
			Rectangle source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
			ShowFill(texture, position - origin * scale, new Vector2(source.Width, source.Height) * scale, color);
		}

		public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
		{
			// A blank text, or one drawn fully transparent (faded out), is skipped, since nobody
			// would see it.
			if (!string.IsNullOrWhiteSpace(text) && color.A != 0)
				TextScreen.Add(text, position - origin * scale, spriteFont.MeasureString(text) * scale, color);
		}

		// A fully transparent fill is skipped, like text.
		private static void ShowFill(Texture2D texture, Vector2 position, Vector2 size, Color color)
		{
			if (texture != null && texture.Width == 1 && texture.Height == 1 && color.A != 0)
				TextScreen.AddFill(position, size);
		}
	}
}
