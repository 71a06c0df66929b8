// Stand-in for XNA Framework 3.1: a sprite font (plain; no glyphs). MeasureString gives a plausible
// size: each character is about half a line wide (plus Spacing), each line LineSpacing high.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	public sealed class SpriteFont
	{
		// Line height of a blank font.
		internal const int BlankLineSpacing = 24;

		// Blank placeholder for ContentManager.
		internal SpriteFont()
		{
			LineSpacing = BlankLineSpacing;
			Spacing = 0f;
		}

		public int LineSpacing { get; set; }

		public float Spacing { get; set; }

		public Vector2 MeasureString(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			return Measure(text);
		}

		// Widest line by number of lines. Never zero high, so callers may divide by Y.
		private Vector2 Measure(string text)
		{
			float charWidth = LineSpacing * 0.5f + Spacing;
			if (charWidth < 1f)
				charWidth = 1f;
			int lines = 1;
			int lineLength = 0;
			int longest = 0;
			foreach (char c in text)
			{
				if (c == '\r')
					continue;
				if (c == '\n')
				{
					lines++;
					lineLength = 0;
					continue;
				}
				lineLength++;
				if (lineLength > longest)
					longest = lineLength;
			}
			float height = Math.Max(1, LineSpacing) * lines;
			return new Vector2(longest * charWidth, height);
		}
	}
}
