using System.Linq;
using XNAGameEngine;
using XmlDB;
using Xunit;

namespace Pinball.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartsToTheTitleScreenWithTheTableBuiltFromTheSceneData()
		{
			PinballGame game = GameHarness.Start();
			try
			{
				Assert.Equal(EGameState.InTitleScreen, game.GameState);
				// The title fades in after a second.
				GameHarness.Until(game, () => TextScreenLines().Contains("Press Start"), 120);

				GameScene scene = IDLookup<GameScene>.Lookup["Scene"];
				Assert.NotEmpty(scene.GetObjectCollection("Walls").ObjectCollection.GetObjectList());
				Assert.NotEmpty(scene.GetObjectCollection("CircularBumpers").ObjectCollection.GetObjectList());
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		static string[] TextScreenLines()
		{
			return Microsoft.Xna.Framework.TextScreen.LastFrame.ToArray();
		}
	}
}
