/*
 * Tracks one local player slot. Each Update polls that slot's gamepad through its own
 * GamePadManager and raises the virtual OnConnected or OnDisconnected hook when the pad's
 * connection state flips. Subclasses override those hooks and AddDrawablesToScene, which are empty
 * here.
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
    public class Player
    { 
        #region bool IsActive
        private bool isActive = true;
        public bool IsActive { get { return isActive; } set { isActive = value; } }
        #endregion

        #region PlayerIndex playerIndex
        PlayerIndex playerIndex;
        public PlayerIndex PlayerIndex { get { return playerIndex; } }
        #endregion

        #region GamePadManager gamePadManager
        GamePadManager gamePadManager;
        public GamePadManager GamePadManager { get { return gamePadManager; } }
        #endregion

        #region IsConnected
        /// <summary>
        /// Starts false, so the first Update that sees a connected pad calls OnConnected.
        /// </summary>
        bool isConnected;
        public bool IsConnected { get { return isConnected; } }
        #endregion

        #region Player
        public Player(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
            gamePadManager = new GamePadManager(playerIndex);
        }
        #endregion

        #region Update
        public virtual void Update(float msElapsed)
        {
            gamePadManager.Update(msElapsed);

            // Fires only on a change, not on every frame the pad stays connected or disconnected.
            if (isConnected != gamePadManager.CurrentState.IsConnected)
            {
                isConnected = gamePadManager.CurrentState.IsConnected;
                if (isConnected)
                    OnConnected();
                else
                    OnDisconnected();
            }
        }
        #endregion

        #region SetPlayerIndex
        /// <summary>
        /// Replaces the manager, so input history starts over. isConnected is kept, so no hook
        /// fires if the new slot's pad has the same connection state as the old one.
        /// </summary>
        public void SetPlayerIndex(PlayerIndex index)
        {
            this.playerIndex = index;
            gamePadManager = new GamePadManager(index);
        }
        #endregion

        #region AddDrawablesToScene
        public virtual void AddDrawablesToScene(Scene scene)
        {
            
        }
        #endregion

        #region OnConnected
        public virtual void OnConnected()
        {
            
        }
        #endregion

        #region OnDisconnected
        public virtual void OnDisconnected()
        {
            
        }
        #endregion
    }
}
