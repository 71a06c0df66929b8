/*
 * Turns successive keyboard snapshots into key-down edges. Each UpdateState call compares the keys
 * now held with those held at the previous call. For every key that was not held before, it raises
 * KeyPressedEvent and adds the key to PressedKeys. PressedKeys is cleared on every call, so it
 * lists only keys newly pressed since the previous snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace XNAGameEngine
{
    public class KeyPressedEventArgs : EventArgs
    {
        private Keys key;
        public Keys Key
        {
            get { return key; }
        }

        public KeyPressedEventArgs(Keys key)
        {
            this.key = key;
        }
    }

    public class KeyPressManager
    {
        private bool firstTime = true;
        private KeyboardState currentState;
        public KeyboardState CurrentState
        {
            get { return currentState; }
        }

        private Keys[] lastPressedKeys = new Keys[0];

        private List<Keys> pressedKeys = new List<Keys>();
        public List<Keys> PressedKeys
        {
            get { return pressedKeys; }
            set { pressedKeys = value; }
        }

        #region events
        public event KeyPressedHandler KeyPressedEvent;
        #endregion

        public void UpdateState(KeyboardState keyboardState)
        {
            currentState = keyboardState;
            pressedKeys.Clear();
            Keys[] nowPressedKeys = keyboardState.GetPressedKeys();
            // The first snapshot has nothing to compare against, so keys already held at start-up
            // are recorded but never reported.
            if (firstTime)
            {
                firstTime = false;
            }
            else
            {
                foreach (Keys key in nowPressedKeys)
                {
                    if (!lastPressedKeys.Contains(key))
                    {
                        if (KeyPressedEvent != null) KeyPressedEvent(this, new KeyPressedEventArgs(key));
                        pressedKeys.Add(key);
                    }
                }
            }
            // A held key is reported once and is reported again only after a snapshot in which it
            // was released.
            lastPressedKeys = nowPressedKeys;
        }
    }
}
