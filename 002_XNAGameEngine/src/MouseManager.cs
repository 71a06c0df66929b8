/*
 * Turns successive MouseState snapshots into events. MouseClickManager keeps the previous
 * snapshot, and each UpdateState call passes the old and new state of the left and right buttons
 * to that button's own MouseButtonManager. That manager raises Pressed or Released on a change,
 * and WheelScrolled is raised when the wheel value moved. Call UpdateState once per frame with a
 * fresh state, since every edge is found by comparing against the state from the previous call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XNAGameEngine
{
    public class MouseClickEventArgs : EventArgs
    {
        private Vector2 position;
        private bool handled;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public bool Handled
        {
            get { return handled; }
            set { handled = value; }
        }

        public MouseClickEventArgs(Vector2 position)
        {
            this.Position = position;
        }
    }

    public class WheelScrolledEventArgs : EventArgs
    {
        private int scrollWheelPosition;
        private int scrollWheelDelta;

        public int ScrollWheelPosition
        {
            get { return scrollWheelPosition; }
            set { scrollWheelPosition = value; }
        }
        public int ScrollWheelDelta
        {
            get { return scrollWheelDelta; }
            set { scrollWheelDelta = value; }
        }

        /// <summary>
        /// Position is the absolute wheel value from the new state and delta is its change since
        /// the previous update.
        /// </summary>
        public WheelScrolledEventArgs(int scrollWheelPosition, int scrollWheelDelta)
        {
            this.scrollWheelPosition = scrollWheelPosition;
            this.scrollWheelDelta = scrollWheelDelta;
        }
    }

    public class MouseButtonManager
    {
        // Events that are raised when the mouse button is pushed and when it is released
        public event MouseClickHandler Pressed;
        public event MouseClickHandler Released;

        public void Update(MouseState mouseState, ButtonState lastState, ButtonState currentState)
        {
            // Only a transition raises an event, so a button held down or left up across two calls
            // raises nothing. The position is the cursor in the current snapshot, not wherever the
            // press started.
            if (Released != null && lastState == ButtonState.Pressed && currentState == ButtonState.Released)
            {
                // Fire off the event to say the  mouse button was just released
                Released(this, new MouseClickEventArgs(new Vector2(mouseState.X, mouseState.Y)));
            }
            else if (Pressed != null && lastState == ButtonState.Released && currentState == ButtonState.Pressed)
            {
                // Fire off the event to say the  mouse button was just pressed
                Pressed(this, new MouseClickEventArgs(new Vector2(mouseState.X, mouseState.Y)));
            }
        }
    }

    public class MouseClickManager
    {
        // Event that is raised when the scroll wheel is scrolled
        public event WheelScrolledHandler WheelScrolled;

        /// <summary>
        /// Starts as the default MouseState, so on the first call a button already down counts as a
        /// fresh press and any nonzero wheel value counts as a scroll.
        /// </summary>
        private MouseState lastState;
        private MouseButtonManager leftButton;
        private MouseButtonManager rightButton;

        public MouseButtonManager LeftButton
        {
            get { return leftButton; }
        }

        public MouseButtonManager RightButton
        {
            get { return rightButton; }
            set { rightButton = value; }
        }

        public MouseClickManager()
        {
            leftButton = new MouseButtonManager();
            rightButton = new MouseButtonManager();
        }

        public void UpdateState(MouseState mouseState)
        {
            leftButton.Update(mouseState, lastState.LeftButton, mouseState.LeftButton);
            rightButton.Update(mouseState, lastState.RightButton, mouseState.RightButton);

            // Delta is new minus old. For example, a wheel value going from 240 to 120 gives delta
            // -120 and position 120.
            if (WheelScrolled != null && lastState.ScrollWheelValue != mouseState.ScrollWheelValue)
            {
                // Fire off the event to say the scroll wheel has scrolled
                WheelScrolled(this, new WheelScrolledEventArgs(mouseState.ScrollWheelValue, mouseState.ScrollWheelValue - lastState.ScrollWheelValue));
            }

            // Saved after all comparisons so the next call treats this snapshot as the previous
            // one.
            lastState = mouseState;
        }
    }
}
