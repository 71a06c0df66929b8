using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
    /// <summary>
    /// A UIElement that displays a set of strings as they scroll through the element
    /// </summary>
    public class ScrollingStringDisplay : UIElement
    {
        #region Properties

        private string[] strings;
        /// <summary>
        /// Gets or sets the strings to display in the element
        /// </summary>
        public string[] Strings
        {
            get { return strings; }
            set { strings = value; }
        }

        private SpriteFont font = GameEngine.Engine.StandardFont;
        /// <summary>
        /// Gets or sets the font used to draw the text in the element
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
            set
            {
                font = value;
                UpdateTextSize();
            }
        }

        private float textHeight = 10;
        /// <summary>
        /// Gets or sets the height of the display text in pixels
        /// </summary>
        public float TextHeight
        {
            get { return textHeight; }
            set
            {
                textHeight = value;

                UpdateTextSize();
            }
        }

        private Color textColor = Color.White;
        /// <summary>
        /// Gets or sets the color of the text
        /// </summary>
        public Color TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        private float scrollPixelsPerSecond = 5;
        /// <summary>
        /// Gets or sets the number of pixels to scroll every second
        /// </summary>
        public float ScrollPixelsPerSecond
        {
            get { return scrollPixelsPerSecond; }
            set { scrollPixelsPerSecond = value; }
        }

        private int numStringsToShow = 10;
        /// <summary>
        /// Gets or sets the number of strings to be shown at once
        /// </summary>
        public int NumStringsToShow
        {
            get { return numStringsToShow; }
            set { numStringsToShow = value; }
        }
        #endregion

        #region Constructor

        public ScrollingStringDisplay()
        {
            UpdateTextSize();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Show the first string
        /// </summary>
        public void Reset()
        {
            currentStringPos = 0;
            pixelOffset = 0;
        }

        #endregion

        #region UIElement Implementation

        protected override void DrawContents(SpriteBatch spriteBatch)
        {
            float elapsedSeconds = (float)GameEngine.Engine.CurrentGameTime.ElapsedGameTime.TotalSeconds;
            // Drawing starts at the bottom of the content area and moves upward, so the newest
            // string is at the bottom and older ones stack above it.
            float yPosition = ContentLayout.Offset.Y + ContentLayout.Height;

            pixelOffset += elapsedSeconds * scrollPixelsPerSecond;
            // At most one string advances per frame. If more than textHeight pixels pass in a
            // frame, the leftover carries over into the next frames.
            if (pixelOffset > textHeight)
            {
                currentStringPos++;
                pixelOffset -= textHeight;
            }
            yPosition -= pixelOffset;

            for (int i = 0; i < numStringsToShow; i++)
            {
                // Strings run from currentStringPos back toward index 0. Once it goes below 0
                // there is nothing older, so drawing stops early.
                int stringIndex = currentStringPos - i;
                if (stringIndex < 0)
                {
                    return;
                }

                // Positions past the end of the array, and null entries, leave a blank row. The
                // scrolling keeps going, so all the text eventually moves out of view.
                if (stringIndex < strings.Length && strings[stringIndex] != null)
                {
                    // Each line is scaled so its height equals textHeight, then centred
                    // horizontally.
                    Vector2 size = font.MeasureString(strings[stringIndex]) * fontScale;
                    float xOffset = (ContentLayout.Width - size.X) / 2;

                    spriteBatch.DrawString(font, strings[stringIndex], new Vector2(xOffset,
                        yPosition), new Color(textColor, ContentLayout.Alpha * alpha), 0f, Vector2.Zero, fontScale, SpriteEffects.None, 0.5f);

                }

                yPosition -= textHeight;
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Calculate the size of the string in pixels to use to scale the string to the layout
        /// </summary>
        private void UpdateTextSize()
        {
            // Measuring "Wy" covers both a capital and a descender, giving a full line height for
            // any text. For example, a font 20 pixels tall with textHeight 10 gives a scale of
            // 0.5.
            Vector2 size = font.MeasureString(measureString);

            fontScale = textHeight / size.Y;
        }
        #endregion

        #region Data

        private static string measureString = "Wy";
        private float fontScale;
        private int currentStringPos;
        private float pixelOffset;
        #endregion
    }
}
