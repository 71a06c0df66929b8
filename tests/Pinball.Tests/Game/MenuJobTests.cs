/*
 * End-to-end tests that drive a full PinballGame from the title screen with pad presses and check
 * GameState, the Jumbotron mode and the text lines last drawn. Select moves down a menu and
 * presses A. StartGame chains Play, a game type and Start Game. WaitFor ticks with real sleeps for
 * work done on the physics thread. NewRoot and SaveFile give a test its own storage folder and the
 * path of its save file. Each test stops its game in finally, since only one game exists per
 * process.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XNAGameEngine;
using Xunit;

namespace Pinball.Tests
{
	/// <summary>
	/// The menu jobs, driven with the pad from the title screen on. Main menu in trial: Play, Buy
	/// Now, Hi Scores, Options, Credits, Exit; in the full game: Play, Hi Scores, Options, Other
	/// Games, Credits, Exit.
	/// </summary>
	public class MenuJobTests
	{
		/// <summary>
		/// A unique folder per test, so saves from one test never show up in another.
		/// </summary>
		static string NewRoot()
		{
			return Path.Combine(Path.GetTempPath(), "pinball-tests", Guid.NewGuid().ToString("N"));
		}

		// The save container is the only folder under the storage root.
		static string SaveFile(string root)
		{
			// Single throws unless exactly one folder exists under the root.
			return Path.Combine(Directory.GetDirectories(root).Single(), "HiScores");
		}

		// Moves down the current menu, then A.
		static void Select(PinballGame game, int downs)
		{
			// Each GameHarness.Press is a full down-and-up press lasting four ticks.
			for (int i = 0; i < downs; i++)
				GameHarness.Press(game, Buttons.DPadDown);
			GameHarness.Press(game, Buttons.A);
		}

		// For work done on the physics thread, which runs on the clock, not on ticks.
		static void WaitFor(PinballGame game, Func<bool> condition)
		{
			for (int i = 0; i < 300 && !condition(); i++)
			{
				game.Tick(GameHarness.Frame);
				// Sleeping lets the physics thread advance on the clock; 300 rounds give it at
				// least three seconds.
				System.Threading.Thread.Sleep(10);
			}
			Assert.True(condition());
		}

		static EJumbotronMode Mode(PinballGame game)
		{
			return game.Jumbotron.JumbotronMode;
		}

		// Play, the type (the type list keeps its selection, at first the top), Start Game.
		static void StartGame(PinballGame game, int downs)
		{
			Select(game, 0);
			// The type list counts from the top: 0 is Be The Ball, 1 is Multi-Ball Mania, 2 is
			// Avatar Classic.
			Select(game, downs);
			Select(game, 0);
			Assert.Equal(EGameState.InGame, game.GameState);
		}

		[Fact]
		public void TitleScreenIgnoresBAndAClaimsThePadForTheTrialMainMenu()
		{
			PinballGame game = GameHarness.Start();
			try
			{
				// B is ignored on the title screen, and A leaves it just as Start does.
				GameHarness.Press(game, Buttons.B);
				Assert.Equal(EGameState.InTitleScreen, game.GameState);

				GameHarness.Press(game, Buttons.A);
				Assert.Equal(EGameState.Attract, game.GameState);
				Assert.Equal(EJumbotronMode.MainMenu, Mode(game));
				Assert.EndsWith("Play | Buy Now | Hi Scores | Options | Credits | Exit", GameHarness.Screen);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void MainMenuMovesWithUpAndDownAndIgnoresB()
		{
			PinballGame game = GameHarness.StartToMainMenu();
			try
			{
				GameHarness.Press(game, Buttons.B);
				Assert.Equal(EJumbotronMode.MainMenu, Mode(game));

				// Up from Play wraps to Exit; down from Exit wraps to Play, so three downs reach Hi Scores.
				Select(game, 0);
				Assert.Equal(EJumbotronMode.GameModeMenu, Mode(game));
				GameHarness.Press(game, Buttons.B);
				GameHarness.Press(game, Buttons.DPadUp);
				Select(game, 0);
				Assert.Equal(EJumbotronMode.ExitConfirmation, Mode(game));
				GameHarness.Press(game, Buttons.B);
				Select(game, 3);
				Assert.Equal(EJumbotronMode.HiScoreDisplay, Mode(game));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void InTrialOnlyAvatarClassicOffersStartGameAndALockedTypeGoesBackOnA()
		{
			PinballGame game = GameHarness.StartToMainMenu();
			try
			{
				Select(game, 0);
				Assert.Contains("Be The Ball! | Multi-Ball Mania! | Avatar Classic | Sock Puppet Pinball | Old Skool", GameHarness.Screen);

				int at = 0;
				foreach (EGameType type in new[] { EGameType.BeTheBall, EGameType.MultiBallMania, EGameType.SockPuppetPinball, EGameType.OldSkool })
				{
					// The enum value is used as the list index, and the list keeps its selection,
					// so the step is a difference: from Multi-Ball Mania (1) to Sock Puppet
					// Pinball (3) is two downs.
					Select(game, (int)type - at);
					at = (int)type;
					Assert.Equal(EJumbotronMode.GameOverview, Mode(game));
					Assert.Contains("Disabled In Trial", GameHarness.Screen);
					Assert.DoesNotContain("Start Game", GameHarness.Screen);
					// A locked overview is left with A for most types, and with B for Old Skool.
					GameHarness.Press(game, type == EGameType.OldSkool ? Buttons.B : Buttons.A);
					Assert.Equal(EJumbotronMode.GameModeMenu, Mode(game));
				}

				// Two ups go from Old Skool (4) back to Avatar Classic (2), the only type that can
				// start in trial.
				GameHarness.Press(game, Buttons.DPadUp, Buttons.DPadUp);
				Select(game, 0);
				Assert.Equal(EGameType.AvatarClassic, game.GameType);
				Assert.Contains("Avatar Classic | No steering allowed - \njust classic Pinball action. | Start Game | Show Controls | Show Score Overview", string.Join(" | ", TextScreen.LastFrame));
				Assert.DoesNotContain("Disabled In Trial", GameHarness.Screen);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void StartGameSetsUpEveryTypeAndReleasesTheFirstBall()
		{
			// The full game is used so that every type can start.
			PinballGame game = GameHarness.StartToMainMenu(trial: false);
			try
			{
				foreach (EGameType type in Enum.GetValues(typeof(EGameType)))
				{
					// On the first pass, zero downs picks Be The Ball; after that the list
					// remembers the last type, so one down picks the next one in enum order.
					StartGame(game, type == EGameType.BeTheBall ? 0 : 1);
					// The first ball is released on the physics thread, so the test waits on the
					// clock rather than on ticks.
					WaitFor(game, () => !game.Player.Body.Drained);
					Assert.Equal(type, game.GameType);
					Assert.Equal(EJumbotronMode.InGame, Mode(game));
					// Multi-Ball Mania shows a 120 time limit where the other types show 3 balls.
					Assert.Equal(type == EGameType.MultiBallMania ? "Score:  | 0 | Time:  | 120" : "Score:  | 0 | Balls:  | 3", GameHarness.Screen);
					Assert.True(game.PowerEnabled);
					Assert.InRange(game.Player.Body.BodyBody.Position.X, 45f, 55f);

					// Start opens the pause menu, and one down picks Quit Game.
					GameHarness.Press(game, Buttons.Start);
					Select(game, 1);
					Assert.Equal(EJumbotronMode.MainMenu, Mode(game));
				}
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void ControlsAndScoreOverviewOpenFromTheOverviewAndThePauseMenuAndGoBack()
		{
			PinballGame game = GameHarness.StartToMainMenu();
			try
			{
				Select(game, 0);
				Select(game, 2);
				// Play, then two downs to Avatar Classic, then one down to Show Controls.
				Select(game, 1);
				Assert.Equal(EJumbotronMode.ControllerDisplay, Mode(game));
				GameHarness.Press(game, Buttons.B);
				Assert.Equal(EJumbotronMode.GameOverview, Mode(game));
				// Coming back from the controls puts the overview selection on Start Game again,
				// so two downs reach Show Score Overview; the later Select(game, 0) then starts
				// the game.
				Select(game, 2);
				Assert.Equal(EJumbotronMode.ScoreOverview, Mode(game));
				// Back closes the score overview just as B does.
				GameHarness.Press(game, Buttons.Back);
				Assert.Equal(EJumbotronMode.GameOverview, Mode(game));

				Select(game, 0);
				GameHarness.Press(game, Buttons.Start);
				Assert.Equal(EJumbotronMode.PauseMenu, Mode(game));
				// Pause menu: Continue Game, Quit Game, Options, Show Controls, Show Score
				// Overview; three downs is Show Controls.
				Select(game, 3);
				Assert.Equal(EJumbotronMode.ControllerDisplay, Mode(game));
				GameHarness.Press(game, Buttons.A);
				Assert.Equal(EJumbotronMode.PauseMenu, Mode(game));
				// The pause menu keeps its selection on Show Controls, so one down reaches Show
				// Score Overview.
				Select(game, 1);
				Assert.Equal(EJumbotronMode.ScoreOverview, Mode(game));
				GameHarness.Press(game, Buttons.B);
				Assert.Equal(EJumbotronMode.PauseMenu, Mode(game));
				// Going through these screens leaves the game paused.
				Assert.Equal(EGameState.Paused, game.GameState);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void HiScoresSwitchWithLeftAndRightRotateByThemselvesAndAReturns()
		{
			string root = NewRoot();
			PinballGame game = GameHarness.StartToMainMenu(trial: false, storageRoot: root);
			try
			{
				game.SaveData.AddScore(EGameType.AvatarClassic, 4321, "Ann");
				// In the full game, Hi Scores is one down from Play.
				Select(game, 1);
				Assert.Equal(EJumbotronMode.HiScoreDisplay, Mode(game));
				// The first six lines are the type name, rank 1 with 4321 by Ann, and the start of
				// an empty rank 2.
				Assert.Equal("Avatar Classic | 1 --  | 4321 |  by  | Ann | 2 -- ", string.Join(" | ", TextScreen.LastFrame.Take(6)));

				GameHarness.Press(game, Buttons.DPadRight);
				Assert.Contains("Sock Puppet Pinball", GameHarness.Screen);
				// Right from Avatar Classic shows Sock Puppet Pinball; two lefts from there reach
				// Multi-Ball Mania.
				GameHarness.Press(game, Buttons.DPadLeft, Buttons.DPadLeft);
				GameHarness.Frames(game, 15);
				Assert.StartsWith("Multi-Ball Mania! | 1 -- ", GameHarness.Screen);

				// 4 s for #1-5, 4 s for #6-10, then the next type.
				GameHarness.Frames(game, 9 * 60);
				// Nine seconds at 60 ticks per second is past both four-second pages, so the
				// display has moved on to the next type, Avatar Classic.
				Assert.StartsWith("Avatar Classic", GameHarness.Screen);

				GameHarness.Press(game, Buttons.A);
				Assert.Equal(EJumbotronMode.MainMenu, Mode(game));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void OptionsChangeAtOnceStayInRangeAndAreSavedOnExitAndReadBack()
		{
			string root = NewRoot();
			PinballGame game = GameHarness.StartToMainMenu(storageRoot: root);
			try
			{
				// Trial menu: Options is three downs from Play.
				Select(game, 3);
				Assert.Equal(EJumbotronMode.OptionsMenu, Mode(game));

				GameHarness.Press(game, Buttons.A);
				// The rumble option acts at once on the static ForceFeedbackManager.Enabled.
				Assert.False(ForceFeedbackManager.Enabled);
				GameHarness.Press(game, Buttons.DPadDown, Buttons.DPadLeft);
				Assert.Equal(EJumbotronScreenMode.BlackAndWhite, game.Jumbotron.Screen.ScreenMode);
				GameHarness.Press(game, Buttons.DPadRight, Buttons.A);
				Assert.Equal(EJumbotronScreenMode.Amber, game.Jumbotron.Screen.ScreenMode);
				GameHarness.Press(game, Buttons.DPadDown);
				for (int i = 0; i < 8; i++)
					GameHarness.Press(game, Buttons.DPadLeft);
				GameHarness.Press(game, Buttons.DPadRight, Buttons.DPadDown);
				for (int i = 0; i < 6; i++)
					GameHarness.Press(game, Buttons.DPadRight);
				Assert.Contains("Off", TextScreen.LastFrame.Select(s => s.Trim()));
				Assert.Contains("Amber", TextScreen.LastFrame);
				Assert.Contains("10%", TextScreen.LastFrame);
				Assert.Contains("100%", TextScreen.LastFrame);
				Assert.Equal(0.1f, game.SaveData.MusicVolume, 3);
				Assert.Equal(1f, game.SaveData.SoundVolume, 3);

				GameHarness.Press(game, Buttons.B);
				// The main menu kept its selection on Options, so two downs reach Exit, and A
				// confirms the exit.
				Select(game, 2);
				GameHarness.Press(game, Buttons.A);
				Assert.True(game.HasExited);
				// Exiting writes the settings to the save file, rumble included.
				Assert.Contains("<RumbleEnabled>false</RumbleEnabled>", File.ReadAllText(SaveFile(root)));
			}
			finally
			{
				GameHarness.Stop(game);
			}

			// A new game on the same root must read back every changed setting.
			game = GameHarness.StartToMainMenu(storageRoot: root);
			try
			{
				Assert.False(game.SaveData.RumbleEnabled);
				Assert.False(ForceFeedbackManager.Enabled);
				Assert.Equal(EJumbotronScreenMode.Amber, game.Jumbotron.Screen.ScreenMode);
				Assert.Equal(0.1f, game.SaveData.MusicVolume, 3);
				Assert.Equal(1f, game.SaveData.SoundVolume, 3);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void CreditsScrollAndBackReturns()
		{
			PinballGame game = GameHarness.StartToMainMenu();
			try
			{
				// Credits is four downs in the trial menu.
				Select(game, 4);
				Assert.Equal(EJumbotronMode.Credits, Mode(game));
				Assert.DoesNotContain("Programming / Game Design:", GameHarness.Screen);
				// The heading comes into view only after about ten seconds of scrolling.
				GameHarness.Frames(game, 10 * 60);
				Assert.Contains("Programming / Game Design:", GameHarness.Screen);
				GameHarness.Press(game, Buttons.Back);
				Assert.Equal(EJumbotronMode.MainMenu, Mode(game));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void OtherGamesIsOfferedOnlyInTheFullGameAndPlaysThePromoUntilB()
		{
			PinballGame game = GameHarness.StartToMainMenu(trial: false);
			try
			{
				Assert.EndsWith("Play | Hi Scores | Options | Other Games | Credits | Exit", GameHarness.Screen);
				// In the full game, Other Games is three downs from Play.
				Select(game, 3);
				Assert.Equal(EJumbotronMode.TunescapePromo, Mode(game));
				GameHarness.Frames(game, 30);
				GameHarness.Press(game, Buttons.B);
				Assert.Equal(EJumbotronMode.MainMenu, Mode(game));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void BuyNowWithNoGamerShowsSignInAndTheGameStaysInTrial()
		{
			PinballGame game = GameHarness.StartToMainMenu();
			try
			{
				int signIns = Guide.SignInShownCount;
				// With no gamer signed in, Buy Now opens the sign-in guide and the game stays in
				// trial.
				Select(game, 1);
				Assert.Equal(signIns + 1, Guide.SignInShownCount);
				Assert.True(PinballGame.IsTrialMode);
				Assert.Equal(EJumbotronMode.MainMenu, Mode(game));
				Assert.EndsWith("Play | Buy Now | Hi Scores | Options | Credits | Exit", GameHarness.Screen);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void ExitAsksFirstBReturnsAndASavesAndEnds()
		{
			string root = NewRoot();
			PinballGame game = GameHarness.StartToMainMenu(storageRoot: root);
			try
			{
				Select(game, 5);
				Assert.Equal(EJumbotronMode.ExitConfirmation, Mode(game));
				Assert.Contains("Are you sure\nyou want to exit?", TextScreen.LastFrame);
				GameHarness.Press(game, Buttons.B);
				Assert.Equal(EJumbotronMode.MainMenu, Mode(game));
				// Backing out of the confirmation writes no save file.
				Assert.False(File.Exists(SaveFile(root)));

				// The menu is still on Exit, so the first A reopens the confirmation and the
				// second one confirms it.
				GameHarness.Press(game, Buttons.A);
				GameHarness.Press(game, Buttons.A);
				Assert.True(game.HasExited);
				Assert.True(File.Exists(SaveFile(root)));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void StartPausesThePhysicsAndContinueGameResumes()
		{
			PinballGame game = GameHarness.StartToMainMenu();
			try
			{
				// Two downs is Avatar Classic, which can start in trial.
				StartGame(game, 2);
				GameHarness.Press(game, Buttons.Start);
				Assert.Equal(EGameState.Paused, game.GameState);
				Assert.True(game.Paused);
				Assert.Equal("Continue Game | Quit Game | Options | Show Controls | Show Score Overview", GameHarness.Screen);

				// Work queued for the physics thread waits while paused.
				bool ran = false;
				game.PhysicsDispatcher.Dispatch(() => ran = true);
				// 300 ms of real time with no ticks; the queued action must not have run.
				System.Threading.Thread.Sleep(300);
				Assert.False(ran);

				// Continue Game is the first item in the pause menu.
				Select(game, 0);
				Assert.Equal(EGameState.InGame, game.GameState);
				Assert.False(game.Paused);
				WaitFor(game, () => ran);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void QuitGameReturnsToTheMainMenuWithoutAScore()
		{
			string root = NewRoot();
			PinballGame game = GameHarness.StartToMainMenu(storageRoot: root);
			try
			{
				StartGame(game, 2);
				game.AddScore(1000);
				GameHarness.Press(game, Buttons.Start);
				Select(game, 1);
				// Sixty ticks give the quit time to return to the main menu.
				GameHarness.Frames(game, 60);
				Assert.Equal(EGameState.Attract, game.GameState);
				Assert.Equal(EJumbotronMode.MainMenu, Mode(game));
				// The 1000 points must not reach any table, and no file is written.
				Assert.All(game.SaveData.GameTypeScores, t => Assert.All(t.TopTen, Assert.Null));
				Assert.False(File.Exists(SaveFile(root)));
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void WithNoGamerThePlayerGetsTheDefaultScoreName()
		{
			PinballGame game = GameHarness.StartToMainMenu();
			try
			{
				// With no signed-in gamer, the player's score name defaults to "Player".
				Assert.Equal("Player", game.Player.ScoreName);
				Assert.Null(game.Player.SignedInGamer);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}
	}
}
