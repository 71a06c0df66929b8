using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    /// <summary>
    /// A glow drawn over the finished frame where the sun appears on screen. The sun lies far
    /// away against LightDirection. UpdateOcclusion finds where it lands with this frame's View and
    /// Projection, and whether it is on screen; Draw then adds the glow there.
    /// </summary>
    public class LensFlareComponent : DrawableGameComponent
    {
        public Vector3 LightDirection { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        SpriteBatch spriteBatch;
        Texture2D glowTexture;

        Vector2 lightPosition;
        bool lightVisible;

        const float GlowScale = 4;

        public LensFlareComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            glowTexture = Game.Content.Load<Texture2D>(@"Textures\LightFlare");
        }

        /// <summary>
        /// Call after the scene is drawn with the View and Projection of this frame.
        /// </summary>
        public void UpdateOcclusion()
        {
            // The view is used without its translation, so the sun stays at an infinite distance.
            Matrix infiniteView = View;
            infiniteView.Translation = Vector3.Zero;

            Viewport viewport = GraphicsDevice.Viewport;
            Vector3 projected = viewport.Project(-LightDirection, Projection, infiniteView, Matrix.Identity);

            lightVisible = projected.Z >= 0 && projected.Z <= 1 &&
                           projected.X >= 0 && projected.X <= viewport.Width &&
                           projected.Y >= 0 && projected.Y <= viewport.Height;
            lightPosition = new Vector2(projected.X, projected.Y);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!lightVisible)
                return;

            Vector2 origin = new Vector2(glowTexture.Width, glowTexture.Height) / 2;

            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            spriteBatch.Draw(glowTexture, lightPosition, new Rectangle(0, 0, glowTexture.Width, glowTexture.Height), Color.White, 0, origin, GlowScale, SpriteEffects.None, 0);
            spriteBatch.End();
        }
    }
}
