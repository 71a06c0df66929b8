// Stand-in for XNA Framework 3.1: GamePadThumbSticks, stick positions from -1 to 1 (Y up).
namespace Microsoft.Xna.Framework.Input
{
	public struct GamePadThumbSticks
	{
		private readonly Vector2 left;
		private readonly Vector2 right;

		internal GamePadThumbSticks(Vector2 left, Vector2 right)
		{
			this.left = left;
			this.right = right;
		}

		public Vector2 Left
		{
			get { return left; }
		}

		public Vector2 Right
		{
			get { return right; }
		}
	}
}
