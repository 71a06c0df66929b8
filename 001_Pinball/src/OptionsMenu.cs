/*
 * Builds a gamepad-driven options menu whose rows edit properties of another object through
 * reflection, looked up by property name. Each row reads its property in UpdateBinding to set its
 * value text and writes it in SetValue, which calls UpdateBinding again so the text follows the
 * change. The rows share one look through the static fields of OptionsMenuItem, which are copied
 * into their text blocks at construction, so those fields must be set before any row is built.
 * OptionsMenu adds the rows in order and plays a sound when the highlight moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    public class OptionsMenuItem : HorizontalStack
    {
        /// <summary>
        /// The subclass constructors read these, so a later change affects only rows built
        /// afterwards.
        /// </summary>
        static public Color TextColor;
        static public Color ItemHighlightColor = Color.Blue;
        static public SpriteFont Font;
        static public float TextHeight;

        public OptionsMenuItem()
        {
            HorizontalAlignment = EHorizontalAlignment.Center;
        }
    }

    public class ActionOptionsMenuItem : OptionsMenuItem
    {
        Action action;

        /// <summary>
        /// This text block is not given the shared font, color or height, so it keeps the TextBlock
        /// defaults.
        /// </summary>
        public ActionOptionsMenuItem(string text, Action action)
        {
            this.action = action;

            TextBlock descriptionBlock = new TextBlock(text);
            Children.Add(descriptionBlock);
        }
        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            base.HandleGamePadInput(gamePadManager);

            if (gamePadManager.PressedButtons.Contains(Buttons.A))
            {
                action();
            }
        }
    }
    /// <summary>
    /// Shows one of a list of strings, picked by an int property that is used as the index into
    /// values.
    /// </summary>
    public class EnumerationOptionsMenuItem : OptionsMenuItem
    {
        object srcObject;
        string property;
        
        TextBlock nameTextBlock;
        TextBlock valueTextBlock;

        /// <summary>
        /// Must have an entry for every value the property can hold, from 0 to values.Length - 1,
        /// because UpdateBinding indexes it directly.
        /// </summary>
        string[] values;

        public EnumerationOptionsMenuItem(string name, object srcObject, string property, string[] values)
        {
            this.srcObject = srcObject;
            this.property = property;
            this.values = values;

            nameTextBlock = new TextBlock(name);
            nameTextBlock.HorizontalPadding = 10.0f;
            nameTextBlock.TextColor = OptionsMenuItem.TextColor;
            nameTextBlock.Font = OptionsMenuItem.Font;
            nameTextBlock.TextHeight = OptionsMenuItem.TextHeight;
            Children.Add(nameTextBlock);

            // UpdateBinding at the end of the constructor replaces this initial text.
            valueTextBlock = new TextBlock("Blah");
            valueTextBlock.HorizontalPadding = 10.0f;
            valueTextBlock.VerticalAlignment = EVerticalAlignment.Bottom;
            valueTextBlock.Font = OptionsMenuItem.Font;
            valueTextBlock.TextHeight = OptionsMenuItem.TextHeight;
            valueTextBlock.TextColor = OptionsMenuItem.TextColor;
            Children.Add(valueTextBlock);

            // This is the first reflective read, so a property name that is not found, or a value
            // of the wrong type, throws during construction rather than on the first input.
            UpdateBinding();
        }

        public int GetValue()
        {
            return (int)srcObject.GetType().GetProperty(property).GetValue(srcObject, null);
        }
        public void SetValue(int value)
        {
            srcObject.GetType().GetProperty(property).SetValue(srcObject, value, null);
            UpdateBinding();
        }
        public void UpdateBinding()
        {
            int value = GetValue();

            valueTextBlock.Text = values[value];
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            base.HandleGamePadInput(gamePadManager);

            // Right on the pad or stick, or A, steps forward. Left steps back, and because it is
            // an else-if, a frame that reports both moves forward only.
            if (gamePadManager.PressedButtons.Contains(Buttons.DPadRight) || gamePadManager.PressedButtons.Contains(Buttons.LeftThumbstickRight) || gamePadManager.PressedButtons.Contains(Buttons.A))
            {
                GameEngine.Engine.SoundManager.PlaySound("MenuSelect");

                // With three values, index 2 becomes 3, which equals values.Length, so it wraps to
                // 0.
                int currentIndex = GetValue();
                currentIndex++;
                if (currentIndex == values.Length)
                {
                    currentIndex = 0;
                }

                SetValue(currentIndex);
            }
            else if (gamePadManager.PressedButtons.Contains(Buttons.DPadLeft) || gamePadManager.PressedButtons.Contains(Buttons.LeftThumbstickLeft))
            {
                GameEngine.Engine.SoundManager.PlaySound("MenuSelect");

                int currentIndex = GetValue();
                // With three values, index 0 becomes -1 and wraps to 2.
                currentIndex--;
                if (currentIndex < 0)
                {
                    currentIndex = values.Length - 1;
                }

                SetValue(currentIndex);
            }
        }
    }
    /// <summary>
    /// Binds a bool property. It shows falseText for false and trueText for true, after the
    /// optional inversion; with invert set, a true property shows falseText.
    /// </summary>
    public class BooleanOptionsMenuItem : OptionsMenuItem
    {
        object srcObject;
        string property;
        bool invert;

        TextBlock nameTextBlock;
        TextBlock valueTextBlock;

        string falseText;
        string trueText;

        public BooleanOptionsMenuItem(string name, object srcObject, string property, string falseText, string trueText, bool invert)
        {
            this.srcObject = srcObject;
            this.property = property;
            this.falseText = falseText;
            this.trueText = trueText;
            this.invert = invert;

            nameTextBlock = new TextBlock(name);
            nameTextBlock.HorizontalPadding = 10.0f;
            nameTextBlock.TextColor = OptionsMenuItem.TextColor;
            nameTextBlock.Font = OptionsMenuItem.Font;
            nameTextBlock.TextHeight = OptionsMenuItem.TextHeight;
            Children.Add(nameTextBlock);

            // Starts as falseText until UpdateBinding sets the real text at the end of the
            // constructor.
            valueTextBlock = new TextBlock(falseText);
            valueTextBlock.HorizontalPadding = 10.0f;
            valueTextBlock.VerticalAlignment = EVerticalAlignment.Bottom;
            valueTextBlock.Font = OptionsMenuItem.Font;
            valueTextBlock.TextHeight = OptionsMenuItem.TextHeight;
            valueTextBlock.TextColor = OptionsMenuItem.TextColor;

            Children.Add(valueTextBlock);

            UpdateBinding();
        }

        public bool GetValue()
        {
            return (bool)srcObject.GetType().GetProperty(property).GetValue(srcObject, null);
        }
        public void SetValue(bool value)
        {
            srcObject.GetType().GetProperty(property).SetValue(srcObject, value, null);
            UpdateBinding();
        }
        public void UpdateBinding()
        {
            bool value = GetValue();
            if (invert)
            {
                value = !value;
            }

            if (value)
            {
                valueTextBlock.Text = trueText;
            }
            else
            {
                valueTextBlock.Text = falseText;
            }
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            base.HandleGamePadInput(gamePadManager);

            if (gamePadManager.PressedButtons.Contains(Buttons.DPadRight) || gamePadManager.PressedButtons.Contains(Buttons.DPadLeft) || gamePadManager.PressedButtons.Contains(Buttons.LeftThumbstickRight) || gamePadManager.PressedButtons.Contains(Buttons.LeftThumbstickLeft) || gamePadManager.PressedButtons.Contains(Buttons.A))
            {
                GameEngine.Engine.SoundManager.PlaySound("MenuSelect");
                // Flips the raw property, not the displayed value, so invert changes only which
                // text is shown. Any of the five buttons toggles, left and right alike.
                SetValue(!GetValue());
            }
        }
    }
    /// <summary>
    /// Edits a float property holding a fraction from 0 to 1 and shows it as a whole percentage.
    /// </summary>
    public class PercentOptionsMenuItem : OptionsMenuItem
    {
        object srcObject;
        string property;

        TextBlock nameTextBlock;
        TextBlock percentText;

        public PercentOptionsMenuItem(string name, object srcObject, string property)
        {
            this.srcObject = srcObject;
            this.property = property;

            nameTextBlock = new TextBlock(name);
            nameTextBlock.HorizontalPadding = 10.0f;
            nameTextBlock.TextColor = OptionsMenuItem.TextColor;
            nameTextBlock.Font = OptionsMenuItem.Font;
            nameTextBlock.TextHeight = OptionsMenuItem.TextHeight;
            Children.Add(nameTextBlock);

            percentText = new TextBlock("50%");
            percentText.HorizontalPadding = 10.0f;
            percentText.VerticalAlignment = EVerticalAlignment.Bottom;
            percentText.Font = OptionsMenuItem.Font;
            percentText.TextHeight = OptionsMenuItem.TextHeight;
            percentText.TextColor = OptionsMenuItem.TextColor;

            Children.Add(percentText);

            UpdateBinding();
        }

        public float GetValue()
        {
            // Unboxes straight to float, so the property must be of type float; a double property
            // throws InvalidCastException.
            return (float)srcObject.GetType().GetProperty(property).GetValue(srcObject, null);
        }
        public void SetValue(float value)
        {
            srcObject.GetType().GetProperty(property).SetValue(srcObject, value, null);
            UpdateBinding();
        }
        public void UpdateBinding()
        {
            float value = GetValue();

            // Rounding hides float drift from repeated 0.1 steps, so 0.3000001 shows as 30%.
            // Halves round to even, so 0.125 shows as 12%.
            percentText.Text = (int)Math.Round(value * 100.0f) + "%";
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            base.HandleGamePadInput(gamePadManager);

            // Left and right are separate ifs, not an else-if, so a frame that reports both
            // applies both steps, left first.
            if (gamePadManager.PressedButtons.Contains(Buttons.DPadLeft) || gamePadManager.PressedButtons.Contains(Buttons.LeftThumbstickLeft))
            {
                GameEngine.Engine.SoundManager.PlaySound("MenuSelect");

                // Steps by 0.1 and bounds the result to 0 through 1 with MathUtil.Clamp; for
                // example, 0.05 minus 0.1 gives -0.05, which is stored as 0.
                SetValue(MathUtil.Clamp(GetValue() - 0.1f, 0.0f, 1.0f));
            }
            if (gamePadManager.PressedButtons.Contains(Buttons.DPadRight) || gamePadManager.PressedButtons.Contains(Buttons.LeftThumbstickRight))
            {
                GameEngine.Engine.SoundManager.PlaySound("MenuSelect");

                SetValue(MathUtil.Clamp(GetValue() + 0.1f, 0.0f, 1.0f));
            }
        }
    }
    public class OptionsMenu : UIMenu
    {
        public OptionsMenu(List<OptionsMenuItem> menuItems)
        {
            this.HighlightTint = Color.CornflowerBlue;

            foreach (OptionsMenuItem menuItem in menuItems)
            {
                Children.Add(menuItem);
            }
        }
        /// <summary>
        /// Runs the base selection handling first, then plays the sound on every highlight move.
        /// </summary>
        public override void SelectionChanged(int oldIndex, int newIndex)
        {
            base.SelectionChanged(oldIndex, newIndex);
            GameEngine.Engine.SoundManager.PlaySound("MenuBack");
        }
    }
}
