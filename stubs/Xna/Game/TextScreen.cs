// Stand-in for XNA Framework 3.1: the screen, as text. SpriteBatch hands every string it draws to
// Add and every plain colour fill to AddFill; after each Draw the loop calls EndFrame, which keeps
// the frame's strings in LastFrame and prints them on one line (joined by " | ") to standard
// output when they differ from the last line printed. A text the screen shows as selected is
// printed as "> text <": one drawn over a highlight bar, or one whose colour stands out in its
// list. A frame that draws no text prints one empty line, unless the last line printed was empty.
// PrintLine prints a line of the stand-in's own (the Guide's).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	internal static class TextScreen
	{
		internal const string Separator = " | ";

		private static readonly object sync = new object();
		private static List<Drawn> current = new List<Drawn>();
		private static IList<string> lastFrame = new List<string>().AsReadOnly();
		private static string lastPrinted;

		// Where lines go; tests may swap in a StringWriter. Null means Console.Out.
		internal static TextWriter Output;

		// The strings drawn during the last completed frame, in draw order.
		internal static IList<string> LastFrame
		{
			get { lock (sync) { return lastFrame; } }
		}

		// The last line printed (null before the first).
		internal static string LastPrinted
		{
			get { lock (sync) { return lastPrinted; } }
		}

		// A text drawn with its top-left corner at position, covering size.
		internal static void Add(string text, Vector2 position, Vector2 size, Color color)
		{
			lock (sync)
			{
				current.Add(new Drawn { Text = text, Position = position, Size = size, Color = color });
			}
		}

		// A plain colour fill drawn with its top-left corner at position, covering size.
		internal static void AddFill(Vector2 position, Vector2 size)
		{
			lock (sync)
			{
				current.Add(new Drawn { Position = position, Size = size });
			}
		}

		// Called by the loop before a frame's Update.
		internal static void BeginFrame()
		{
			lock (sync)
			{
				current.Clear();
			}
		}

		// Called by the loop after a frame's Draw.
		internal static void EndFrame()
		{
			lock (sync)
			{
				List<Drawn> texts = current.FindAll(d => d.Text != null);
				List<string> frame = new List<string>();
				List<string> parts = new List<string>();
				foreach (Drawn text in texts)
				{
					frame.Add(text.Text);
					string part = text.Text.Replace("\r", "").Replace('\n', ' ');
					parts.Add(OverBar(text, texts) || StandsOut(text, texts) ? "> " + part + " <" : part);
				}
				lastFrame = frame.AsReadOnly();
				current.Clear();
				if (frame.Count == 0 && string.IsNullOrEmpty(lastPrinted))
					return;
				string joined = string.Join(Separator, parts);
				if (joined != lastPrinted)
					PrintLine(joined);
			}
		}

		// Over a highlight bar: a fill drawn before the text covers its centre, is at most two of its
		// lines high, and has other text above or below it (a list; a lone strip behind a status
		// line is no highlight).
		private static bool OverBar(Drawn text, List<Drawn> texts)
		{
			foreach (Drawn fill in current)
			{
				if (fill == text)
					return false;
				if (fill.Text == null && fill.Size.Y <= text.Size.Y * 2 &&
					InColumns(fill, text) && InRows(fill, text) &&
					texts.Exists(other => InColumns(fill, other) && !InRows(fill, other)))
					return true;
			}
			return false;
		}

		// Whether the text's centre lies between the area's left and right edges.
		private static bool InColumns(Drawn area, Drawn text)
		{
			float centre = text.Position.X + text.Size.X * 0.5f;
			return centre >= area.Position.X && centre <= area.Position.X + area.Size.X;
		}

		// Whether the text's centre lies between the area's top and bottom edges.
		private static bool InRows(Drawn area, Drawn text)
		{
			float centre = text.Position.Y + text.Size.Y * 0.5f;
			return centre >= area.Position.Y && centre <= area.Position.Y + area.Size.Y;
		}

		// Stands out in its list: three or more texts share its left edge, and all the others
		// have one colour that is not its own (alpha aside, since lists fade as one).
		private static bool StandsOut(Drawn text, List<Drawn> texts)
		{
			List<Drawn> list = texts.FindAll(d => Math.Abs(d.Position.X - text.Position.X) < 0.5f);
			if (list.Count < 3 || !list.TrueForAll(d => d == text || !SameColour(d, text)))
				return false;
			Drawn other = list.Find(d => d != text);
			return list.TrueForAll(d => d == text || SameColour(d, other));
		}

		private static bool SameColour(Drawn a, Drawn b)
		{
			return a.Color.R == b.Color.R && a.Color.G == b.Color.G && a.Color.B == b.Color.B;
		}

		// Prints a line and remembers it as the last line printed.
		internal static void PrintLine(string line)
		{
			lock (sync)
			{
				lastPrinted = line;
			}
			try
			{
				TextWriter writer = Output ?? Console.Out;
				writer.WriteLine(line);
				writer.Flush();
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		// Forgets the frames seen so far (for tests).
		internal static void Reset()
		{
			lock (sync)
			{
				current.Clear();
				lastFrame = new List<string>().AsReadOnly();
				lastPrinted = null;
			}
		}

		// A text (Text set) or a plain colour fill (Text null) drawn during the frame.
		private sealed class Drawn
		{
			internal string Text;
			internal Vector2 Position;
			internal Vector2 Size;
			internal Color Color;
		}
	}
}
