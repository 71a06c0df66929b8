/*
 * Tests for SaveData. AddScore keeps a top ten per game type and returns the rank it gave, or 0
 * when the score does not make the table. The HiScores file is read back at start-up, in trial
 * without the scores. A truncated file reads as the defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Pinball.Tests
{
	/// <summary>
	/// The saved scores and settings: the score tables, and the HiScores file read at start-up.
	/// </summary>
	public class SaveDataTests
	{
		[Fact]
		public void StartUpReadsTheSavedFileAndTrialDropsOnlyTheScores()
		{
			string root = Path.Combine(Path.GetTempPath(), "pinball-tests", Guid.NewGuid().ToString("N"));
			PinballGame game = GameHarness.StartToMainMenu(trial: false, storageRoot: root);
			try
			{
				game.SaveData.AddScore(EGameType.OldSkool, 4321, "Ann");
				// Stopping the game leaves this data on disk, because the starts below read it
				// back.
				game.SaveData.MusicVolume = 0.3f;
			}
			finally
			{
				GameHarness.Stop(game);
			}

			// The same root is started twice: settings load both times, but only the full game
			// sees the saved score.
			foreach (bool trial in new[] { false, true })
			{
				game = GameHarness.Start(trial, root);
				try
				{
					Assert.True(game.SaveData.DataWasLoaded);
					Assert.Equal(0.3f, game.SaveData.MusicVolume);
					PinballHiScore best = game.SaveData.GameTypeScores[(int)EGameType.OldSkool].TopTen[0];
					if (trial)
						Assert.Null(best);
					else
						Assert.Equal("4321 Ann", best.Score + " " + best.PlayerName);
				}
				finally
				{
					GameHarness.Stop(game);
				}
			}
		}

		[Fact]
		public void AddScoreKeepsTheTopTenPerTypeInOrderWithTiesBelow()
		{
			SaveData data = new SaveData();
			Assert.Equal(1, data.AddScore(EGameType.BeTheBall, 500, "a"));
			Assert.Equal(1, data.AddScore(EGameType.BeTheBall, 900, "b"));
			// A tie goes below the existing entry: 500 "c" ranks 3, under 900 "b" and 500 "a".
			Assert.Equal(3, data.AddScore(EGameType.BeTheBall, 500, "c"));
			for (int i = 0; i < 7; i++)
				data.AddScore(EGameType.BeTheBall, 1000 + i, "x");
			// The seven scores of 1000 to 1006 fill the table, so a 500 that ties the lowest entry
			// does not get in and returns 0.
			Assert.Equal(0, data.AddScore(EGameType.BeTheBall, 500, "d"));
			// 501 beats both 500s, ranks 9 and pushes out 500 "c".
			Assert.Equal(9, data.AddScore(EGameType.BeTheBall, 501, "e"));

			PinballHiScore[] table = data.GameTypeScores[(int)EGameType.BeTheBall].TopTen;
			Assert.Equal("1006 1005 1004 1003 1002 1001 1000 900b 501e 500a", string.Join(" ", table.Select(s => s.Score + (s.PlayerName == "x" ? "" : s.PlayerName))));
			Assert.All(data.GameTypeScores.Where(t => t.GameType != EGameType.BeTheBall), t => Assert.All(t.TopTen, Assert.Null));
		}

		[Fact]
		public void ADamagedFileReadsAsDefaults()
		{
			// The XML breaks off mid-element, so it cannot be parsed and defaults are used.
			SaveData data = SaveData.ReadScores(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("<SaveData><Rumble"))));
			Assert.False(data.DataWasLoaded);
			Assert.True(data.RumbleEnabled);
			// Defaults: rumble on, music at 0.6, five tables of ten empty places.
			Assert.Equal(0.6f, data.MusicVolume);
			Assert.Equal(5, data.GameTypeScores.Length);
			Assert.All(data.GameTypeScores, t => Assert.Equal(10, t.TopTen.Length));
		}
	}
}
