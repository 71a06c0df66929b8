/*
 * Builds a row of controller prompts, each a centred pair of a button texture and a label sized to
 * match. The setters address entries by their position in the order AddButton added them, then
 * reach into each pair by index: image first, label second.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using static XNAGameEngine.GameEngine;
#endregion

namespace XNAGameEngine
{
    public class ButtonBar : HorizontalStack
    {
        #region AddButton
        public void AddButton(Buttons button, string text)
        {
            TextBlock tb = new TextBlock(text);
            // A zero inherited height leaves the label at the font's size at scale 1; otherwise
            // the label is scaled to that height.
            if (height != 0)
                tb.TextHeight = height;
            AddButton(button, tb);
        }

        public void AddButton(Buttons button, TextBlock textBlock)
        {
            HorizontalStack stack = new HorizontalStack();
            stack.HorizontalAlignment = EHorizontalAlignment.Center;

            Texture2D texture = ControllerButtonImages.GetButtonImage(button);
            TextureImage image = new TextureImage(texture);
            stack.Children.Add(image);
            stack.Children.Add(textBlock);

            image.Height = textBlock.TextHeight;
            // Keeps the texture's aspect ratio: a 64x32 texture next to 20-pixel text becomes
            // 40x20.
            image.Width = image.Height * ((float)texture.Width / texture.Height);

            Children.Add(stack);
        }
        #endregion

        #region SetButtonVisible
        public void SetButtonVisible(int pos, bool visible)
        {
            Children[pos].Visible = visible;
        }
        #endregion

        #region SetButtonText
        public void SetButtonText(int pos, string text)
        {
            ((TextBlock)((HorizontalStack)Children[pos]).Children[1]).Text = text;
            // New text changes the label's width, so the layout is flagged for recomputation.
            // SetButton keeps the image's set size and does not set this flag.
            Engine.UserInterface.NeedLayoutUpdate = true;
        }
        #endregion

        #region SetButton
        public void SetButton(int pos, Buttons button)
        {
            ((TextureImage)((HorizontalStack)Children[pos]).Children[0]).Texture = ControllerButtonImages.GetButtonImage(button);
        }
        #endregion
    }
}
