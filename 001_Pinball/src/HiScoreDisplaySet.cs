/*
 * Holds one score display per game type and shows one at a time. It advances automatically after
 * each display's fade, or via D-pad or left-stick left/right. Switching fades the old display out
 * and the new one in. It then restarts the per-display toggle cycle. B, A or Back returns to the
 * main menu.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    /// <summary>
    /// Hold all our HiScoreDisplay objects, rotating between them..
    /// </summary>
    public class HiScoreDisplaySet : Dock
    {
        /// <summary>
        /// activePos is the child index shown, and activeDisplay caches that child. Both must be
        /// set by StartDisplayToggle before StopDisplayToggle, RotateRight or a left/right press
        /// runs, or activeDisplay is still null.
        /// </summary>
        HiScoreDisplay activeDisplay;
        int activePos;

        public HiScoreDisplaySet()
        {
            // Children are added in game-type order, so child index i belongs to EGameType value
            // i. Every other method in this class relies on that.
            for (int i = 0; i < 5; i++)
            {
                HiScoreDisplay display = new HiScoreDisplay(PinballGame.GameTypeNames[i], this);
                Children.Add(display);
            }
        }

        public void StartDisplayToggle()
        {
            if (PinballGame.SockPuppetMode)
            {
                // Sock-puppet mode always shows the sock-puppet table and never rotates.
                activePos = (int)EGameType.SockPuppetPinball;
            }
            else
            {
                activePos = (int)PinballGame.Instance.GameType;
            }
            
            // Only the starting display is made visible at full alpha; the others are hidden
            // rather than faded.
            activeDisplay = (HiScoreDisplay)Children[activePos];

            for (int i = 0; i < 5; i++)
            {
                if (i == activePos)
                {
                    Children[i].Visible = true;
                    Children[i].Alpha = 1;
                }
                else
                {
                    Children[i].Visible = false;
                }
            }

            activeDisplay.StartDisplayToggle();
        }

        public void StopDisplayToggle()
        {
            activeDisplay.StopDisplayToggle();
        }

        /// <summary>
        /// Needs at least five entries, in the same game-type order as the children; each one's
        /// TopTen goes to the matching display.
        /// </summary>
        public void UpdateScores(PinballGameTypeScores[] scores)
        {
            for (int i = 0; i < 5; i++)
            {
                ((HiScoreDisplay)Children[i]).UpdateScores(scores[i].TopTen);
            }
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            bool update = false;
            // The base handler runs first, so children get the input before this method checks the
            // buttons and clears them.
            base.HandleGamePadInput(gamePadManager);

            if (PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.B) ||
                PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.A) ||
                PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.Back))
            {
                gamePadManager.PressedButtons.Clear();

                GameEngine.Engine.SoundManager.PlaySound("MenuMove");
                PinballGame.Instance.Jumbotron.SetJumbotronMode(EJumbotronMode.MainMenu);
            }
            else if(!PinballGame.SockPuppetMode)
            {
                if (PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.DPadRight) ||
                    PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.LeftThumbstickRight))
                {
                    // Wraps forward: from 4, (4 + 1) % 5 = 0.
                    activePos = (activePos + 1) % 5;
                    update = true;
                }
                else if (PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.DPadLeft) ||
                    PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.LeftThumbstickLeft))
                {
                    // Wraps backward by hand, because in C# -1 % 5 is -1, not 4.
                    activePos--;
                    if (activePos == -1)
                    {
                        activePos = 4;
                    }
                    update = true;
                }

                if (update)
                {
                    GameEngine.Engine.SoundManager.PlaySound("MenuMove");
                    // Cancels any pending automatic rotation, so a timer already scheduled doesn't
                    // skip a second table right after the manual move.
                    PinballGame.Instance.TriggerManager.RemoveEventTriggersByAction(RotateRight);

                    DoTransition();
                }
            }
        }

        /// <summary>
        /// Called by a display's timer; it advances one table with wraparound, like DPadRight.
        /// </summary>
        public void RotateRight()
        {
            activePos = (activePos + 1) % 5;
            DoTransition();
        }

        /// <summary>
        /// Must run after activePos changes but while activeDisplay still refers to the outgoing
        /// display. The old display's timers are stopped and its alpha fades to 0, while it stays
        /// marked visible.
        /// </summary>
        void DoTransition()
        {
            activeDisplay.StopDisplayToggle();
            PinballGame.Instance.InterpolationManager.AddInterpolator(
                new FloatValueInterpolator(activeDisplay, "Alpha", activeDisplay.Alpha, 0, MainJumbotron.TextTransitionMS));

            activeDisplay = (HiScoreDisplay)Children[activePos];
            activeDisplay.Visible = true;

            // The new display always fades from 0, even if it was mid-fade or still partly
            // visible.
            PinballGame.Instance.InterpolationManager.AddInterpolator(
                new FloatValueInterpolator(activeDisplay, "Alpha", 0, 1, MainJumbotron.TextTransitionMS));

            activeDisplay.StartDisplayToggle();
        }
    }
}
