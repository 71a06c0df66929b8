/*
 * Lays out its children left to right. Its content width is the sum of the children's widths and
 * its height is the tallest child's. Any leftover width in the content area is shared equally
 * among the children.
 */
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
	public class HorizontalStack : ListUIElement
	{
		protected override void GetContentSize(out float width, out float height)
		{
			width = 0;
			height = 0;

			float iwidth;
			float iheight;

			foreach (UIElement item in children)
			{
				item.GetSize(out iwidth, out iheight);
				if (iheight > height)
					height = iheight;
				width += iwidth;
			}
		}

		protected override void UpdateContentLayout()
		{
			float fcWidth = 0;

			float iitemWidth;
			float iitemHeight;

			foreach (UIElement item in children)
			{
				item.GetSize(out iitemWidth, out iitemHeight);
				fcWidth += iitemWidth;
			}

			// With a content width of 300 and children 50, 70 and 60 wide, the total is 180 and
			// each child gets 40 more, giving widths 90, 110 and 100 at x offsets 0, 90 and 200. A
			// negative remainder shrinks every child.
			float fdivWidth = (ContentLayout.Width - fcWidth) / children.Count;

			float fwidthSofar = 0;

			foreach (UIElement item in children)
			{
				item.GetSize(out iitemWidth, out iitemHeight);
				// Every child gets the full content height.
				item.SetLayout(new UILayout(new Vector2(ContentLayout.Offset.X + fwidthSofar, ContentLayout.Offset.Y),
					iitemWidth + fdivWidth, ContentLayout.Height, ContentLayout.Alpha * alpha));
				fwidthSofar += iitemWidth + fdivWidth;
			}
		}
	}
}
