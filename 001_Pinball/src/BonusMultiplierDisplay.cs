/*
 * Renders a text label once into a texture sized by BonusDisplay's constants and wraps it in a
 * TexturedLight at the given position and rotation. Callers work the display through the Light
 * property.
 */
using XNAGameEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    public class BonusMultiplierDisplay
    {
        TextTextureRenderer textRenderer;
        TexturedLight light;

        public TexturedLight Light
        {
            get { return light; }
        }

        public BonusMultiplierDisplay(Vector2 position, float rotation, string text, float textHeight, Color backgroundColor, Texture2D backgroundTexture)
        {
            textRenderer = new TextTextureRenderer(BonusDisplay.TextureWidth, BonusDisplay.TextureHeight);
            // The text is drawn only here, so the label cannot change afterwards.
            textRenderer.RenderText(text, XNAGameEngine.GameEngine.Engine.StandardFont, textHeight, Color.White, backgroundColor, backgroundTexture, Color.White);

            light = new TexturedLight(BonusDisplay.RenderWidth, BonusDisplay.RenderHeight, XNAGameEngine.Util.GetScaledColor(Color.White, 0.99f), 
                                      text, textRenderer.GetTexture());
            light.Position = position;
            light.Rotation = rotation;
        }
    }
}
