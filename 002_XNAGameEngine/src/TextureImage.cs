/*
 * Shows a texture stretched over the element's layout rectangle, tinted by a colour fixed at
 * construction. For measuring, it reports the texture's own pixel size. Texture must therefore be
 * set, for example by a constructor, before layout asks for the element's size.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using static XNAGameEngine.GameEngine;
#endregion

namespace XNAGameEngine
{
    public class TextureImage : UIElement
    {
        #region Texture
        Texture2D texture;
        public Texture2D Texture { get { return texture; } set { texture = value; } }
        #endregion

        #region Color
        /// <summary>
        /// White means no tint; only the constructors set it.
        /// </summary>
        Color color = Color.White;
        #endregion

        #region ZOffset
        float zOffset;
        public float ZOffset { get { return zOffset; } set { zOffset = value; } }
        #endregion

        #region TextureImage
        public TextureImage()
        {
        }

        public TextureImage(Texture2D texture, Color color)
        {
            this.texture = texture;
            this.color = color;
        }

        /// <summary>
        /// Names are relative to the Textures content folder, so "Logo" loads Textures\Logo through
        /// the engine's content manager.
        /// </summary>
        public TextureImage(string textureName, Color color) : this(Engine.Content.Load<Texture2D>("Textures\\" + textureName), color) { }

        public TextureImage(string textureName) : this(textureName, Color.White) { }

        /// <summary>
        /// Both single-argument forms fall back to untinted white.
        /// </summary>
        public TextureImage(Texture2D texture) : this(texture, Color.White) { }
        #endregion

        #region DrawContents
        protected override void DrawContents(SpriteBatch spriteBatch)
        {
            // The alpha comes from layout alpha times element alpha and replaces the tint colour's
            // own alpha. zOffset moves the layer away from MidgroundDepth.
            spriteBatch.Draw(texture,
                new Rectangle(
                   (int)ContentLayout.Offset.X,
                   (int)ContentLayout.Offset.Y,
                   (int)ContentLayout.Width,
                   (int)ContentLayout.Height),
                null,
                new Color(color, ContentLayout.Alpha * alpha),
                0, Vector2.Zero, SpriteEffects.None, UserInterface.MidgroundDepth + zOffset);
        }
        #endregion

        #region GetContentSize
        protected override void GetContentSize(out float width, out float height)
        {
            // Reports the texel size, for example 64x32, however large the image is drawn.
            width = texture.Width;
            height = texture.Height;
        }
        #endregion
    }
}
