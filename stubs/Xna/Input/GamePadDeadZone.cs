// Stand-in for XNA Framework 3.1: GamePadDeadZone. The virtual pad reports exact values, so the
// dead-zone mode changes nothing here.
namespace Microsoft.Xna.Framework.Input
{
	public enum GamePadDeadZone
	{
		None = 0,
		IndependentAxes = 1,
		Circular = 2,
	}
}
