// Stand-in for XNA Framework 3.1: GamePadState, one reading of a pad. The default value is a
// disconnected pad with everything released. Triggers past 0.5 and sticks past 0.5 on an axis
// also count as the matching trigger/thumbstick buttons, as on the real pad.
using ButtonFlags = Microsoft.Xna.Framework.Input.Buttons;

namespace Microsoft.Xna.Framework.Input
{
	public struct GamePadState
	{
		internal const float ButtonThreshold = 0.5f;

		private readonly ButtonFlags buttons;
		private readonly Vector2 leftStick;
		private readonly Vector2 rightStick;
		private readonly float leftTrigger;
		private readonly float rightTrigger;
		private readonly bool isConnected;

		// A connected pad reading (tests and the virtual pad build states with this).
		internal GamePadState(Vector2 leftStick, Vector2 rightStick, float leftTrigger, float rightTrigger, ButtonFlags buttons)
			: this(leftStick, rightStick, leftTrigger, rightTrigger, buttons, true)
		{
		}

		internal GamePadState(Vector2 leftStick, Vector2 rightStick, float leftTrigger, float rightTrigger, ButtonFlags buttons, bool isConnected)
		{
			this.leftStick = leftStick;
			this.rightStick = rightStick;
			this.leftTrigger = leftTrigger;
			this.rightTrigger = rightTrigger;
			this.isConnected = isConnected;

			// Analog inputs past the threshold also show as their virtual buttons.
			if (leftTrigger > ButtonThreshold) buttons |= ButtonFlags.LeftTrigger;
			if (rightTrigger > ButtonThreshold) buttons |= ButtonFlags.RightTrigger;
			if (leftStick.X < -ButtonThreshold) buttons |= ButtonFlags.LeftThumbstickLeft;
			if (leftStick.X > ButtonThreshold) buttons |= ButtonFlags.LeftThumbstickRight;
			if (leftStick.Y > ButtonThreshold) buttons |= ButtonFlags.LeftThumbstickUp;
			if (leftStick.Y < -ButtonThreshold) buttons |= ButtonFlags.LeftThumbstickDown;
			if (rightStick.X < -ButtonThreshold) buttons |= ButtonFlags.RightThumbstickLeft;
			if (rightStick.X > ButtonThreshold) buttons |= ButtonFlags.RightThumbstickRight;
			if (rightStick.Y > ButtonThreshold) buttons |= ButtonFlags.RightThumbstickUp;
			if (rightStick.Y < -ButtonThreshold) buttons |= ButtonFlags.RightThumbstickDown;
			this.buttons = buttons;
		}

		// Every button held, including the virtual trigger/thumbstick buttons.
		internal ButtonFlags PressedButtons
		{
			get { return buttons; }
		}

		public bool IsConnected
		{
			get { return isConnected; }
		}

		public GamePadButtons Buttons
		{
			get { return new GamePadButtons(buttons); }
		}

		public GamePadThumbSticks ThumbSticks
		{
			get { return new GamePadThumbSticks(leftStick, rightStick); }
		}

		public GamePadTriggers Triggers
		{
			get { return new GamePadTriggers(leftTrigger, rightTrigger); }
		}

		public bool IsButtonDown(ButtonFlags button)
		{
			return (buttons & button) == button;
		}

		public bool IsButtonUp(ButtonFlags button)
		{
			return (buttons & button) != button;
		}
	}
}
