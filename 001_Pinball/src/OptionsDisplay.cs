/*
 * Builds the options screen: a title, a menu of four settings bound to the game's save data, and a
 * bar of button hints. The base handler lets the menu take input first. B or Back then returns the
 * jumbotron to its previous mode.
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
    /// Show our option menu!
    /// </summary>
    public class OptionsDisplay : VerticalStack
    {
        OptionsMenu optionsMenu;

        public OptionsDisplay()
        {
            HorizontalAlignment = EHorizontalAlignment.Stretch;

            // These are set through the OptionsMenuItem type rather than on one item. They must be
            // set before the items below are built, and they apply to every options item.
            OptionsMenuItem.Font = MainJumbotron.Font;
            OptionsMenuItem.ItemHighlightColor = Color.Orange;
            OptionsMenuItem.TextColor = Color.White;
            OptionsMenuItem.TextHeight = 23.142857f;

            Children.Add(new TextBlock()
            {
                Text = "Options",
                TextColor = Color.Yellow,
                TextHeight = 25.714285f,
                Font = MainJumbotron.Font,
                HorizontalAlignment = EHorizontalAlignment.Center,
                VerticalPadding = 7.714286f,
            });

            // Each item binds to a SaveData member named by string, so these names must match
            // members of that object. The trailing spaces in the labels pad them to line up the
            // values.
            optionsMenu = new OptionsMenu(
                new List<OptionsMenuItem>
                {
                    new BooleanOptionsMenuItem("Rumble:                               ",
                        PinballGame.Instance.SaveData, "RumbleEnabled", "Off ", "On  ", false),
                    new EnumerationOptionsMenuItem("BigScreen Mode:", PinballGame.Instance.SaveData,
                        "ScreenMode", new String[]{"Color", "Amber", "Green", "B&W"}),
                    new PercentOptionsMenuItem("Music Volume:           ",
                        PinballGame.Instance.SaveData, "MusicVolume"),
                    new PercentOptionsMenuItem("Sound Volume:          ",
                        PinballGame.Instance.SaveData, "SoundVolume"),
                });

            optionsMenu.HorizontalAlignment = EHorizontalAlignment.Stretch;
            optionsMenu.HorizontalPadding = 10.0f;
            // Highlighted rows get a half-transparent black tint.
            optionsMenu.HighlightTint = new Color(Color.Black, 0.5f);
            Children.Add(optionsMenu);


            ButtonBar buttonBar = new ButtonBar();

            // Only a left-pad icon is shown for "Change"; the keys that actually change values are
            // handled by the menu items.
            buttonBar.AddButton(Microsoft.Xna.Framework.Input.Buttons.DPadLeft, new TextBlock()
            {
                Text = " Change  ",
                Font = MainJumbotron.Font,
                TextHeight = 23.142857f,
            });

            buttonBar.AddButton(Microsoft.Xna.Framework.Input.Buttons.B, new TextBlock()
            {
                Text = " Exit Options",
                Font = MainJumbotron.Font,
                TextHeight = 23.142857f,
            });

            buttonBar.VerticalPadding = 10.0f;
            buttonBar.HorizontalAlignment = EHorizontalAlignment.Center;

            Children.Add(buttonBar);
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            // The menu sees the input before the exit check clears the pressed buttons.
            base.HandleGamePadInput(gamePadManager);

            // Only B and Back leave this screen. Unlike the other screens, A does not.
            if (PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.B) ||
                PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.Back))
            {
                gamePadManager.PressedButtons.Clear();

                GameEngine.Engine.SoundManager.PlaySound("MenuBack");
                PinballGame.Instance.Jumbotron.GoBack();
            }
        }
    }
}
