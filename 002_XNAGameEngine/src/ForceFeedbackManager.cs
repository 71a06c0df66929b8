/*
 * Keeps timed vibrations for one pad. Each Update ages them, drops the expired ones and sends the
 * pad the largest remaining left and right strengths. When the shared Enabled switch is off, it
 * sends zero instead. Nothing reaches the pad between Update calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XNAGameEngine
{
    /// <summary>
    /// Drives one pad's motors. Each Vibration runs for its own time; the strongest active
    /// vibration on each motor wins. Nothing vibrates while Enabled is false.
    /// </summary>
    public class ForceFeedbackManager
    {
        /// <summary>
        /// Static, so one switch covers every pad's manager.
        /// </summary>
        private static bool enabled = true;
        public static bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        private PlayerIndex playerIndex;
        private List<Vibration> vibrations = new List<Vibration>();

        public ForceFeedbackManager(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public void AddVibration(float leftMotor, float rightMotor, float durationMS)
        {
            vibrations.Add(new Vibration(leftMotor, rightMotor, durationMS));
        }

        public void Update(float msElapsed)
        {
            float left = 0, right = 0;
            // Walking backwards keeps RemoveAt from skipping the next entry.
            for (int i = vibrations.Count - 1; i >= 0; i--)
            {
                Vibration vibration = vibrations[i];
                vibration.MSLeft -= msElapsed;
                // A 100 ms vibration with 16 ms updates lasts six updates; the seventh reaches -12
                // and removes it.
                if (vibration.MSLeft <= 0)
                {
                    vibrations.RemoveAt(i);
                    continue;
                }
                left = Math.Max(left, vibration.LeftMotor);
                right = Math.Max(right, vibration.RightMotor);
            }

            if (!enabled)
                left = right = 0;
            // Called even with an empty list, so the motors drop to zero once the last vibration
            // expires.
            GamePad.SetVibration(playerIndex, left, right);
        }
    }
}
