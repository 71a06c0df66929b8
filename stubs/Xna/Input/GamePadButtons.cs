// Stand-in for XNA Framework 3.1: GamePadButtons, the pressed/released view of a pad's buttons.
namespace Microsoft.Xna.Framework.Input
{
	public struct GamePadButtons
	{
		private readonly Buttons buttons;

		internal GamePadButtons(Buttons buttons)
		{
			this.buttons = buttons;
		}

		public ButtonState A
		{
			get { return Get(Buttons.A); }
		}

		public ButtonState Start
		{
			get { return Get(Buttons.Start); }
		}

		private ButtonState Get(Buttons button)
		{
			return (buttons & button) == button ? ButtonState.Pressed : ButtonState.Released;
		}
	}
}
