/*
 * Tests the scoring rules on a started Avatar Classic game through TableHarness. They read private
 * fields by reflection and call the dock capture and release handlers directly with the player's
 * ball body, as the docks do.
 */
using System;
using Xunit;
using static Pinball.Tests.TableHarness;

namespace Pinball.Tests
{
	/// <summary>
	/// The scoring rules the table jobs rest on, through the game's own methods and dock handlers.
	/// </summary>
	public class ScoringRuleTests
	{
		[Fact]
		public void BonusStopsGrowingAt500AndThenPaysPointsAndTheMultiplierStopsAt5AndThenPays2000()
		{
			PinballGame game = StartGame(EGameType.AvatarClassic);
			try
			{
				// Fifty bonuses of 10 reach the 500 cap; the next 10 goes to the score instead.
				for (int i = 0; i < 50; i++)
					game.AddBonus(10);
				Assert.Equal(500, game.Bonus);
				Assert.Equal(0, game.Score);
				game.AddBonus(10);
				Assert.Equal(500, game.Bonus);
				Assert.Equal(500, game.Score);

				for (int i = 0; i < 5; i++)
					game.IncreaseMultiplier();
				Assert.Equal(5, game.Multiplier);
				Assert.Equal(500, game.Score);
				// Five increases reach the cap of 5; a sixth adds 2000 points, so 500 becomes
				// 2500.
				game.IncreaseMultiplier();
				Assert.Equal(5, game.Multiplier);
				Assert.Equal(2500, game.Score);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void RightDockPrizesComeInTurnAndTheJackpotPaysAtTheTopDock()
		{
			PinballGame game = StartGame(EGameType.AvatarClassic);
			try
			{
				Action right = () => Handler(game, "rightBallCapture", "releaseAction");
				Action top = () => Handler(game, "topBallCapture", "captureAction");

				// An unlit right dock pays 2000.
				right();
				Assert.Equal(2000, game.Score);

				// Lit right-dock prizes come in turn: first 20000 points (total 22000), then an
				// extra ball (4 balls, no points), then lighting the top dock.
				game.LightRightCapture();
				right();
				Assert.Equal(22000, game.Score);
				Assert.False(Get<bool>(game, "rightCaptureLit"));

				game.LightRightCapture();
				right();
				Assert.Equal(4, Get<int>(game, "balls"));
				Assert.Equal(22000, game.Score);

				game.LightRightCapture();
				right();
				Assert.True(Get<bool>(game, "topCaptureLit"));
				top();
				// The lit top dock pays the 100000 jackpot and goes dark; unlit it pays 2000, so
				// the total is 124000.
				Assert.Equal(122000, game.Score);
				Assert.False(Get<bool>(game, "topCaptureLit"));
				top();
				Assert.Equal(124000, game.Score);

				game.LightRightCapture();
				right();
				// The fourth lit prize is 20000 again, so the turn starts over: 144000.
				Assert.Equal(144000, game.Score);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		/// <summary>
		/// Runs a dock's capture or release handler for the player's ball, as the dock does.
		/// </summary>
		static void Handler(PinballGame game, string dock, string handler)
		{
			// The handler delegate is read from the named BallCapture field and invoked with the
			// ball's body.
			Get<Delegate>(Get<BallCapture>(game, dock), handler).DynamicInvoke(game.Player.Body.BodyBody);
		}
	}
}
