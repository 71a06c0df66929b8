/*
 * Tests UI input given through GamePadManager states set by PadTests.Frame: UIMenu selection
 * stepping and wrapping, UserInterface sending input only to its active element and bringing the
 * previous one back on pop, ListUIElement passing a click over a hidden child, and GameMenu
 * running its select and exit actions while using up the press.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XNAGameEngine;
using Xunit;

namespace Pinball.Tests
{
	public class MenuTests
	{
		static UIMenu Menu(int items)
		{
			UIMenu menu = new UIMenu();
			for (int i = 0; i < items; i++)
				menu.Children.Add(new UIElement());
			return menu;
		}

		/// <summary>
		/// One press of the button, handed to the element while it is down.
		/// </summary>
		static void Press(UIElement element, GamePadManager pad, Buttons button)
		{
			// Frame sets the pad state for one frame; the release afterwards lets the next call
			// count as a new press.
			PadTests.Frame(pad, button);
			element.HandleGamePadInput(pad);
			PadTests.Frame(pad, 0);
		}

		[Fact]
		public void MenuSelectionStepsWithDPadOrStickAndWrapsAtBothEnds()
		{
			GamePadManager pad = PadTests.NewPad();
			UIMenu menu = Menu(3);
			List<int> selected = new List<int>();
			foreach (Buttons button in new[] { Buttons.DPadDown, Buttons.DPadDown, Buttons.LeftThumbstickDown, Buttons.DPadUp, Buttons.LeftThumbstickUp })
			{
				Press(menu, pad, button);
				selected.Add(menu.SelectedIndex);
			}
			// Starting at 0 with three items: down gives 1, down gives 2, stick down wraps to 0,
			// up wraps to 2, stick up gives 1.
			Assert.Equal(new[] { 1, 2, 0, 2, 1 }, selected);
		}

		[Fact]
		public void InputGoesOnlyToTheActiveElementAndPopBringsThePreviousOneBack()
		{
			GamePadManager pad = PadTests.NewPad();
			UserInterface ui = new UserInterface(0, 0, 640, 480);
			UIMenu main = Menu(3);
			UIMenu sub = Menu(3);
			// An element may be made active before the pad is assigned.
			ui.ActiveInputUIElement = sub;
			ui.GamePadManager = pad;

			// A press pending when an element becomes active does not reach it.
			PadTests.Frame(pad, Buttons.DPadDown);
			ui.ActiveInputUIElement = main;
			ui.Update(16);
			Assert.Equal(0, main.SelectedIndex);
			PadTests.Frame(pad, 0);

			// Pushing sub makes it the only element to take the next press.
			ui.PushActiveInputElement(sub);
			PadTests.Frame(pad, Buttons.DPadDown);
			ui.Update(16);
			Assert.Equal((0, 1), (main.SelectedIndex, sub.SelectedIndex));
			PadTests.Frame(pad, 0);

			// Pop returns main, which is active again, so the next press moves main and leaves sub
			// at 1.
			Assert.Same(main, ui.PopActiveInputElement());
			PadTests.Frame(pad, Buttons.DPadDown);
			ui.Update(16);
			Assert.Equal((1, 1), (main.SelectedIndex, sub.SelectedIndex));
		}

		[Fact]
		public void AClickGoesToTheVisibleChildUnderItNotToAHiddenOneAbove()
		{
			ListUIElement list = new ListUIElement();
			UIElement hidden = new UIElement();
			hidden.Visible = false;
			UIMenu shown = Menu(1);
			list.Children.Add(hidden);
			list.Children.Add(shown);
			// Both children share one 100 × 50 box at the origin, so the point (10, 10) lies in
			// both.
			foreach (UIElement child in list.Children)
				child.SetLayout(new UILayout(Vector2.Zero, 100, 50));
			MouseClickEventArgs click = new MouseClickEventArgs(new Vector2(10, 10));
			list.HandleMouseLeftButtonPressed(click);
			Assert.True(click.Handled);
		}

		[Fact]
		public void GameMenuASelectsTheHighlightedItemAndBCallsItsExitActionUsingUpThePress()
		{
			PinballGame game = GameHarness.Start();
			try
			{
				List<string> done = new List<string>();
				GameMenu menu = new GameMenu(new List<GameMenuObject>
				{
					new GameMenuObject { Name = "Play", SelectAction = () => done.Add("Play") },
					new GameMenuObject { Name = "Options", SelectAction = () => done.Add("Options") },
				}, 10, () => done.Add("Back"));
				GamePadManager pad = PadTests.NewPad();

				Press(menu, pad, Buttons.DPadDown);
				// With A held, the menu runs the highlighted Options action and empties
				// PressedButtons, so no other handler sees that press.
				PadTests.Frame(pad, Buttons.A);
				menu.HandleGamePadInput(pad);
				Assert.Empty(pad.PressedButtons);
				PadTests.Frame(pad, 0);
				Press(menu, pad, Buttons.B);
				// Play, the first item, never ran.
				Assert.Equal(new[] { "Options", "Back" }, done);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}
	}
}
