#region Using Statements
using System.Collections.Generic;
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
    /// <summary>
    /// Caches one texture per gamepad button, filled by LoadContent; a second game in the same
    /// process runs LoadContent again and refills it.
    /// </summary>
    public static class ControllerButtonImages
    {
        #region buttonImages
        static Dictionary<Buttons, Texture2D> buttonImages = new Dictionary<Buttons,Texture2D>();
        #endregion

        #region LoadContent
        public static void LoadContent()
        {
            foreach (Buttons button in GamePadManager.AllButtons)
                buttonImages[button] = Engine.LoadTexture("Button_"+button.ToString());
        }
        #endregion

        #region GetButtonImage
        public static Texture2D GetButtonImage(Buttons button)
        {
            // Throws KeyNotFoundException before LoadContent has run.
            return buttonImages[button];
        }
        #endregion
    }
}
