using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XNAGameEngine;

namespace XNAGameEngine
{
    /// <summary>
    /// Tracks one player's gamepad each frame. It reports fresh presses and releases, emulates key
    /// repeat for a held button and drives force feedback.
    /// </summary>
    public class GamePadManager
    {
        /// <summary>
        /// Static, so it is shared by every instance; a change applies from the next Update.
        /// </summary>
        public static GamePadDeadZone DeadZoneType
        {
            get { return deadZoneType; }
            set { deadZoneType = value; }
        }

        // All constants to represent all GamePad buttons
        public static Buttons[] AllButtons =
        {
            Buttons.A,
            Buttons.B,
            Buttons.Back,
            Buttons.BigButton,
            Buttons.DPadDown,
            Buttons.DPadLeft,
            Buttons.DPadRight,
            Buttons.DPadUp,
            Buttons.LeftShoulder,
            Buttons.LeftStick,
            Buttons.LeftThumbstickDown,
            Buttons.LeftThumbstickLeft,
            Buttons.LeftThumbstickRight,
            Buttons.LeftThumbstickUp,
            Buttons.LeftTrigger,
            Buttons.RightShoulder,
            Buttons.RightStick,
            Buttons.RightThumbstickDown,
            Buttons.RightThumbstickLeft,
            Buttons.RightThumbstickRight,
            Buttons.RightThumbstickUp,
            Buttons.RightTrigger,
            Buttons.Start,
            Buttons.X,
            Buttons.Y,
        };

        private PlayerIndex playerIndex;
        
        private static GamePadDeadZone deadZoneType = GamePadDeadZone.IndependentAxes;
        private GamePadState lastState;
        private GamePadState currentState;

        /// <summary>
        /// The same list instances are cleared and refilled on each Update, so their contents hold
        /// only until the next call.
        /// </summary>
        private List<Buttons> pressedButtons = new List<Buttons>();
        private List<Buttons> releasedButtons = new List<Buttons>();

        // Emulates key repeats
        private bool repeating;
        private Buttons repeatButton;
        private float repeatMS; // amount of time since the repeat timer was last reset
        private float repeatDelay = 250;  // the amount of time in MS between key presses

        // To throw out the initial reading since the state in the constructor is just set to a default
        private bool firstFrame = true;

        // Used for controlling vibration
        private ForceFeedbackManager forceFeedback;
        
        public GamePadState LastState
        {
            get { return lastState; }
        }
        public GamePadState CurrentState
        {
            get { return currentState; }
        }
        public List<Buttons> PressedButtons
        {
            get { return pressedButtons; }
        }
        public List<Buttons> ReleasedButtons
        {
            get { return releasedButtons; }
        }
        public float RepeatDelay
        {
            get { return repeatDelay; }
            set { repeatDelay = value; }
        }

        public ForceFeedbackManager ForceFeedback
        {
            get { return forceFeedback; }
        }

        public GamePadManager(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
            forceFeedback = new ForceFeedbackManager(playerIndex);
        }
        

        /// <summary>
        /// msElapsed advances both the repeat timer and the force feedback.
        /// </summary>
        public void Update(float msElapsed)
        {
            currentState = GamePad.GetState(playerIndex, deadZoneType);

            // Ignore the first iteration
            if (firstFrame)
            {
                // The first reading is only stored as lastState. Comparing it with the default
                // state would report every held button as a fresh press.
                firstFrame = false;
            }
            else
            {
                pressedButtons.Clear();
                releasedButtons.Clear();

                if (repeating)
                {
                    // The timer runs only while a repeat is armed.
                    repeatMS += msElapsed;
                }

                // Test for all buttons that have events of interest on them
                foreach (Buttons button in AllButtons)
                {
                    if (currentState.IsButtonDown(button)) // If the current button is being pressed
                    {
                        if (repeating && button == repeatButton) // Are we repeating on this button?
                        {
                            // Has the button been down long enough to repeat?
                            if (repeatMS > repeatDelay)
                            {
                                // With a delay of 250 and 16 ms frames: a press is reported at
                                // frame 0 and the repeat is armed at frame 1. repeatMS then
                                // reaches 256 at frame 17, which adds the next press.
                                pressedButtons.Add(repeatButton);

                                // reset out timer
                                repeatMS = 0;
                            }
                        }
                        else if (lastState.IsButtonUp(button)) // This is a fresh button press
                        {
                            // Fresh presses are reported at once, whatever the repeat state.
                            pressedButtons.Add(button);
                        }
                        else if (repeatDelay > 0 && (!repeating || (!ButtonsAreTheSameForRepeatPurposes(button, repeatButton) && currentState.IsButtonUp(repeatButton)))) // Button was down on already start repeating it
                        {
                            // Reset for repeating (if repeats are enabled)
                            repeatButton = button;
                            // Only one button repeats at a time. A held button that does not match
                            // the current repeat button takes over once that one is let go, and the
                            // timer restarts at 0. A RepeatDelay of 0 or less disables repeating.
                            repeating = true;
                            repeatMS = 0;
                        }
                    }
                    else if (lastState.IsButtonDown(button)) // Button was released?
                    {
                        releasedButtons.Add(button);

                        if (repeating && button == repeatButton)
                        {
                            // Releasing any other button leaves the current repeat running.
                            repeating = false;
                        }
                    }
                }
            }

            // Stored even on the first frame, so the second frame has a baseline.
            lastState = currentState;

            // Update forcefeedback manager
            forceFeedback.Update(msElapsed);
        }

        public void Reset()
        {
            pressedButtons.Clear();
            releasedButtons.Clear();
            repeating = false;
            lastState = new GamePadState();
            // The next Update is treated as a first frame, so buttons held across a reset are not
            // reported as fresh presses.
            firstFrame = true;
        }

        // Helper function to know whether a vertical and a horizontal direction of the same thumbstick count as the same for repeat purposes
        private bool ButtonsAreTheSameForRepeatPurposes(Buttons button1, Buttons button2)
        {
            // A horizontal and a vertical direction of the same stick match, so a diagonal does
            // not swap the repeat back and forth. Opposite directions on one axis, such as Up and
            // Down, do not match, and neither do directions on different sticks.
            if (button1 == button2) return true;

            // Special cases
            switch (button1)
            {
                case Buttons.LeftThumbstickUp:
                case Buttons.LeftThumbstickDown:
                    if (button2 == Buttons.LeftThumbstickLeft || button2 == Buttons.LeftThumbstickRight) return true;
                    break;
                case Buttons.LeftThumbstickLeft:
                case Buttons.LeftThumbstickRight:
                    if (button2 == Buttons.LeftThumbstickUp || button2 == Buttons.LeftThumbstickDown) return true;
                    break;
                case Buttons.RightThumbstickUp:
                case Buttons.RightThumbstickDown:
                    if (button2 == Buttons.RightThumbstickLeft || button2 == Buttons.RightThumbstickRight) return true;
                    break;
                case Buttons.RightThumbstickRight:
                case Buttons.RightThumbstickLeft:
                    if (button2 == Buttons.RightThumbstickUp || button2 == Buttons.RightThumbstickDown) return true;
                    break;
            }
            return false;
        }
    }

    /// <summary>
    /// Holds the motor strengths and the remaining time in milliseconds. This class never counts
    /// MSLeft down itself.
    /// </summary>
    public class Vibration
    {
        private float leftMotor;
        private float rightMotor;
        private float msLeft;

        public float LeftMotor
        {
            get { return leftMotor; }
            set { leftMotor = value; }
        }
        public float RightMotor
        {
            get { return rightMotor; }
            set { rightMotor = value; }
        }
        public float MSLeft
        {
            get { return msLeft; }
            set { msLeft = value; }
        }

        public Vibration(float leftMotor, float rightMotor, float durationMS)
        {
            this.leftMotor = leftMotor;
            this.rightMotor = rightMotor;
            this.msLeft = durationMS;
        }
    }
}
