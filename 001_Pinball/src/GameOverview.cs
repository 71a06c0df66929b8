/*
 * Describes one game type and offers a menu to start it, show its controls or show its score
 * overview. SetGameType fills in the title and description. It also decides whether the menu is
 * usable: types blocked by trial or sock-puppet mode hide the menu and show a grey notice instead.
 * When the menu is hidden, input is not passed on to the children, and only B, A or Back do
 * anything (they go back).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    /// <summary>
    /// This explains the various game modes, and lets you start a game of them.
    /// </summary>
    public class GameOverview : VerticalStack
    {
        /// <summary>
        /// Indexed by (int)EGameType in SetGameType, so the order must match the enum and the
        /// GameTypeNames table. There must be at least as many entries as game types.
        /// </summary>
        static string[] GameTypeDescriptions = new string[]
        {
            "Steer your Avatar as it\ncareens around the table.",
            "Time-limited mayhem\nwith multiple Avatars.",
            "No steering allowed - \njust classic Pinball action.",
            "The Sock Puppets\nare on the loose!",
            "Classic Pinball with...\n     ...actual balls!"
        };

        GameMenu menu;

        TextBlock title;
        TextBlock description;

        TextBlock disabledInTrial;

        bool enabled;

        public GameOverview()
        {
            HorizontalAlignment = EHorizontalAlignment.Stretch;
            VerticalAlignment = EVerticalAlignment.Stretch;

            // Padding is given in pixels divided by the tile scale, so it tracks the same screen
            // units as the title height.
            VerticalPadding = 60.0f / TextureDefn.ScreenUnitsPerTiles;

            // Starts hidden. The placeholder "Title" and "Line1\nLine2" texts are replaced by
            // SetGameType before the screen is useful.
            Visible = false;

            title = new TextBlock()
            {
                Text = "Title",
                Font = MainJumbotron.Font,
                TextColor = Color.Yellow,
                TextHeight = 240.0f / TextureDefn.ScreenUnitsPerTiles,
            };
            title.HorizontalAlignment = EHorizontalAlignment.Center;
            Children.Add(title);

            description = new TextBlock()
            {
                Text = "Line1\nLine2",
                Font = MainJumbotron.Font,
                TextColor = Color.Red,
                TextHeight = 45.0f,
                DropShadowed = false,
            };
            description.HorizontalAlignment = EHorizontalAlignment.Center;
            Children.Add(description);

            Dock descriptionAndMenu = new Dock();

            // The menu's third argument is the text height; the last delegate runs when the menu
            // itself handles a back press.
            menu = new GameMenu(
                new List<GameMenuObject>
                {
                    new GameMenuObject
                    {
                        Name = "Start Game",
                        SelectAction = delegate()
                        {
                            // Starts whatever type PinballGame currently holds, not a value kept
                            // here. This relies on that value matching the type last passed to
                            // SetGameType.
                            PinballGame.Instance.StartGame(PinballGame.Instance.GameType);
                        },
                    },
                    new GameMenuObject
                    {
                        Name = "Show Controls",
                        SelectAction = delegate()
                        {
                            PinballGame.Instance.Jumbotron.SetJumbotronMode(EJumbotronMode.ControllerDisplay);
                        },
                    },
                    new GameMenuObject
                    {
                        Name = "Show Score Overview",
                        SelectAction = delegate()
                        {
                            PinballGame.Instance.Jumbotron.SetJumbotronMode(EJumbotronMode.ScoreOverview);
                        },
                    },
                },
                MainJumbotron.DefaultTextHeight,
                delegate()
                {
                    PinballGame.Instance.Jumbotron.GoBack();
                });

            // The menu and the disabled notice share one dock, and SetGameType makes only one of
            // them visible at a time.
            menu.HorizontalAlignment = EHorizontalAlignment.Left;
            menu.VerticalAlignment = EVerticalAlignment.Center;
            menu.HorizontalPadding = 48.0f;
            descriptionAndMenu.Children.Add(menu);

            // The notice wording depends on which restriction applies; it reads "Demo" in
            // sock-puppet mode and "Trial" otherwise.
            disabledInTrial = new TextBlock()
            {
                Text = PinballGame.SockPuppetMode ? "Disabled in Demo" : "Disabled In Trial",
                Font = MainJumbotron.Font,
                TextColor = Color.Gray,
                TextHeight = 36.0f,
                HorizontalAlignment = EHorizontalAlignment.Center,
                VerticalPadding = 25.714285f,
            };

            disabledInTrial.Visible = false;
            descriptionAndMenu.Children.Add(disabledInTrial);

            Children.Add(descriptionAndMenu);
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            // While disabled, the hidden menu gets no input, so the player can only leave the
            // screen.
            if (enabled)
            {
                base.HandleGamePadInput(gamePadManager);
            }
            else
            {
                if (gamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.B) ||
                    gamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.A) ||
                    gamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.Back))
                {
                    gamePadManager.PressedButtons.Clear();

                    GameEngine.Engine.SoundManager.PlaySound("MenuBack");
                    PinballGame.Instance.Jumbotron.GoBack();
                }
            }
        }

        public void SetGameType(EGameType gameType)
        {
            // Trial allows only AvatarClassic, and sock-puppet mode allows only
            // SockPuppetPinball. Any other type shows the disabled notice in place of the menu.
            if ((PinballGame.IsTrialMode && gameType != EGameType.AvatarClassic) ||
                (PinballGame.SockPuppetMode && gameType != EGameType.SockPuppetPinball))
            {
                menu.Visible = false;
                disabledInTrial.Visible = true;
                enabled = false;
            }
            else
            {
                menu.Visible = true;
                disabledInTrial.Visible = false;
                // Re-enabling always puts the highlight back on "Start Game".
                menu.SelectIndex(0);
                enabled = true;
            }


            // Both lookups index by the enum value, so a value beyond either array throws
            // IndexOutOfRangeException.
            title.Text = PinballGame.GameTypeNames[(int)gameType];
            description.Text = GameTypeDescriptions[(int)gameType];
        }
    }
}
