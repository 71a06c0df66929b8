/*
 * Provides the game's text menu, its item type and a styled window frame. GameMenu makes one text
 * block for each GameMenuObject, in the same order, so the inherited selectedIndex picks both the
 * text and its action. The A button runs the selected item's SelectAction, and B runs the exit
 * action when one is given. While drawing, the selected text pulses in size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace Pinball
{
    public class GameMenu : UIMenu
    {
        List<GameMenuObject> menuObjects;
        float itemHeight;
        Action exitAction;

        public GameMenu(List<GameMenuObject> menuObjects, float itemHeight, Action exitAction)
        {
            this.menuObjects = menuObjects;
            this.itemHeight = itemHeight;
            this.exitAction = exitAction;
            DoHighlight = false;

            foreach (GameMenuObject menuObject in menuObjects)
            {
                Children.Add(new TextBlock
                {
                    Text = menuObject.Name,
                    Font = MainJumbotron.Font,
                    TextHeight = itemHeight,
                    Height = itemHeight,
                });
            }
            // Highlights the first item; the equal indices skip the move sound, and this call
            // needs at least one item.
            SelectionChanged(0, 0);
        }

        /// <summary>
        /// Both heights are reset to itemHeight, which clears the pulse that DrawContents left on
        /// the old item.
        /// </summary>
        public override void SelectionChanged(int oldIndex, int newIndex)
        {
            if (oldIndex != newIndex) 
                GameEngine.Engine.SoundManager.PlaySound("MenuMove");
            ((TextBlock)Children[oldIndex]).TextColor = Color.White;
            ((TextBlock)Children[oldIndex]).TextHeight = itemHeight;

            ((TextBlock)Children[newIndex]).TextColor = Color.Orange;
            ((TextBlock)Children[newIndex]).TextHeight = itemHeight;
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            base.HandleGamePadInput(gamePadManager);

            if (gamePadManager.PressedButtons.Contains(Buttons.A))
            {
                // Clearing the pressed set means later handlers that read this manager in the same
                // update no longer see this press.
                gamePadManager.PressedButtons.Clear();
                GameEngine.Engine.SoundManager.PlaySound("MenuSelect");
                GameMenuObject selectedObject = menuObjects[selectedIndex];
                if (selectedObject.SelectAction != null)
                    selectedObject.SelectAction();
            }
            else if (exitAction!=null && gamePadManager.PressedButtons.Contains(Buttons.B))
            {
                gamePadManager.PressedButtons.Clear();
                GameEngine.Engine.SoundManager.PlaySound("MenuBack");
                exitAction();
            }
        }

        /// <summary>
        /// The selected text grows and shrinks by up to 5% with sin(3t), a period of about 2.1
        /// seconds; an itemHeight of 40 swings between 38 and 42.
        /// </summary>
        protected override void DrawContents(SpriteBatch spriteBatch)
        {
            ((TextBlock)Children[selectedIndex]).TextHeight = itemHeight +
                (float)Math.Sin(GameEngine.Engine.CurrentGameTime.TotalGameTime.TotalSeconds * 3) * itemHeight * .05f;

            base.DrawContents(spriteBatch);
        }
    }

    public class GameMenuObject
    {
        private string name;
        private Action selectAction;

        public Action SelectAction
        {
            get { return selectAction; }
            set { selectAction = value; }
        }


        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }

    public class WindowBorder : Border
    {
        public WindowBorder()
            :base()
        {
            // A centred frame with a 3-wide border in scaled white over a scaled dark blue fill.
            this.BorderThickness = 3;
            this.BorderColor = Util.GetScaledColor(Color.White, 0.75f);
            this.BackgroundColor = Util.GetScaledColor(Color.DarkBlue, 0.25f);
            this.horizontalAlignment = EHorizontalAlignment.Center;
            this.verticalAlignment = EVerticalAlignment.Center;
        }
    }
}
