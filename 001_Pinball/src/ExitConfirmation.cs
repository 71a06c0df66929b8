/*
 * Shows a yes/no prompt before quitting: a yellow question above a bar of two button hints. A ends
 * the game. B plays the back sound and returns the jumbotron to the previous mode.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    /// <summary>
    /// Ask the user if they're sure about quitting the game.
    /// </summary>
    public class ExitConfirmation : VerticalStack
    {
        public ExitConfirmation()
        {
            // The embedded newline splits the question over two centred lines.
            Children.Add(new TextBlock()
            {
                Text = "Are you sure\nyou want to exit?",
                Font = MainJumbotron.Font,
                TextColor = Color.Yellow,
                TextHeight = 57.857143f,
                VerticalPadding = 12.857142f,
                HorizontalAlignment = EHorizontalAlignment.Center,
            });

            // The bar only labels A and B; the actual actions are decided in HandleGamePadInput
            // below.
            ButtonBar buttonBar = new ButtonBar();
            buttonBar.AddButton(Microsoft.Xna.Framework.Input.Buttons.A, new TextBlock()
            {
                Text = " Yes, Exit  ",
                Font = MainJumbotron.Font,
                TextHeight = MainJumbotron.DefaultTextHeight,
            });

            // The leading and trailing spaces in the two labels pad them to similar widths inside
            // the bar.
            buttonBar.AddButton(Microsoft.Xna.Framework.Input.Buttons.B, new TextBlock()
            {
                Text = " No, Return",
                Font = MainJumbotron.Font,
                TextHeight = MainJumbotron.DefaultTextHeight,
            });

            buttonBar.VerticalPadding = 12.857142f;

            Children.Add(buttonBar);
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            // A is checked before B, so if both are pressed in the same frame the game exits.
            // Either branch clears the pressed list to consume the press.
            if (gamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.A))
            {
                gamePadManager.PressedButtons.Clear();
                GameEngine.Engine.SoundManager.PlaySound("MenuSelect");

                PinballGame.Instance.Exit();
            }
            else if (gamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.B))
            {
                gamePadManager.PressedButtons.Clear();
                GameEngine.Engine.SoundManager.PlaySound("MenuBack");
                PinballGame.Instance.Jumbotron.GoBack();
            }
        }
    }
}
