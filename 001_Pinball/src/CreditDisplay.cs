/*
 * Builds a credits screen from one scrolling text element, centred inside this dock. The credit
 * lines are fixed in the constructor. Reset restarts the scroll. Pressing B, A or Back jumps
 * straight to the main menu.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    /// <summary>
    /// Show some text scrolling by.
    /// </summary>
    public class CreditDisplay : Dock
    {
        ScrollingStringDisplay stringDisplay;

        public CreditDisplay()
        {
            // Twenty lines are visible at once and they scroll at 15 pixels per second. The null
            // entries in Strings sit between the groups of credits. TextHeight is a fractional
            // size, like the other jumbotron text sizes in these screens.
            stringDisplay = new ScrollingStringDisplay()
            {
                NumStringsToShow = 20,
                ScrollPixelsPerSecond = 15,
                Font = MainJumbotron.Font,
                TextHeight = 21.857143f,
                TextColor = Color.Orange,

                Strings = new string[]
                {
                    "Avatar Pinball",
                    null,

                    "A BraraFen Software Game",
                    "brarafensoftware.example",
                    null,

                    "Programming / Game Design:",

                    "Jordan Vale",
                    null,

                    "Playtesting:",

                    "Dana Whitfield",
                    "Colin Marsh",
                    "bluekettle",
                    "Paper Lantern Studio",
                    "Quiet Harbor",
                    "Ronan T",
                    "marigold7",
                    "SilverFern",
                    "Owen Hartley",
                    "zx9081",
                    "Ms Tully",
                    "RiverFan",
                    "Plinko",
                    "Gareth Lowe",
                    "Ivo Brandt",
                    "Night Owl",
                    "Tidewater Labs",
                    "Copperleaf Labs",
                    null,

                    "Physics Engine:",
                    "Box2D.XNA",
                    "Aaron Pell",
                    "Simon Pell",
                    "Lena Voss",
                    "box2dxna.codeplex.com",
                    null,

                    "Graphical Components:",
                    "Tobias Reed",
                    "graywing",
                    "Martin Kessel",
                    "J. Lorne",
                    null,

                    "Music:",
                    "Elliot Crane",
                    "freemusic.example",
                    null,

                    "Sounds by Freesound users:",
                    "quietfield",
                    "SparrowFX",
                    "TomWave",
                    "AudioBen",
                    "Rumblex",
                    "ClickClack",
                    "mira",
                    "SoundHoarder",
                    "tessel",
                    "loopkit",
                    "stoat",
                    "4crates",
                
                }
            };

            // Centring on both axes keeps the scroll in the middle of the dock whatever its size.
            stringDisplay.HorizontalAlignment = EHorizontalAlignment.Center;
            stringDisplay.VerticalAlignment = EVerticalAlignment.Center;
            Children.Add(stringDisplay);
        }

        /// <summary>
        /// Lets a caller restart the credits from the top, by passing the call on to the inner
        /// scrolling display.
        /// </summary>
        public void Reset()
        {
            stringDisplay.Reset();
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            // Children get the input before the exit check. That check then clears the pressed
            // list, so the order matters if a child ever reads these buttons.
            base.HandleGamePadInput(gamePadManager);

            // Unlike the screens that go back one step, leaving the credits always sets MainMenu
            // mode directly and plays the MenuMove sound rather than MenuBack.
            if (PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.B) ||
                PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.A) ||
                PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.Back))
            {
                gamePadManager.PressedButtons.Clear();

                GameEngine.Engine.SoundManager.PlaySound("MenuMove");
                PinballGame.Instance.Jumbotron.SetJumbotronMode(EJumbotronMode.MainMenu);
            }
        }
    }
}
