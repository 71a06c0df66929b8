/*
 * Adds a settable player slot to a positioned 2D object; this class only stores it for other code
 * to read.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace XNAGameEngine
{
    public class PlayerObject2D : ObjectPosition2D
    {
        #region PlayerIndex playerIndex
        PlayerIndex playerIndex;
        public PlayerIndex PlayerIndex { get { return playerIndex; } set { playerIndex = value; } }
        #endregion
    }
}
