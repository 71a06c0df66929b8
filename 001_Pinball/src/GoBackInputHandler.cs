/*
 * A UI element with no visuals that returns the jumbotron to its previous mode when B, A or Back
 * is pressed.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    /// <summary>
    /// Input handler that simply goes back when a button is pressed.
    /// </summary>
    public class GoBackInputHandler : UIElement
    {
        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            // The buttons come from the player's pad manager, while the clear is applied to the
            // passed-in manager to consume the press.
            if(PinballGame.Instance.Player.GamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.B) || 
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
