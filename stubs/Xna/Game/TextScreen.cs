// Stand-in for XNA Framework 3.1: the screen, as text. SpriteBatch.DrawString hands every string
// it draws to Add; after each Draw the loop calls EndFrame, which keeps the frame's strings in
// LastFrame and prints them on one line (joined by " | ") to standard output when they differ
// from the last line printed. Frames that draw no text print nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework
{
	internal static class TextScreen
	{
		internal const string Separator = " | ";

		private static readonly object sync = new object();
		private static List<string> current = new List<string>();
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

		internal static void Add(string text)
		{
			if (text == null)
				return;
			lock (sync)
			{
				current.Add(text);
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
			string line = null;
			lock (sync)
			{
				lastFrame = new List<string>(current).AsReadOnly();
				current.Clear();
				if (lastFrame.Count == 0)
					return;
				string[] parts = new string[lastFrame.Count];
				for (int i = 0; i < parts.Length; i++)
					parts[i] = lastFrame[i].Replace("\r", "").Replace('\n', ' ');
				string joined = string.Join(Separator, parts);
				if (joined == lastPrinted)
					return;
				lastPrinted = joined;
				line = joined;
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
	}
}
