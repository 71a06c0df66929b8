/*
 * A hidden text element that grows from a small scale toward a target size when ShowText is
 * called. It fades out over its last half second and hides itself 2.5 seconds after it appears.
 * Update must be called with elapsed milliseconds for the animation to advance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    public class ExplodingText : TextBlock
    {
        const float explodeMS = 2500;
        const float fadeMS = 500;

        const float baseFontScale = 1.3f;

        const float initialTextSize = .1f;

        float finalTextSize = 1;
        float msSoFar;

        public ExplodingText()
        {
            Font = GameEngine.Engine.LargeFont;
            HorizontalAlignment = EHorizontalAlignment.Center;
            DropShadowed = true;
            Visible = false;
        }

        public void ShowText(string text, Color color, float finalSize)
        {
            finalTextSize = finalSize;
            Text = text;
            TextColor = color;
            Visible = true;
            msSoFar = 0;

            // Every show restarts at 0.1 × 1.3 = 0.13 scale, whatever size the previous text
            // reached.
            FontScale = initialTextSize * baseFontScale;
        }

        public void Update(float msElapsed)
        {
            if (Visible)
            {
                msSoFar += msElapsed;

                if (msSoFar > explodeMS)
                {
                    Visible = false;
                    return;
                }

                // Each update closes 2% of the remaining gap, so the growth depends on how many
                // updates run, not on elapsed time. With finalSize 1, the first step goes from
                // 0.13 to 0.13 + 0.02 × 1.17 ≈ 0.153.
                FontScale = MathUtil.Lerp(FontScale, finalTextSize * baseFontScale, 0.02f);

                if (msSoFar > explodeMS - fadeMS)
                {
                    // Alpha falls linearly over the last 500 ms. At 2250 ms it is (2500 − 2250) /
                    // 500 = 0.5, reaching 0 when the text hides.
                    TextColor = new Color(TextColor, (explodeMS - msSoFar) / fadeMS);
                }
            }
        }
    }
}
