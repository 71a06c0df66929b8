/*
 * Collection of fixed circular bumpers placed from ObjectPosition2D entries.
 */
using Microsoft.Xna.Framework;
using XNAGameEngine;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    public class CircularBumperCollection : ListObjectCollection<CircularBumper, ObjectPosition2D>
    {
        private PlayerIndex playerIndex;
        public PlayerIndex PlayerIndex { get { return playerIndex; } set { playerIndex = value; } }
        public CircularBumperCollection()
        {
            ObjectsAreMovable = false;
            ObjectsNeedUpdate = true;
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so ObjectsAreMovable and
        /// ObjectsNeedUpdate keep the base defaults.
        /// </summary>
        public CircularBumperCollection(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        protected override void InitializeObject(ObjectPosition2D initializer, CircularBumper obj)
        {
            base.InitializeObject(initializer, obj);
        }
    }
}
