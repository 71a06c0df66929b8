// Stand-in for XNA Framework 3.1: KeyboardState. Nothing reads a real keyboard (the game only
// gets states passed in), so a state holds the keys it was made with; the default has none.
namespace Microsoft.Xna.Framework.Input
{
	public struct KeyboardState
	{
		private readonly Keys[] pressed;

		internal KeyboardState(params Keys[] keys)
		{
			pressed = keys == null ? null : (Keys[])keys.Clone();
		}

		public Keys[] GetPressedKeys()
		{
			return pressed == null ? new Keys[0] : (Keys[])pressed.Clone();
		}
	}
}
