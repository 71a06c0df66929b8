/*
 * Shows one unwrapped line of text and keeps its measured size cached for layout. Setting Text,
 * Font or FontScale remeasures at once, and TextHeight works backwards to the FontScale that gives
 * that height. GetContentSize therefore returns cached values without measuring. Drawing scales
 * the colour's alpha by the layout and element alpha and can add a black drop shadow.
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
    public class TextBlock : UIElement
    {
        #region Text
        string text = "";
        public string Text { get { return text; } set { text = value; CalculateTextSize(); } }
        #endregion

        #region TextColor
        Color textColor = Color.White;
        public Color TextColor { get { return textColor; } set { textColor = value; } }
        #endregion

        #region Font
        /// <summary>
        /// Read when the element is constructed, so the engine's standard font must be loaded
        /// before any TextBlock is created.
        /// </summary>
        SpriteFont font = Engine.StandardFont;
        public SpriteFont Font { get { return font; } set { font = value; CalculateTextSize(); } }
        #endregion

        #region FontScale
        float fontScale = 1f;
        public float FontScale { get { return fontScale; } set { fontScale = value; CalculateTextSize(); } }
        #endregion

        #region TextWidth
        float textWidth;
        public float TextHeight
        {
            get { return textHeight; }
            set
            {
                textHeight = value;
                // Converts the wanted height into a scale: if the font measures 32 pixels high,
                // TextHeight = 20 sets FontScale to 0.625, and the FontScale setter then
                // remeasures width and height.
                FontScale = textHeight / absTextHeight;
            }
        }
        #endregion

        #region TextHeight
        float textHeight;
        /// <summary>
        /// A value set here lasts only until the next remeasure.
        /// </summary>
        public float TextWidth { get { return textWidth; } set { textWidth = value; } }
        #endregion

        #region AbsTextHeight
        /// <summary>
        /// Unscaled measured height, the divisor TextHeight uses.
        /// </summary>
        float absTextHeight;
        #endregion

        #region DropShadowed
        bool dropShadowed;
        public bool DropShadowed { get { return dropShadowed; } set { dropShadowed = value; } }
        #endregion

        #region TextBlock
        public TextBlock()
        {
            CalculateTextSize();
        }
        #endregion

        #region TextBlock
        public TextBlock(string text)
        {
            this.text = text;
            CalculateTextSize();
        }
        #endregion

        #region DrawContents
        protected override void DrawContents(SpriteBatch spriteBatch)
        {
            float newAlpha = textColor.A / 255f * ContentLayout.Alpha * alpha;
            if (dropShadowed)
                spriteBatch.DrawString(font, text, ContentLayout.Offset, new Color(Color.Black, newAlpha), 0, new Vector2(-textHeight * 0.075f), fontScale, SpriteEffects.None, 0.51f);
            spriteBatch.DrawString(font, text, ContentLayout.Offset, new Color(textColor, newAlpha), 0, Vector2.Zero, fontScale, SpriteEffects.None, UserInterface.MidgroundDepth);
        }
        #endregion

        #region GetContentSize
        protected override void GetContentSize(out float width, out float height)
        {
            width = textWidth;
            height = textHeight;
        }
        #endregion

        #region CalculateTextSize
        void CalculateTextSize()
        {
            Vector2 textSize = font.MeasureString(text);
            absTextHeight = textSize.Y;
            textWidth = textSize.X * fontScale;
            textHeight = textSize.Y * fontScale;
        }
        #endregion
    }
}
