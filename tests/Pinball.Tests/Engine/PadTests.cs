/*
 * Unit tests for GamePadManager, fed button states through VirtualPad. NewPad clears the virtual
 * pad and takes one empty reading, so buttons held later count as new presses. Frame holds an
 * exact set of buttons for one 16 ms update. The tests cover press and release lists that last one
 * frame, buttons already held at the first reading or across Reset, repeat timing, and how
 * vibrations combine on each motor and obey the static ForceFeedbackManager.Enabled switch.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XNAGameEngine;
using Xunit;

namespace Pinball.Tests
{
	public class PadTests
	{
		/// <summary>
		/// A manager for pad One that has taken its first reading with nothing held.
		/// </summary>
		internal static GamePadManager NewPad()
		{
			VirtualPad.Reset();
			GamePadManager pad = new GamePadManager(PlayerIndex.One);
			// This baseline reading matters: a button already down at a manager's first reading is
			// not reported as a press.
			pad.Update(16);
			return pad;
		}

		/// <summary>
		/// Holds exactly these buttons and reads them as one 16 ms frame.
		/// </summary>
		internal static void Frame(GamePadManager pad, Buttons held)
		{
			// Sticks and triggers are zero, and held replaces the whole button set, so any button
			// left out reads as released.
			VirtualPad.Set(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, held));
			pad.Update(16);
		}

		[Fact]
		public void PressesAndReleasesAreReportedOnlyOnTheFrameTheyHappen()
		{
			GamePadManager pad = NewPad();
			Frame(pad, Buttons.A | Buttons.LeftTrigger);
			Assert.Equal(new[] { Buttons.A, Buttons.LeftTrigger }, pad.PressedButtons);
			Frame(pad, Buttons.A | Buttons.LeftTrigger);
			// A button held on a second frame appears in neither list.
			Assert.Empty(pad.PressedButtons);
			Assert.Empty(pad.ReleasedButtons);
			Frame(pad, Buttons.A);
			Assert.Equal(new[] { Buttons.LeftTrigger }, pad.ReleasedButtons);
			Frame(pad, 0);
			Assert.Equal(new[] { Buttons.A }, pad.ReleasedButtons);
			Frame(pad, 0);
			Assert.Empty(pad.ReleasedButtons);
		}

		[Fact]
		public void AButtonHeldAtTheFirstReadingOrAcrossAResetIsNoPress()
		{
			VirtualPad.Reset();
			GamePadManager pad = new GamePadManager(PlayerIndex.One);
			Frame(pad, Buttons.Start);
			Assert.Empty(pad.PressedButtons);
			Frame(pad, 0);
			Frame(pad, Buttons.Start);
			// Start is still down across Reset, so the next frame shows no press, but letting go
			// is still reported as a release.
			pad.Reset();
			Frame(pad, Buttons.Start);
			Assert.Empty(pad.PressedButtons);
			Frame(pad, 0);
			Assert.Equal(new[] { Buttons.Start }, pad.ReleasedButtons);
		}

		[Fact]
		public void AHeldButtonRepeatsAfterRepeatDelayAndNeverWhenTheDelayIsZero()
		{
			// 16 ms frames: the press, then one more each time the held time passes 250 ms.
			Assert.Equal(new[] { 0, 17, 33, 49 }, PressFrames(250));
			// A delay of zero gives only the first press in 50 held frames.
			Assert.Equal(new[] { 0 }, PressFrames(0));
		}

		static int[] PressFrames(float repeatDelay)
		{
			GamePadManager pad = NewPad();
			pad.RepeatDelay = repeatDelay;
			List<int> frames = new List<int>();
			for (int frame = 0; frame < 50; frame++)
			{
				Frame(pad, Buttons.DPadDown);
				// The frame index is recorded only on frames where DPadDown is reported as
				// pressed.
				if (pad.PressedButtons.Contains(Buttons.DPadDown))
					frames.Add(frame);
			}
			return frames.ToArray();
		}

		[Fact]
		public void EachVibrationRunsForItsOwnTimeAndTheStrongestWinsOnEachMotor()
		{
			GamePadManager pad = NewPad();
			pad.ForceFeedback.AddVibration(0.5f, 0, 200);
			pad.ForceFeedback.AddVibration(0.25f, 0.25f, 150);
			pad.Update(100);
			// At 100 ms both vibrations run: left is max(0.5, 0.25) = 0.5 and right is max(0,
			// 0.25) = 0.25.
			Assert.Equal((0.5f, 0.25f), GamePad.GetVibration(PlayerIndex.One));
			pad.Update(60);
			// At 160 ms the 150 ms vibration has ended and only (0.5, 0) is left; at 220 ms the
			// 200 ms one has ended too.
			Assert.Equal((0.5f, 0f), GamePad.GetVibration(PlayerIndex.One));
			pad.Update(60);
			Assert.Equal((0f, 0f), GamePad.GetVibration(PlayerIndex.One));
		}

		[Fact]
		public void NothingVibratesWhileForceFeedbackIsDisabled()
		{
			GamePadManager pad = NewPad();
			try
			{
				ForceFeedbackManager.Enabled = false;
				pad.ForceFeedback.AddVibration(0.5f, 0.5f, 200);
				pad.Update(100);
				Assert.Equal((0f, 0f), GamePad.GetVibration(PlayerIndex.One));
				ForceFeedbackManager.Enabled = true;
				pad.Update(50);
				// The vibration kept running while disabled: 150 ms of its 200 ms have passed, so
				// it shows at full strength once re-enabled.
				Assert.Equal((0.5f, 0.5f), GamePad.GetVibration(PlayerIndex.One));
			}
			finally
			{
				// Enabled is static, so it is restored here to keep other tests from running with
				// rumble off.
				ForceFeedbackManager.Enabled = true;
			}
		}
	}
}
