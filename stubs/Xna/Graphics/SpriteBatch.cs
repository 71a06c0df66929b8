// Stand-in for XNA Framework 3.1: the sprite batch (plain; sprites are not drawn). DrawString hands
// its text to the text screen, which is what the user sees.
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
		}

		public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
		{
		}

		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
		{
		}

		public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
		{
			Show(text, color);
		}

		// Text goes to the screen-as-text; a blank text, or one drawn fully transparent (faded out), is
		// skipped, since nobody would see it.
		private static void Show(string text, Color color)
		{
			if (!string.IsNullOrWhiteSpace(text) && color.A != 0)
				TextScreen.Add(text);
		}
	}
}
