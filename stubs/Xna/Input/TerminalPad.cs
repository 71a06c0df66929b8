// Stand-in for XNA Framework 3.1: the terminal as player One's pad. Game.Run starts one
// background thread that reads keys (Console.ReadKey in a terminal, characters when standard
// input is redirected) and presses the mapped button on VirtualPad for 150 ms; a repeated key
// extends the hold. It never throws and stops at the end of input.
// Keys: Enter = Start, Space = A, b = B, x = X, y = Y, Backspace = Back,
// i/k/j/l and arrow keys = D-pad up/down/left/right, z = left trigger, / = right trigger,
// q = left shoulder, p = right shoulder.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
	internal static class TerminalPad
	{
		private static int started;

		// Starts the reader once per process.
		internal static void Start()
		{
			if (Interlocked.Exchange(ref started, 1) == 1)
				return;
			Thread thread = new Thread(ReadLoop);
			thread.IsBackground = true;
			thread.Name = "Terminal pad";
			thread.Start();
		}

		private static void ReadLoop()
		{
			try
			{
				bool redirected = true;
				try
				{
					redirected = Console.IsInputRedirected;
				}
				catch (Exception)
				{
				}
				if (!redirected && ReadKeys())
					return;
				ReadCharacters();
			}
			catch (Exception)
			{
				// Input went away: the pad just stops.
			}
		}

		// Reads keys from a terminal; false when there is no usable console (then characters are read).
		private static bool ReadKeys()
		{
			while (true)
			{
				ConsoleKeyInfo key;
				try
				{
					key = Console.ReadKey(true);
				}
				catch (InvalidOperationException)
				{
					return false;
				}
				Buttons? button = Map(key);
				if (button.HasValue)
					VirtualPad.Press(button.Value);
			}
		}

		private static void ReadCharacters()
		{
			while (true)
			{
				int c = Console.In.Read();
				if (c < 0)
					return;
				Buttons? button = Map((char)c);
				if (button.HasValue)
					VirtualPad.Press(button.Value);
			}
		}

		internal static Buttons? Map(ConsoleKeyInfo key)
		{
			switch (key.Key)
			{
				case ConsoleKey.Enter: return Buttons.Start;
				case ConsoleKey.Spacebar: return Buttons.A;
				case ConsoleKey.Backspace: return Buttons.Back;
				case ConsoleKey.UpArrow: return Buttons.DPadUp;
				case ConsoleKey.DownArrow: return Buttons.DPadDown;
				case ConsoleKey.LeftArrow: return Buttons.DPadLeft;
				case ConsoleKey.RightArrow: return Buttons.DPadRight;
			}
			return Map(key.KeyChar);
		}

		internal static Buttons? Map(char c)
		{
			switch (char.ToLowerInvariant(c))
			{
				case '\r':
				case '\n': return Buttons.Start;
				case ' ': return Buttons.A;
				case 'b': return Buttons.B;
				case 'x': return Buttons.X;
				case 'y': return Buttons.Y;
				case '\b':
				case (char)127: return Buttons.Back;
				case 'i': return Buttons.DPadUp;
				case 'k': return Buttons.DPadDown;
				case 'j': return Buttons.DPadLeft;
				case 'l': return Buttons.DPadRight;
				case 'z': return Buttons.LeftTrigger;
				case '/': return Buttons.RightTrigger;
				case 'q': return Buttons.LeftShoulder;
				case 'p': return Buttons.RightShoulder;
			}
			return null;
		}
	}
}
