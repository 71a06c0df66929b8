// Stand-in for XNA Framework 3.1: GamePad. Player One is the virtual pad (see VirtualPad, fed by
// the terminal); Two..Four are disconnected. SetVibration only remembers the motor speeds, per
// pad, so tests can read them back with GetVibration.
namespace Microsoft.Xna.Framework.Input
{
	public static class GamePad
	{
		private static readonly object sync = new object();
		private static readonly float[] leftMotors = new float[4];
		private static readonly float[] rightMotors = new float[4];

		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			return GetState(playerIndex, GamePadDeadZone.IndependentAxes);
		}

		public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZoneMode)
		{
			if (playerIndex == PlayerIndex.One)
				return VirtualPad.State;
			return new GamePadState();
		}

		public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
			int index = (int)playerIndex;
			if (index < 0 || index > 3)
				return false;
			lock (sync)
			{
				leftMotors[index] = Clamp(leftMotor);
				rightMotors[index] = Clamp(rightMotor);
			}
			return GetState(playerIndex).IsConnected;
		}

		// The last speeds given to SetVibration for this pad (0 before any call).
		internal static (float LeftMotor, float RightMotor) GetVibration(PlayerIndex playerIndex)
		{
			lock (sync)
			{
				return (leftMotors[(int)playerIndex], rightMotors[(int)playerIndex]);
			}
		}

		private static float Clamp(float value)
		{
			if (value < 0f) return 0f;
			if (value > 1f) return 1f;
			return value;
		}
	}
}
