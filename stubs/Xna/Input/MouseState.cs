// Stand-in for XNA Framework 3.1: MouseState. There is no mouse; a state holds what it was made
// with and the default is at (0,0) with nothing pressed.
namespace Microsoft.Xna.Framework.Input
{
	public struct MouseState
	{
		private readonly int x;
		private readonly int y;
		private readonly int scrollWheelValue;
		private readonly ButtonState leftButton;
		private readonly ButtonState rightButton;

		internal MouseState(int x, int y, int scrollWheelValue, ButtonState leftButton, ButtonState rightButton)
		{
			this.x = x;
			this.y = y;
			this.scrollWheelValue = scrollWheelValue;
			this.leftButton = leftButton;
			this.rightButton = rightButton;
		}

		public int X
		{
			get { return x; }
		}

		public int Y
		{
			get { return y; }
		}

		public int ScrollWheelValue
		{
			get { return scrollWheelValue; }
		}

		public ButtonState LeftButton
		{
			get { return leftButton; }
		}

		public ButtonState RightButton
		{
			get { return rightButton; }
		}
	}
}
