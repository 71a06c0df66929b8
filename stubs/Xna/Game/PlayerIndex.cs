// Stand-in for XNA Framework 3.1: PlayerIndex (One..Four = 0..3; the game loops over them with ++).
namespace Microsoft.Xna.Framework
{
	public enum PlayerIndex
	{
		One = 0,
		Two = 1,
		Three = 2,
		Four = 3,
	}
}
