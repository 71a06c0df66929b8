/*
 * Shows one of two controller-layout textures and lets IsBeTheBall switch between them. Both
 * textures are loaded once in the constructor. Pressing B, A or Back plays a sound and sends the
 * jumbotron back to its previous mode.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    /// <summary>
    /// Shows a simple image of a controller. 
    /// </summary>
    public class ControllerDisplay : TextureImage
    {
        Texture2D beTheBallControls;
        Texture2D mainControls;

        public ControllerDisplay()
        {
            beTheBallControls = GameEngine.Engine.LoadTexture("Controller");
            mainControls = GameEngine.Engine.LoadTexture("Controller2");

            // Starts on the be-the-ball layout until a call to IsBeTheBall(false) selects the
            // other one.
            Texture = beTheBallControls;
        }

        public void IsBeTheBall(bool isBeTheBall)
        {
            if (isBeTheBall)
            {
                Texture = beTheBallControls;
            }
            else
            {
                Texture = mainControls;
            }
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            // Buttons are read from the player's pad manager, but the list cleared is the one
            // passed in, which consumes the press.
            if (PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.B) ||
                PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.A) ||
                PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.Back))
            {
                gamePadManager.PressedButtons.Clear();

                GameEngine.Engine.SoundManager.PlaySound("MenuBack");
                PinballGame.Instance.Jumbotron.GoBack();
            }
        }
    }
}
