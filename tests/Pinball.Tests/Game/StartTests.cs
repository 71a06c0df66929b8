/*
 * Start-up tests. The game reaches the title screen, "Press Start" appears within 300 ticks, and
 * the scene built from data holds walls and circular bumpers. A 3 by 2 Water grid initializes with
 * its assets.
 */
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
				// "Press Start" fades in after the title appears.
				GameHarness.Until(game, () => TextScreenLines().Contains("Press Start"), 300);

				// The scene is looked up by the id "Scene".
				GameScene scene = IDLookup<GameScene>.Lookup["Scene"];
				Assert.NotEmpty(scene.GetObjectCollection("Walls").ObjectCollection.GetObjectList());
				Assert.NotEmpty(scene.GetObjectCollection("CircularBumpers").ObjectCollection.GetObjectList());
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void WaterBuildsAGridWiderThanItIsTall()
		{
			PinballGame game = GameHarness.Start();
			try
			{
				Water water = new Water(game);
				water.Options = new WaterOptions { Width = 3, Height = 2, CellSpacing = 1, WaveMapAsset0 = "Textures/wave0", WaveMapAsset1 = "Textures/wave1" };
				water.EffectAsset = "Shaders/Water";
				// There is no assert: the test passes if Initialize completes without throwing.
				water.Initialize();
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
