/*
 * Renders one score row as a line of text blocks: the rank, then the score, " by " and the player
 * name in their own colours.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    /// <summary>
    /// Knows how to render an individual hi-score.
    /// </summary>
    public class HiScoreRenderer : HorizontalStack
    {
        public HiScoreRenderer(int number, PinballHiScore score)
        {
            // number is zero-based, so 0 is shown as "1 -- ".
            Children.Add(new TextBlock()
            {
                Text = (number + 1) + " -- ",
                Font = MainJumbotron.Font,
                TextHeight = 23.142857f,
            });

            // With a null score only the rank is drawn, which leaves empty slots in a table with
            // fewer than ten scores.
            if (score != null)
            {
                Children.Add(new TextBlock()
                {
                    Text = score.Score.ToString(),
                    Font = MainJumbotron.Font,
                    TextColor = Color.Orange,
                    TextHeight = 23.142857f,
                });

                Children.Add(new TextBlock()
                {
                    Text = " by ",
                    Font = MainJumbotron.Font,
                    TextColor = Color.White,
                    TextHeight = 23.142857f,
                });

                Children.Add(new TextBlock()
                {
                    Text = score.PlayerName,
                    Font = MainJumbotron.Font,
                    TextColor = Color.LightGreen,
                    TextHeight = 23.142857f,
                });
            }
        }
    }
}
