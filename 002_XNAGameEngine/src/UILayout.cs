/*
 * An area of the screen: its top-left offset, its size, and an alpha that containers multiply down
 * into their children. ContainsPoint includes the edges, so a point at Offset.X + Width counts as
 * inside.
 */
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
	public struct UILayout
	{
		public Vector2 Offset;
		public float Width;
		public float Height;
		public float Alpha;

		public UILayout(Vector2 offset, float width, float height)
			: this(offset, width, height, 1)
		{
		}

		public UILayout(Vector2 offset, float width, float height, float alpha)
		{
			Offset = offset;
			Width = width;
			Height = height;
			Alpha = alpha;
		}		

		public bool ContainsPoint(Vector2 point)
		{
			return (point.X >= Offset.X && point.X <= Offset.X + Width
				&& point.Y >= Offset.Y && point.Y <= Offset.Y + Height);
		}
	}

}
