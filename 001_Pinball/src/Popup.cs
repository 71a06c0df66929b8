/*
 * Centred 400-wide panel showing a content element above a bar of gamepad buttons, optionally
 * inside a window border. AddButton registers a button both for display and for input.
 * HandleGamePadInput reports the first pressed registered button through onExit. Otherwise it
 * passes input on to the base wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XNAGameEngine;

namespace Pinball
{
    public class Popup : UIElementWrapper
    {
        protected UIElement content;
        private Action<Buttons> onExit;
        public UIElement Content { get { return content; } }
        
        public Popup(UIElement content, Action<Buttons> onExit)
            :this(content, onExit, true)
        {
            
        }

        /// <summary>
        /// Padding and alignment are set on the passed element itself, so this changes the caller's
        /// element.
        /// </summary>
        public Popup(UIElement content, Action<Buttons> onExit, bool showBorder)
        {
            this.content = content;
            this.onExit = onExit;

            this.horizontalAlignment = EHorizontalAlignment.Center;
            this.verticalAlignment = EVerticalAlignment.Center;
            this.width = 400;

            // The stack puts the content on top and the button bar below it.
            VerticalStack vs = new VerticalStack();
            vs.HorizontalAlignment = EHorizontalAlignment.Stretch;
            content.HorizontalPadding = 10;
            content.VerticalPadding = 5;
            content.HorizontalAlignment = EHorizontalAlignment.Center;
            vs.Children.Add(content);

            buttonBar = new ButtonBar();
            buttonBar.HorizontalAlignment = EHorizontalAlignment.Stretch;
            buttonBar.HorizontalPadding = 10;
            buttonBar.VerticalPadding = 5;
            vs.Children.Add(buttonBar);

            if (showBorder)
            {
                WindowBorder border = new WindowBorder();
                border.Child = vs;
                this.Child = border;
            }
            else
            {
                this.Child = vs;
            }
        }

        private ButtonBar buttonBar;
        private List<Buttons> buttons = new List<Buttons>();
        /// <summary>
        /// Call only after construction, because buttonBar is created in the constructor.
        /// </summary>
        public void AddButton(Buttons button, string text)
        {
            buttonBar.AddButton(button, text);
            buttons.Add(button);
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            // Stops at the first match, so onExit runs at most once per input pass and the base
            // handler is skipped in that case.
            foreach (Buttons button in gamePadManager.PressedButtons)
            {
                if (buttons.Contains(button))
                {
                    onExit(button);
                    return;
                }
            }
            base.HandleGamePadInput(gamePadManager);
        }
	}
}
