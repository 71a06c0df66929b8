using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    public class TextTextureRenderer
    {
        private int width, height;
        private RenderTarget2D renderTarget;
        private DepthStencilBuffer stencilBuffer;
        private SpriteBatch spriteBatch;
        private Texture2D texture;

        public TextTextureRenderer(int width, int height)
        {
            this.width = width;
            this.height = height;

            renderTarget =
               new RenderTarget2D(GameEngine.Engine.GraphicsDevice, width, height, 1, SurfaceFormat.Color);
            // The depth-stencil buffer has to be at least as large as the render target. The
            // device's own buffer may not be, so a buffer sized to this target is kept, using the
            // device's format.
            stencilBuffer = new DepthStencilBuffer(GameEngine.Engine.GraphicsDevice, width, height, GameEngine.Engine.GraphicsDevice.DepthStencilBuffer.Format);

            spriteBatch = new SpriteBatch(GameEngine.Engine.GraphicsDevice);
        }

        /// <summary>
        /// Scale example: a font line 20 high and textHeight 40 give a scale of 2. A 100-wide
        /// string then becomes 200 wide, so on a 256-wide image it starts at x = 28.
        /// </summary>
        public void RenderText(string text, SpriteFont font, float textHeight, Color textColor, Color backgroundColor, Texture2D backgroundTexture, Color backgroundTextureColor)
        {
            // enable alpha blending
            GameEngine.Engine.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            GameEngine.Engine.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            GameEngine.Engine.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                
            // set the graphics device's render target
            GameEngine.Engine.GraphicsDevice.SetRenderTarget(0, renderTarget);

            // obtain the original stencil buffer to restore later
            DepthStencilBuffer originalStencilBuffer = GameEngine.Engine.GraphicsDevice.DepthStencilBuffer;

            // set the stencil buffer to the one for the render target
            GameEngine.Engine.GraphicsDevice.DepthStencilBuffer = stencilBuffer;

            // clear the render target
            GameEngine.Engine.GraphicsDevice.Clear(backgroundColor);

            // With Deferred sorting, sprites are drawn in call order and the 0.5 layer depth is
            // ignored, so the background must be drawn before the text. SaveState restores the
            // device states when End is called.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            if (backgroundTexture != null)
            {
                spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, width, height), null,
                                 backgroundTextureColor, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
            }

            // find the text's size
            Vector2 textSize = font.MeasureString(text);

            // calculate the scale needed for the text to fit the target height
            float scale = textHeight / textSize.Y;

            // calculate the width of the scaled text
            float scaledTextWidth = textSize.X * scale;

            // draw the text to the render target
            spriteBatch.DrawString(font, text, new Vector2((width - scaledTextWidth) / 2.0f, (height - textHeight) / 2.0f),
                                   textColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);

            spriteBatch.End();

            // reset the render target
            GameEngine.Engine.GraphicsDevice.SetRenderTarget(0, null);

            // reset the stencil buffer
            GameEngine.Engine.GraphicsDevice.DepthStencilBuffer = originalStencilBuffer;

            // The texture is taken only after the render target is unset, because in XNA 3.1
            // setting the target back to null is what resolves its contents.
            texture = renderTarget.GetTexture();
        }

        // retrieve the rendered text's texture
        public Texture2D GetTexture()
        {
            // Returns null until RenderText has been called.
            return texture;
        }
    }
}
