/*
 * Shows text broken into lines that fit the element's laid-out width. UpdateContentLayout rebuilds
 * the line list and line height from Text, Font, FontScale and ContentLayout.Width. GetContentSize
 * and DrawContents only read that cached list, so property changes show after the next layout
 * update. Before the first update the size is zero by zero.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static XNAGameEngine.GameEngine;
#endregion

namespace XNAGameEngine
{
    public class WrappedTextBlock : UIElement
    {
        List<string> textLines = new List<string>();

        #region Text
        string text = "";
        public string Text { get { return text; } set { text = value; } }
        #endregion

        #region TextColor
        Color textColor = Color.White;
        public Color TextColor { get { return textColor; } set { textColor = value; } }
        #endregion

        #region Font
        SpriteFont font = Engine.StandardFont;
        public SpriteFont Font { get { return font; } set { font = value; } }
        #endregion

        #region FontScale
        float fontScale = 1f;
        public float FontScale { get { return fontScale; } set { fontScale = value; } }
        #endregion

        #region TextHeight
        float textHeight;
        #endregion

        #region WrappedTextBlock
        public WrappedTextBlock()
        {
            
        }
        #endregion

        #region WrappedTextBlock
        public WrappedTextBlock(string text)
        {
            this.text = text;
        }
        #endregion

        #region DrawContents
        protected override void DrawContents(SpriteBatch spriteBatch)
        {
            Vector2 pos = ContentLayout.Offset;

            foreach (string line in textLines)
            {
                spriteBatch.DrawString(font, line, pos, textColor, 0, Vector2.Zero, fontScale, SpriteEffects.None, UserInterface.MidgroundDepth);
                // Lines advance by one fixed height, measured from a sample string, not by each
                // line's own height.
                pos.Y += textHeight;
            }
        }
        #endregion

        #region GetContentSize
        protected override void GetContentSize(out float width, out float height)
        {
            height = textHeight * textLines.Count;

            float max = 0;
            foreach (string line in textLines)
            {
                Vector2 lineSize = font.MeasureString(line);
                if (lineSize.X > max)
                    max = lineSize.X;
            }
            width = max * fontScale;
        }
        #endregion

        #region UpdateContentLayout
        protected override void UpdateContentLayout()
        {
            textLines.Clear();

            int index = 0;
            // spaceIndex is the position in text of the last space on the current line, and
            // spaceLength is the line's length before that space. A spaceLength of 0 means no
            // usable break point, which includes a space at the start of a line.
            int spaceIndex = 0;
            int spaceLength = 0;

            string currentLine = "";

            while (index < text.Length)
            {
                char c = text[index];
                if (c == '\n')
                {
                    textLines.Add(currentLine);
                    currentLine = "";
                    spaceLength = 0;
                }
                else
                {
                    currentLine += c;
                    Vector2 lineSize = font.MeasureString(currentLine);
                    // The space is recorded before the overflow test, so a space that itself
                    // pushes past the width still serves as the break.
                    if (c == ' ')
                    {
                        spaceIndex = index;
                        spaceLength = currentLine.Length - 1;

                    }

                    // A word with no earlier space on its line is never broken and overflows the
                    // width. Example with a width of five characters and text "aa bb cc": at "aa
                    // bb " the line overflows, so "aa bb" is emitted. index then returns to that
                    // space, the increment skips it, and "cc" becomes the last line.
                    if (lineSize.X * fontScale > ContentLayout.Width && spaceLength != 0)
                    {
                        textLines.Add(currentLine.Substring(0, spaceLength));
                        index = spaceIndex;

                        spaceLength = 0;

                        currentLine = "";
                    }
                }
                index++;
            }

            // A trailing newline adds no empty last line, but consecutive newlines still add empty
            // lines between them.
            if (!string.IsNullOrEmpty(currentLine))
                textLines.Add(currentLine);

            textHeight = font.MeasureString("Wy").Y * fontScale;
        }
        #endregion
    }
}
