/*
 * Draws a solid rectangular frame around one wrapped child. The thickness also sets the inset on
 * all four sides, so the child is laid out inside the frame rather than under it. DrawContents
 * paints the frame's four strips and then lets the wrapper draw the child.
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
    public class Border : UIElementWrapper
    {
        #region BorderColor
        Color borderColor;
        public Color BorderColor { get { return borderColor; } set { borderColor = value; } }
        #endregion

        #region BorderThickness
        /// <summary>
        /// Frame width in pixels. It is cast to int when drawn, so a thickness of 1.5 paints
        /// 1-pixel strips while the child is still inset by 1.5.
        /// </summary>
        float borderThickness;
        public float BorderThickness
        {
            get { return borderThickness; }
            set
            {
                borderThickness = value;
                // Keeping all four wrap margins equal to the thickness is what pushes the child
                // clear of the strips drawn in DrawContents.
                leftWrapWidth = rightWrapWidth = topWrapHeight = bottomWrapHeight = borderThickness;

            }
        }
        #endregion

        #region Border
        public Border()
        {
            HorizontalAlignment = EHorizontalAlignment.Stretch;
            VerticalAlignment = EVerticalAlignment.Stretch;
        }

        /// <summary>
        /// Thickness goes through the property so the margins are set as well; alignment is left at
        /// the UIElement default.
        /// </summary>
        public Border(Color borderColor, float borderThickness)
        {
            this.borderColor = borderColor;
            BorderThickness = borderThickness;
        }
        #endregion

        #region DrawContents
        protected override void DrawContents(SpriteBatch spriteBatch)
        {
            // These are the top, bottom, left and right strips of the stretched one-pixel texture.
            // With thickness 2 and a 100x50 layout at (10,20) they are (10,20,100,2),
            // (10,68,100,2), (10,20,2,50) and (108,20,2,50), so the corners overlap.
            spriteBatch.Draw(Engine.SingleWhitePixelTexture, new Rectangle((int)ContentLayout.Offset.X, (int)ContentLayout.Offset.Y, (int)ContentLayout.Width, (int)borderThickness), null, borderColor, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
            spriteBatch.Draw(Engine.SingleWhitePixelTexture, new Rectangle((int)ContentLayout.Offset.X, (int)(ContentLayout.Offset.Y + ContentLayout.Height - borderThickness), (int)ContentLayout.Width, (int)borderThickness), null, borderColor, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
            spriteBatch.Draw(Engine.SingleWhitePixelTexture, new Rectangle((int)ContentLayout.Offset.X, (int)ContentLayout.Offset.Y, (int)borderThickness, (int)ContentLayout.Height), null, borderColor, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
            spriteBatch.Draw(Engine.SingleWhitePixelTexture, new Rectangle((int)(ContentLayout.Offset.X + ContentLayout.Width - borderThickness),(int)ContentLayout.Offset.Y, (int)borderThickness, (int)ContentLayout.Height), null, borderColor, 0, Vector2.Zero, SpriteEffects.None, 0.5f);

            base.DrawContents(spriteBatch);
        }
        #endregion
    }
}
