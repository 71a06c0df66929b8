/*
 * Drives a started pinball game through its own input, placement and state calls, then lets the
 * physics run and checks the score, bonus, multiplier, ball count, lights and on-screen messages
 * that follow. Each test starts a game of one type, puts the ball somewhere with Place, Dock or
 * Shoot, and polls with Run until the expected state appears within a time budget. Table internals
 * such as lights, docks and flags are read and written by field name through the TableHarness
 * helpers. Every test stops the game in a finally block, so a failed assertion still shuts it
 * down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XNAGameEngine;
using Xunit;
using static Pinball.Tests.TableHarness;

namespace Pinball.Tests
{
	/// <summary>
	/// The table's jobs in a started game, with the ball placed or launched through the game's own
	/// calls and moved by the physics.
	/// </summary>
	public class TableTests
	{
		/// <summary>
		/// The player's ball position, read from its physics body. Most assertions in this class
		/// are written against these table coordinates.
		/// </summary>
		static Vector2 Ball(PinballGame game)
		{
			return Position(game.Player.Body);
		}

		static IRagdollBody Torso(Ragdoll ball)
		{
			return (IRagdollBody)ball.BodyBody;
		}

		/// <summary>
		/// Places the ball a few units in front of a target's long face, on the side toward the
		/// playfield, and sends it at the face.
		/// </summary>
		static void Shoot(PinballGame game, PolygonBody target)
		{
			// The target's first fixture shape supplies the polygon vertices. These are local to
			// the body, which is why the longest edge is rotated further down.
			object shape = Get<object>(target.PhysicsBody.GetFixtureList(), "shape");
			Vector2[] v = Get<Vector2[]>(shape, "_vertices");
			int n = Get<int>(shape, "_vertexCount");
			Vector2 edge = Vector2.Zero;
			// Finds the longest edge. The modulo wraps the last vertex back to the first, so the
			// closing edge is included. The strict comparison keeps the first of two equal edges.
			for (int i = 0; i < n; i++)
			{
				Vector2 e = v[(i + 1) % n] - v[i];
				if (e.Length() > edge.Length())
					edge = e;
			}
			// The edge is in body space. Rotating it by the body's angle gives its direction on
			// the table.
			edge = Vector2.Transform(edge, Matrix.CreateRotationZ(target.PhysicsBody.Rotation));
			// The edge turned by 90 degrees and scaled to unit length. For an edge of (4, 0) this
			// gives (0, 1).
			Vector2 normal = new Vector2(-edge.Y, edge.X) / edge.Length();
			// Turns the normal toward the point (0, 30), the playfield side. Example: a target at
			// (10, 50) with normal (0, 1) gives (0, 1)·(-10, -20) = -20, so the normal flips to
			// (0, -1).
			if (Vector2.Dot(normal, new Vector2(0, 30) - target.Position) < 0)
				normal = -normal;
			// In the example the ball starts at (10, 46) with velocity (0, 50), four units out and
			// heading straight at the face.
			Place(game, game.Player.Body, target.Position + normal * 4, -normal * 50);
		}

		/// <summary>
		/// Puts the ball on a dock's capture strip.
		/// </summary>
		static void Dock(PinballGame game, Ragdoll ball, string capture)
		{
			// The ball is placed at rest on the capture's position. The dock's own logic then
			// takes it from there.
			Place(game, ball, Get<BallCapture>(game, capture).Position, Vector2.Zero);
		}

		[Fact]
		public void PlungerLaunchesTheBallPastTheGateOntoThePlayfield()
		{
			PinballGame game = StartGame(EGameType.AvatarClassic);
			try
			{
				// At the start the ball sits in the launch lane on the right, below the gate.
				Assert.True(Ball(game).X > 45 && Ball(game).Y < -15);
				GameHarness.Press(game, Buttons.A);
				// The launch is checked in two stages: first up the lane past Y 90, then back left
				// and down onto the main table.
				Assert.True(Run(game, () => Ball(game).Y > 90, 6000), "up the lane past the gate");
				Assert.True(Run(game, () => Ball(game).X < 40 && Ball(game).Y < 80, 10000), "onto the playfield");
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void FlipperHitsTheBallAndFlipperPressesShiftTheLitEntryLane()
		{
			PinballGame game = StartGame(EGameType.AvatarClassic);
			try
			{
				// The three entry-lane lights. Only the first is lit before the flippers move
				// them.
				List<TexturedLight> lanes = Get<List<TexturedLight>>(Get<EntryLanes>(game, "entryLanes"), "lights");
				lanes[0].Trigger();
				Place(game, game.Player.Body, new Vector2(-12, -17), Vector2.Zero);
				Wait(game, 300);
				Assert.True(Ball(game).Y < -15);

				// The left flipper moves the lit light one place left with wraparound, so [on,
				// off, off] becomes [off, off, on]. The right flipper then moves it back one place
				// right.
				VirtualPad.Press(Buttons.LeftTrigger, 1000);
				Assert.True(Run(game, () => Ball(game).Y > 5, 3000), "flipped up the table");
				Assert.Equal(new[] { false, false, true }, lanes.Select(l => l.Lit));

				VirtualPad.Press(Buttons.RightTrigger, 100);
				Wait(game, 300);
				Assert.Equal(new[] { true, false, false }, lanes.Select(l => l.Lit));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void NudgeKicksTheBallAtMostOncePerHalfSecond()
		{
			PinballGame game = StartGame(EGameType.AvatarClassic);
			try
			{
				// The ball rests at X -5. A nudge that moves it right past X -3 shows the kick
				// landed.
				Place(game, game.Player.Body, new Vector2(-5, 60), Vector2.Zero);
				GameHarness.Press(game, Buttons.LeftShoulder);
				Assert.Equal(0.5f, GamePad.GetVibration(PlayerIndex.One).LeftMotor);
				// A few frames (game time) later the next nudge is refused.
				GameHarness.Press(game, Buttons.RightShoulder);
				Assert.Equal(0f, GamePad.GetVibration(PlayerIndex.One).RightMotor);
				Assert.True(Run(game, () => Ball(game).X > -3, 3000), "nudged right " + Ball(game));

				// Game time has to pass the half-second lockout before the second nudge is
				// accepted. The test relies on 36 frames being enough for that.
				GameHarness.Frames(game, 36);
				GameHarness.Press(game, Buttons.RightShoulder);
				Assert.Equal(0.5f, GamePad.GetVibration(PlayerIndex.One).RightMotor);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void HoldingUpLooksUpTheTable()
		{
			PinballGame game = StartGame(EGameType.AvatarClassic);
			try
			{
				VirtualPad.Press(Buttons.DPadUp, 1000);
				GameHarness.Frames(game, 2);
				// While Up is held, the camera's wanted focus sits exactly at the table top. After
				// release it drops below that.
				Assert.Equal(PinballGame.TableTop, game.SimpleCamera.DesiredCameraFocus.Y);
				VirtualPad.Release(Buttons.DPadUp);
				GameHarness.Frames(game, 2);
				Assert.True(game.SimpleCamera.DesiredCameraFocus.Y < PinballGame.TableTop);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Theory]
		[InlineData(EGameType.SockPuppetPinball)]
		[InlineData(EGameType.BeTheBall)]
		public void ThumbstickSteersTheFigure(EGameType type)
		{
			PinballGame game = StartGame(type);
			try
			{
				// Both game types steer the player's figure with the stick. The same placement and
				// threshold as the nudge test apply.
				Place(game, game.Player.Body, new Vector2(-5, 60), Vector2.Zero);
				VirtualPad.Press(Buttons.LeftThumbstickRight, 2000);
				Assert.True(Run(game, () => Ball(game).X > -3, 2000), "moved right: " + Ball(game));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void PopBumperAndSlingshotScoreAndKickTheBallAway()
		{
			PinballGame game = StartGame(EGameType.OldSkool);
			try
			{
				// The ball falls from just above a pop bumper. Its 500 points and the upward kick
				// past Y 92 are checked one after the other.
				Place(game, game.Player.Body, new Vector2(12.5f, 87), new Vector2(0, -10));
				Assert.True(Run(game, () => game.Score == 500, 3000), "pop bumper");
				Assert.True(Run(game, () => Ball(game).Y > 92, 3000), "kicked up");

				// The second shot hits the left slingshot, bringing the total to 1000, and the
				// ball must come back to the right.
				Place(game, game.Player.Body, new Vector2(-15, 0), new Vector2(-40, -5));
				Assert.True(Run(game, () => game.Score == 1000, 3000), "slingshot");
				Assert.True(Run(game, () => Ball(game).X > -10, 3000), "kicked right");
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void BumperBuiltFromAModelUpdates()
		{
			PinballGame game = GameHarness.Start();
			try
			{
				// A model holding a single circle of size 6. The test passes when building the
				// bumper and one update complete without throwing.
				CompositeModel model = new CompositeModel();
				model.Components.Add(new CircleModel(6, new SceneModelParameters()));
				Bumper bumper = new Bumper(model, 0);
				bumper.Update(16);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void OldSkoolRagdollIsBuiltAtItsPosition()
		{
			// Old Skool is open only in the full version.
			PinballGame game = GameHarness.Start(trial: false);
			try
			{
				// The game type is set before the ragdoll is built, so the ball is created as the
				// Old Skool type.
				game.GameType = EGameType.OldSkool;
				Ragdoll ball = new Ragdoll(new Vector2(50, -15), false);
				Assert.Equal(new Vector2(50, -15), Position(ball));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void AllDropTargetsDownLightMultiBallAndTheKickback()
		{
			PinballGame game = StartGame(EGameType.OldSkool);
			try
			{
				// The kickback is turned off so that lighting it can be seen once all targets are
				// down.
				game.DisableKickBack();
				List<DropTarget> targets = Get<List<DropTarget>>(Get<DropTargetSet>(game, "dropTargets"), "targets");
				// Each drop target adds 500 score and 10 bonus, so after target i the totals are
				// 500·(i+1) and 10·(i+1). The left dock lights only with the last one. Run polls
				// inside the same iteration, so the captured i is still the current index.
				for (int i = 0; i < targets.Count; i++)
				{
					Shoot(game, targets[i]);
					// The physics thread scores, then adds the bonus and lights the dock.
					Assert.True(Run(game, () => game.Score == 500 * (i + 1) && game.Bonus == 10 * (i + 1) &&
						Get<bool>(game, "leftCaptureLit") == (i == targets.Count - 1), 3000), "target " + i + " " + game.Score + " " + Ball(game));
				}
				// Knocking down the whole set re-enables the kickback and shows the multi-ball
				// message.
				Assert.True(Run(game, () => Get<bool>(game, "kickBackEnabled") && Seen.Contains("Multi-Ball Is Lit!"), 3000));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void AvatarTargetsLightTheRightDockWhichPaysItsPrize()
		{
			PinballGame game = StartGame(EGameType.OldSkool);
			try
			{
				game.DisableKickBack();
				TargetTriggerBumperSet set = Get<TargetTriggerBumperSet>(game, "targetBumpers");
				List<TargetTriggerBumper> targets = Get<List<TargetTriggerBumper>>(set, "bumpers");
				for (int i = 0; i < targets.Count; i++)
				{
					Shoot(game, targets[i]);
					// Same per-target totals as the drop targets: 500 points and 10 bonus each.
					Assert.True(Run(game, () => game.Score == 500 * (i + 1) && game.Bonus == 10 * (i + 1), 3000), "target " + i + " " + game.Score + " " + Ball(game));
				}
				Assert.True(Run(game, () => Get<bool>(game, "rightCaptureLit") && Get<bool>(game, "kickBackEnabled") &&
					Seen.Contains("Right Dock Is Lit!"), 3000));

				// With the right dock lit, capturing the ball adds 20000 to the points from the
				// targets. It then turns the light off and ejects the ball below Y 35.
				Dock(game, game.Player.Body, "rightBallCapture");
				Assert.True(Run(game, () => game.Score == 3000 + 20000, 6000), "right dock prize " + game.Score + " " + Ball(game));
				Assert.True(Run(game, () => !Get<bool>(game, "rightCaptureLit") && Seen.Contains("20,000 Pts!"), 3000));
				Assert.True(Run(game, () => Ball(game).Y < 35, 6000), "ejected");
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void LightRolloverAndEntryLanesScoreAndAllLanesRaiseTheMultiplier()
		{
			PinballGame game = StartGame(EGameType.OldSkool);
			try
			{
				// This spot is on the light rollover, worth 100.
				Place(game, game.Player.Body, new Vector2(-26.5f, 85), Vector2.Zero);
				Assert.True(Run(game, () => game.Score == 100, 3000), "light rollover");

				List<TexturedLight> lanes = Get<List<TexturedLight>>(Get<EntryLanes>(game, "entryLanes"), "lights");
				// Two of the three lanes are already lit, so the ball rolling through the third
				// completes the set. That adds 500 (100 to 600) and 10 bonus, raises the
				// multiplier from 0 to 1, and the lights then clear.
				lanes[0].Trigger();
				lanes[1].Trigger();
				Place(game, game.Player.Body, new Vector2(20, 116), new Vector2(0, -10));
				Assert.True(Run(game, () => game.Multiplier == 1 && game.Score == 600 && game.Bonus == 10 &&
					Seen.Contains("Multiplier Increased!"), 3000), "multiplier");
				Run(game, () => !lanes.Any(l => l.Lit), 3000);
				Assert.DoesNotContain(lanes, l => l.Lit);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void KickbackSavesTheLeftOutlaneOnceAndLanesAddBonus()
		{
			PinballGame game = StartGame(EGameType.OldSkool);
			try
			{
				// A ball dropped into the left outlane uses up the kickback, which sends it back
				// above Y 12. The lane adds 10 bonus.
				Place(game, game.Player.Body, new Vector2(-39.5f, 8), new Vector2(0, -10));
				Assert.True(Run(game, () => !Get<bool>(game, "kickBackEnabled"), 3000), "kickback used " + game.Bonus + " " + Ball(game) + " " + game.CurrentGameTime.TotalGameTime);
				Assert.True(Run(game, () => Ball(game).Y > 12, 3000), "kicked back up");
				Assert.Equal(10, game.Bonus);

				// The second time the kickback is off, so the ball drains or falls below Y -30.
				// The bonus reaches 20.
				Place(game, game.Player.Body, new Vector2(-39.5f, 8), new Vector2(0, -10));
				Assert.True(Run(game, () => Ball(game).Y < -30 || game.Player.Body.Drained, 6000), "down the outlane to the drain: " + Ball(game));
				Assert.Equal(20, game.Bonus);

				// The right inlane adds another 10, for a total of 30.
				Place(game, game.Player.Body, new Vector2(29.5f, 5), new Vector2(0, -10));
				Assert.True(Run(game, () => game.Bonus == 30, 3000), "right inlane");
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void LeftDockLightsTheTopDockUnlitAndStartsMultiBallLit()
		{
			PinballGame game = StartGame(EGameType.OldSkool);
			try
			{
				// The unlit left dock scores 4000 and lights the top dock. The lit top dock adds
				// 10000 (total 14000) and turns its light off.
				Dock(game, game.Player.Body, "leftBallCapture");
				Assert.True(Run(game, () => game.Score == 4000 && Get<bool>(game, "topCaptureLit"), 3000), "unlit left dock");
				Assert.True(Run(game, () => Seen.Contains("Shoot Top Dock!"), 3000));
				Wait(game, 1200);

				Dock(game, game.Player.Body, "topBallCapture");
				Assert.True(Run(game, () => game.Score == 14000 && !Get<bool>(game, "topCaptureLit"), 3000), "lit top dock");
				Wait(game, 2000);

				// A lit left dock adds 2000 (total 16000) and brings the second ball into play,
				// which must then launch above Y 20.
				game.LightLeftCapture();
				Dock(game, game.Player.Body, "leftBallCapture");
				Assert.True(Run(game, () => game.Score == 16000 && !game.OtherRagdoll.Drained, 3000), "multi-ball");
				Assert.True(Run(game, () => Position(game.OtherRagdoll).Y > 20, 6000), "second ball launched");
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void ChangeAvatarDockModifiesTheBall()
		{
			PinballGame game = StartGame(EGameType.BeTheBall);
			try
			{
				// The ball is a modified avatar only while modificationMS is positive.
				Dock(game, game.Player.Body, "changeAvatarCapture");
				Assert.True(Run(game, () => Get<float>(game.Player.Body, "modificationMS") > 0, 3000), "" + Ball(game));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void ShootAgainReturnsADrainedBallAndLaunchesIt()
		{
			PinballGame game = StartGame(EGameType.AvatarClassic);
			try
			{
				// X 0, Y -40 is below the flippers, so the ball drains here.
				Place(game, game.Player.Body, new Vector2(0, -40), Vector2.Zero);
				Assert.True(Run(game, () => Seen.Contains("Shoot Again!"), 3000));
				Assert.True(Run(game, () => Ball(game).X > 45 && Ball(game).Y > 30, 12000), "returned and launched " + Ball(game));
				// Shoot Again returns the ball without using one up, so the count stays at 3.
				Assert.Equal(3, Get<int>(game, "balls"));
				Assert.Equal(EGameState.InGame, game.GameState);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void DrainEndsTheBallCountsTheBonusAndReleasesTheNext()
		{
			PinballGame game = StartGame(EGameType.AvatarClassic);
			try
			{
				// Shoot Again is turned off, so this drain counts. The bonus is 50 and the
				// multiplier is 2 when the ball drains.
				game.DisableShootAgain(true);
				game.AddBonus(50);
				game.IncreaseMultiplier();
				game.IncreaseMultiplier();
				Place(game, game.Player.Body, new Vector2(0, -40), Vector2.Zero);
				Assert.True(Run(game, () => game.GameState == EGameState.Resetting, 3000));
				// 5 x 10 bonus at multiplier 2: 5 x 10 x (1 + 20).
				Assert.True(Run(game, () => game.GameState == EGameState.InGame, 12000));
				Assert.Equal(1050, game.Score);
				Assert.Equal(0, game.Bonus);
				Assert.Equal(0, game.Multiplier);
				// Starting from 3, one ball is used up. Bonus and multiplier were reset before the
				// next ball.
				Assert.Equal(2, Get<int>(game, "balls"));
				Assert.True(Run(game, () => !game.Player.Body.Drained && Ball(game).X > 45, 3000), "next ball");
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void LastDrainEndsTheGameAndSavesTheScore()
		{
			// A fresh folder under the temp path keeps this test's saved scores apart. It is
			// passed to the game as its data root.
			string root = Path.Combine(Path.GetTempPath(), "pinball-tests", Guid.NewGuid().ToString("N"));
			PinballGame game = StartGame(EGameType.AvatarClassic, root);
			try
			{
				// With one ball left and Shoot Again off, the drain ends the game.
				Set(game, "balls", 1);
				game.AddScore(1234);
				game.DisableShootAgain(true);
				Place(game, game.Player.Body, new Vector2(0, -40), Vector2.Zero);
				Assert.True(Run(game, () => game.GameState == EGameState.Attract, 20000), "back to the main menu");
				Assert.Contains("Game Over", Seen);
				Assert.Contains("Hi Score!", Seen);

				PinballHiScore best = game.SaveData.GameTypeScores[(int)EGameType.AvatarClassic].TopTen[0];
				Assert.Equal(1234, best.Score);
				Assert.Equal(PinballPlayer.DefaultScoreName, best.PlayerName);
				// Single requires exactly one HiScores file under the root, and it must contain
				// the score text.
				string file = Directory.GetFiles(root, "HiScores", SearchOption.AllDirectories).Single();
				Assert.Contains("1234", File.ReadAllText(file));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void ManiaRunsAClockThatTheLeftDockExtendsAndEndsOutOfTime()
		{
			PinballGame game = StartGame(EGameType.MultiBallMania);
			try
			{
				Assert.Contains(Seen, s => s.StartsWith("Time"));
				// The Mania clock starts above 110 seconds, and a "Time" message is already shown.
				Assert.True(Get<float>(game, "multiballManiaSeconds") > 110);

				game.LightLeftCapture();
				float before = Get<float>(game, "multiballManiaSeconds");
				Dock(game, game.Player.Body, "leftBallCapture");
				Assert.True(Run(game, () => Seen.Contains("30 Seconds!"), 3000), string.Join(",", Seen) + Ball(game));
				Assert.True(Get<float>(game, "multiballManiaSeconds") > before + 25);

				// Half a second left runs the clock out. That disables power and leaves one ball.
				Set(game, "multiballManiaSeconds", 0.5f);
				Assert.True(Run(game, () => Seen.Contains("Out Of Time!"), 3000));
				Assert.False(game.PowerEnabled);
				Assert.Equal(1, Get<int>(game, "balls"));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}
	}
}
