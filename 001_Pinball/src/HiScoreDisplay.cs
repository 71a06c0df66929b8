/*
 * Shows one game type's top ten scores under its name, in two five-row columns that share one dock
 * and cross-fade. StartDisplayToggle schedules the first fade after 4 seconds. Each fade then
 * schedules either another fade (sock-puppet mode) or a rotation of the owning set to the next
 * game type. StopDisplayToggle cancels any pending trigger.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    /// <summary>
    /// Holds a set of 10 scores for a particular game mode.
    /// </summary>
    public class HiScoreDisplay : VerticalStack
    {
        /// <summary>
        /// The owning set is kept so DoToggle can hand control to its RotateRight.
        /// </summary>
        HiScoreDisplaySet displaySet;

        VerticalStack firstFive;
        VerticalStack secondFive;

        public HiScoreDisplay(string name, HiScoreDisplaySet displaySet)
        {
            this.displaySet = displaySet;
            // These assign the inherited backing fields directly rather than the properties used
            // elsewhere in these screens.
            horizontalPadding = 15.0f;
            verticalPadding = 10.0f;
            horizontalAlignment = EHorizontalAlignment.Stretch;

            Children.Add(new TextBlock()
            {
                Text = name,
                Font = MainJumbotron.Font,
                TextHeight = MainJumbotron.DefaultTextHeight,
                TextColor = Color.Orange,
                HorizontalAlignment = EHorizontalAlignment.Center,
            });

            Dock scoresDock = new Dock();

            firstFive = new VerticalStack();
            firstFive.HorizontalAlignment = EHorizontalAlignment.Stretch;
            scoresDock.Children.Add(firstFive);
            secondFive = new VerticalStack();
            secondFive.HorizontalAlignment = EHorizontalAlignment.Stretch;
            scoresDock.Children.Add(secondFive);

            Children.Add(scoresDock);
        }

        /// <summary>
        /// Rebuilds both columns from scratch and needs at least ten entries. Index 0–4 goes to the
        /// first column and 5–9 to the second. Null entries are allowed, since HiScoreRenderer then
        /// shows just the rank.
        /// </summary>
        public void UpdateScores(PinballHiScore[] scores)
        {
            firstFive.Children.Clear();
            for (int i = 0; i < 5; i++)
            {
                firstFive.Children.Add(new HiScoreRenderer(i, scores[i]));
            }

            secondFive.Children.Clear();
            for (int i = 5; i < 10; i++)
            {
                secondFive.Children.Add(new HiScoreRenderer(i, scores[i]));
            }
        }

        /// <summary>
        /// Resets the columns so the first five show and the second five are hidden, whatever state
        /// a previous toggle left behind.
        /// </summary>
        public void StartDisplayToggle()
        {
            firstFive.Alpha = 1;
            secondFive.Alpha = 0;
            PinballGame.Instance.TriggerManager.AddEventTrigger(new EventTrigger(4000, DoToggle));
        }

        public void StopDisplayToggle()
        {
            PinballGame.Instance.TriggerManager.RemoveEventTriggersByAction(DoToggle);
        }

        /// <summary>
        /// Fades each column toward the opposite alpha. For example, first goes 1→0 while second
        /// goes 0→1. It then chains the next step, 4 seconds later.
        /// </summary>
        void DoToggle()
        {
            PinballGame.Instance.InterpolationManager.AddInterpolator(
                new FloatValueInterpolator(firstFive, "Alpha", firstFive.Alpha, 1.0f - firstFive.Alpha, MainJumbotron.TextTransitionMS));
            PinballGame.Instance.InterpolationManager.AddInterpolator(
                new FloatValueInterpolator(secondFive, "Alpha", secondFive.Alpha, 1.0f - secondFive.Alpha, MainJumbotron.TextTransitionMS));

            // In sock-puppet mode the set never rotates, so this display keeps flipping its own
            // columns. Otherwise the next step moves the whole set to the next game type.
            if (PinballGame.SockPuppetMode)
            {
                PinballGame.Instance.TriggerManager.AddEventTrigger(new EventTrigger(4000, DoToggle));
            }
            else
            {
                PinballGame.Instance.TriggerManager.AddEventTrigger(new EventTrigger(4000, displaySet.RotateRight));
            }
        }
    }
}
