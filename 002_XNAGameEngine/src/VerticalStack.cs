/*
 * Lays out its children top to bottom. Its content height is the sum of the children's heights and
 * its width is the widest child's. Any leftover height in the content area is shared equally among
 * the children.
 */
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
	public class VerticalStack : ListUIElement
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
				if (iwidth > width)
					width = iwidth;
				height += iheight;
			}
		}

		protected override void UpdateContentLayout()
		{
			float fcHeight = 0;

			float iitemWidth;
			float iitemHeight;

			foreach (UIElement item in children)
			{
				item.GetSize(out iitemWidth, out iitemHeight);
				fcHeight += iitemHeight;
			}

			// With a content height of 200 and children 30 and 50 tall, the total is 80 and each
			// child gets 60 more, giving heights 90 and 110 at y offsets 0 and 90.
			float fdivHeight = (ContentLayout.Height - fcHeight) / children.Count;

			float fheightSofar = 0;

			foreach (UIElement item in children)
			{
				item.GetSize(out iitemWidth, out iitemHeight);
				// Every child gets the full content width, and its alpha is multiplied by the
				// stack's.
				item.SetLayout(new UILayout(new Vector2(ContentLayout.Offset.X, ContentLayout.Offset.Y + fheightSofar),
					ContentLayout.Width, iitemHeight + fdivHeight, ContentLayout.Alpha * alpha));
				fheightSofar += iitemHeight + fdivHeight;
			}
		}
	}
}
