// Stand-in for XNA Framework 3.1: player One's virtual pad (pads Two..Four are disconnected).
// The one small door for setting it, used by the terminal reader and by tests alike:
//   VirtualPad.Press(buttons, holdMs = 150)  holds each button in 'buttons' for holdMs from now;
//                                            pressing again before release extends the hold.
//                                            LeftTrigger/RightTrigger also put that trigger at 1,
//                                            thumbstick buttons push that stick to the edge.
//   VirtualPad.Set(state)                    replaces the whole pad with 'state' (kept until
//                                            changed; timed presses are dropped).
//   VirtualPad.Release(buttons)              releases those buttons (timed or set).
//   VirtualPad.Reset()                       connected, nothing held.
//   VirtualPad.State                         what GamePad.GetState(PlayerIndex.One) returns now.
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Input
{
	internal static class VirtualPad
	{
		internal const int DefaultHoldMs = 150;

		private static readonly object sync = new object();
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		// Timed presses: one flag -> the clock reading (ms) when it lets go.
		private static readonly Dictionary<Buttons, long> releaseAt = new Dictionary<Buttons, long>();
		// The steady part, from Set.
		private static Buttons steadyButtons;
		private static Vector2 steadyLeftStick;
		private static Vector2 steadyRightStick;
		private static float steadyLeftTrigger;
		private static float steadyRightTrigger;
		private static bool connected = true;

		internal static void Press(Buttons buttons, int holdMs = DefaultHoldMs)
		{
			lock (sync)
			{
				long until = clock.ElapsedMilliseconds + holdMs;
				foreach (Buttons flag in Flags(buttons))
				{
					long current;
					if (!releaseAt.TryGetValue(flag, out current) || current < until)
						releaseAt[flag] = until;
				}
			}
		}

		internal static void Set(GamePadState state)
		{
			lock (sync)
			{
				releaseAt.Clear();
				steadyButtons = state.PressedButtons;
				steadyLeftStick = state.ThumbSticks.Left;
				steadyRightStick = state.ThumbSticks.Right;
				steadyLeftTrigger = state.Triggers.Left;
				steadyRightTrigger = state.Triggers.Right;
				connected = state.IsConnected;
			}
		}

		internal static void Release(Buttons buttons)
		{
			lock (sync)
			{
				foreach (Buttons flag in Flags(buttons))
					releaseAt.Remove(flag);
				steadyButtons &= ~buttons;
				if ((buttons & Buttons.LeftTrigger) != 0) steadyLeftTrigger = 0;
				if ((buttons & Buttons.RightTrigger) != 0) steadyRightTrigger = 0;
				if ((buttons & (Buttons.LeftThumbstickLeft | Buttons.LeftThumbstickRight)) != 0) steadyLeftStick.X = 0;
				if ((buttons & (Buttons.LeftThumbstickUp | Buttons.LeftThumbstickDown)) != 0) steadyLeftStick.Y = 0;
				if ((buttons & (Buttons.RightThumbstickLeft | Buttons.RightThumbstickRight)) != 0) steadyRightStick.X = 0;
				if ((buttons & (Buttons.RightThumbstickUp | Buttons.RightThumbstickDown)) != 0) steadyRightStick.Y = 0;
			}
		}

		internal static void Reset()
		{
			lock (sync)
			{
				releaseAt.Clear();
				steadyButtons = 0;
				steadyLeftStick = Vector2.Zero;
				steadyRightStick = Vector2.Zero;
				steadyLeftTrigger = 0;
				steadyRightTrigger = 0;
				connected = true;
			}
		}

		internal static GamePadState State
		{
			get
			{
				lock (sync)
				{
					long now = clock.ElapsedMilliseconds;
					Buttons timed = 0;
					List<Buttons> expired = null;
					foreach (KeyValuePair<Buttons, long> pair in releaseAt)
					{
						if (pair.Value > now)
							timed |= pair.Key;
						else
							(expired ?? (expired = new List<Buttons>())).Add(pair.Key);
					}
					if (expired != null)
						foreach (Buttons flag in expired)
							releaseAt.Remove(flag);

					Vector2 left = steadyLeftStick;
					Vector2 right = steadyRightStick;
					float leftTrigger = steadyLeftTrigger;
					float rightTrigger = steadyRightTrigger;
					if ((timed & Buttons.LeftTrigger) != 0) leftTrigger = 1;
					if ((timed & Buttons.RightTrigger) != 0) rightTrigger = 1;
					if ((timed & Buttons.LeftThumbstickLeft) != 0) left.X = -1;
					if ((timed & Buttons.LeftThumbstickRight) != 0) left.X = 1;
					if ((timed & Buttons.LeftThumbstickUp) != 0) left.Y = 1;
					if ((timed & Buttons.LeftThumbstickDown) != 0) left.Y = -1;
					if ((timed & Buttons.RightThumbstickLeft) != 0) right.X = -1;
					if ((timed & Buttons.RightThumbstickRight) != 0) right.X = 1;
					if ((timed & Buttons.RightThumbstickUp) != 0) right.Y = 1;
					if ((timed & Buttons.RightThumbstickDown) != 0) right.Y = -1;

					if (!connected)
						return new GamePadState();
					return new GamePadState(left, right, leftTrigger, rightTrigger, steadyButtons | timed, true);
				}
			}
		}

		private static IEnumerable<Buttons> Flags(Buttons buttons)
		{
			for (int bit = 0; bit < 31; bit++)
			{
				Buttons flag = (Buttons)(1 << bit);
				if ((buttons & flag) != 0)
					yield return flag;
			}
		}
	}
}
