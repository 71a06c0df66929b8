/*
 * A container that puts every child on the same area. Its content size is the widest child's width
 * and the tallest child's height. Each child is given the whole content area, with its alpha
 * multiplied by the dock's. A new Dock stretches to fill its parent.
 */
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
	public class Dock: ListUIElement
	{
		public Dock()
		{
			this.HorizontalAlignment = EHorizontalAlignment.Stretch;
			this.VerticalAlignment = EVerticalAlignment.Stretch;
		}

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

				if (iwidth > width)
					width = iwidth;
			}
		}

		protected override void UpdateContentLayout()
		{
			foreach (UIElement item in children)
			{
				item.SetLayout(new UILayout(ContentLayout.Offset, ContentLayout.Width, ContentLayout.Height, ContentLayout.Alpha * alpha));
			}
		}
	}
}
