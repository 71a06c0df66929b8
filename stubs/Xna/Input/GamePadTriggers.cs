// Stand-in for XNA Framework 3.1: GamePadTriggers, trigger positions from 0 to 1.
namespace Microsoft.Xna.Framework.Input
{
	public struct GamePadTriggers
	{
		private readonly float left;
		private readonly float right;

		internal GamePadTriggers(float left, float right)
		{
			this.left = left;
			this.right = right;
		}

		public float Left
		{
			get { return left; }
		}

		public float Right
		{
			get { return right; }
		}
	}
}
