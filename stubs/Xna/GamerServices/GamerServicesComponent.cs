// Stand-in for XNA Framework 3.1: GamerServicesComponent, the component that pumps gamer
// services. There is nothing to pump here.
namespace Microsoft.Xna.Framework.GamerServices
{
	public class GamerServicesComponent : GameComponent
	{
		public GamerServicesComponent(Game game) : base(game)
		{
		}
	}
}
