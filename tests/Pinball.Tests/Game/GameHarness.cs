using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

// The game is one instance per process (PinballGame.Instance, GameEngine.Engine), so tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pinball.Tests
{
	/// <summary>
	/// Builds PinballGame as Program.Main does and drives it frame by frame with the stand-in pad.
	/// </summary>
	internal static class GameHarness
	{
		internal static readonly TimeSpan Frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

		/// <summary>
		/// A new game with its own empty save folder, ticked until the title screen.
		/// </summary>
		internal static PinballGame Start(bool trial = true, string storageRoot = null)
		{
			storageRoot = storageRoot ?? Path.Combine(Path.GetTempPath(), "pinball-tests", Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", storageRoot);
			Guide.SetTrialModeForTests(trial);
			VirtualPad.Reset();
			TextScreen.Reset();

			PinballGame game = new PinballGame();
			Until(game, () => game.GameState == EGameState.InTitleScreen, 600);
			return game;
		}

		/// <summary>
		/// Title screen, then Start: the main menu.
		/// </summary>
		internal static PinballGame StartToMainMenu(bool trial = true, string storageRoot = null)
		{
			PinballGame game = Start(trial, storageRoot);
			Press(game, Buttons.Start);
			Assert.Equal(EGameState.Attract, game.GameState);
			return game;
		}

		internal static void Frames(PinballGame game, int count)
		{
			for (int i = 0; i < count; i++)
				game.Tick(Frame);
		}

		/// <summary>
		/// Ticks until the condition holds; fails after maxFrames.
		/// </summary>
		internal static void Until(PinballGame game, Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !condition(); i++)
				game.Tick(Frame);
			Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
		}

		/// <summary>
		/// A whole press: down for a frame, then up for a frame.
		/// </summary>
		internal static void Press(PinballGame game, Buttons button)
		{
			VirtualPad.Press(button, 10000);
			Frames(game, 2);
			VirtualPad.Release(button);
			Frames(game, 2);
		}

		internal static void Press(PinballGame game, params Buttons[] buttons)
		{
			foreach (Buttons button in buttons)
				Press(game, button);
		}

		internal static string Screen
		{
			get { return string.Join(TextScreen.Separator, TextScreen.LastFrame); }
		}

		internal static void Stop(PinballGame game)
		{
			game.Exit();
			game.Tick(Frame);
			game.Dispose();
		}
	}
}
