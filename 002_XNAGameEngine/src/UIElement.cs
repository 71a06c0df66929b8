/*
 * A parent calls SetLayout with the area it grants. DoLayout then fits contentLayout inside that
 * area using the element's fixed width and height, its padding and its alignment, and calls
 * UpdateContentLayout so subclasses can place their children inside it. GetSize reports the size a
 * parent should plan for. Draw paints an optional background over the content area plus padding,
 * then calls DrawContents. Hidden elements skip both layout and drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace XNAGameEngine
{
	/// <summary>
	/// All graphical user interface elements implement this class. It supports
	/// basic background drawing, resizing, alignment, padding etc. In order
	/// to make a new kind of UI element, extend this class and override the methods
	/// that require it.
	/// </summary>
	public class UIElement
	{
		protected float alpha = 1;
		protected Color backgroundColor = Color.TransparentBlack;
		/// <summary>
		/// layout is the whole area granted by the parent; contentLayout is the inner area left
		/// after padding and alignment.
		/// </summary>
		private UILayout layout = new UILayout(Vector2.Zero, 0, 0, 1);
		protected UILayout contentLayout = new UILayout(Vector2.Zero, 0, 0, 1);
		protected EHorizontalAlignment horizontalAlignment;
		protected EVerticalAlignment verticalAlignment;
		protected float horizontalPadding;
		protected float verticalPadding;
		/// <summary>
		/// Zero means no fixed size; a nonzero value overrides the measured content size.
		/// </summary>
		protected float width;
		protected float height;
		protected bool visible = true;
		protected object tag;
		
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
		
		public float Width
		{
			get { return width; }
			set { width = value; }
		}

		public float Height
		{
			get { return height; }
			set { height = value; }
		}

		public EHorizontalAlignment HorizontalAlignment
		{
			get { return horizontalAlignment; }
			set { horizontalAlignment = value; }
		}

		public EVerticalAlignment VerticalAlignment
		{
			get { return verticalAlignment; }
			set { verticalAlignment = value; }
		}

		public float HorizontalPadding
		{
			get { return horizontalPadding; }
			set { horizontalPadding = value; }
		}

		public float VerticalPadding
		{
			get { return verticalPadding; }
			set { verticalPadding = value; }
		}
		
		public float Alpha
		{
			get { return alpha; }
			set { alpha = value; }
		}

		public Color BackgroundColor
		{
			get { return backgroundColor; }
			set { backgroundColor = value; }
		}

		public UILayout Layout
		{
			get { return layout; }
		}

		public UILayout ContentLayout
		{
			get { return contentLayout; }
		}
		
		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}
		
		public void SetLayout(UILayout layout)
		{
			this.layout = layout;
			
			// DoLayout returns true when width or height is not fixed, and it then runs a second
			// time, repeating the measuring and the child layout pass.
			if(DoLayout())
				DoLayout();
		}

		private bool DoLayout()
		{
			if(!visible)
				return false;
			
			contentLayout.Alpha = layout.Alpha;
			// The measured content size comes first; fixed sizes then replace it, and a measured
			// size of zero falls back to the granted area minus padding.
			GetContentSize(out contentLayout.Width, out contentLayout.Height);

			bool needRelayout = false;

			if(width != 0 && height != 0)
			{
				needRelayout = false;
			}
			else
				needRelayout = true;

			// A fixed width of 200 with padding 10 gives a content width of 180.
			if (width != 0)
				contentLayout.Width = width - (horizontalPadding * 2);
			if (height != 0)
				contentLayout.Height = height - (verticalPadding * 2);
			
			// Nothing measured, a granted width of 300 and padding 10 give a content width of 280.
			if (contentLayout.Width == 0)
				contentLayout.Width = layout.Width - (horizontalPadding * 2);
			if (contentLayout.Height == 0)
				contentLayout.Height = layout.Height - (verticalPadding * 2);

			switch (horizontalAlignment)
			{
				case EHorizontalAlignment.Left:
					contentLayout.Offset.X = layout.Offset.X + horizontalPadding;
					break;
				case EHorizontalAlignment.Right:
					// With offset 0, granted width 300, padding 10 and content width 100, the
					// content starts at x = 190.
					contentLayout.Offset.X = layout.Offset.X + layout.Width - horizontalPadding - contentLayout.Width;
					break;
				case EHorizontalAlignment.Center:
					// The padding is added and then taken away again, so centering ignores it:
					// offset 0, width 300 and content 100 give x = 100.
					contentLayout.Offset.X = layout.Offset.X + horizontalPadding + (layout.Width / 2) - (contentLayout.Width / 2) - horizontalPadding;
					break;
				case EHorizontalAlignment.Stretch:
					contentLayout.Offset.X = layout.Offset.X + horizontalPadding;
					// Stretch discards the measured or fixed width and fills the granted width
					// minus padding.
					contentLayout.Width = layout.Width - horizontalPadding * 2;
					break;
			}

			switch (verticalAlignment)
			{
				case EVerticalAlignment.Top:
					contentLayout.Offset.Y = layout.Offset.Y + verticalPadding;
					break;
				case EVerticalAlignment.Bottom:
					contentLayout.Offset.Y = layout.Offset.Y + layout.Height - verticalPadding - contentLayout.Height;
					break;
				case EVerticalAlignment.Center:
					contentLayout.Offset.Y =  layout.Offset.Y + verticalPadding + (layout.Height / 2) - (contentLayout.Height / 2) - verticalPadding;
					break;
				case EVerticalAlignment.Stretch:
					contentLayout.Offset.Y = layout.Offset.Y + verticalPadding;
					contentLayout.Height = layout.Height - verticalPadding * 2;
					break;
			}
			
			// Children are laid out only after this element's content area is final.
			UpdateContentLayout();
			
			return needRelayout;
		}
		
		/// <summary>
		/// Draws the UI element (and any child UI elements) to the spriteBatch.
		/// </summary>
		/// <param name="spriteBatch"></param>
		public void Draw(SpriteBatch spriteBatch)
		{
			if(!visible)
				return;
			
			// TransparentBlack, the default, means no background is drawn.
			if (backgroundColor != Color.TransparentBlack)
			{
				// The single white pixel is tinted with the background color; at scale 1, the
				// source rectangle's size sets the drawn size, which is the content area grown by
				// the padding on each side.
				spriteBatch.Draw(GameEngine.Engine.SingleWhitePixelTexture, contentLayout.Offset - new Vector2(horizontalPadding, verticalPadding),
					new Rectangle(0, 0, (int)(contentLayout.Width + horizontalPadding * 2), (int)(contentLayout.Height + verticalPadding * 2)), backgroundColor, 0, Vector2.Zero, 1, SpriteEffects.None, UserInterface.BackgroundDepth);
			}

			DrawContents(spriteBatch);
		}
		
		/// <summary>
		/// Returns the width and height of this UI element, including padding.
		/// Extend this method to add support for custom UI elements.
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public void GetSize(out float width, out float height)
		{
			// With content 50×20, padding 5 and no fixed size, the result is 60×30; with a fixed
			// width of 100, the width is 100 whatever the padding.
			GetContentSize(out width, out height);

			if (this.width != 0)
				width = this.width;
			else
				width += horizontalPadding * 2;

			if (this.height != 0)
				height = this.height;
			else
				height += verticalPadding * 2;
		}

		protected virtual void UpdateContentLayout()
		{
		}

		/// <summary>
		/// Returns the width and height of the contents of this UI element.
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		protected virtual void GetContentSize(out float width, out float height)
		{
			// A leaf measures as 0×0, so DoLayout gives it the whole granted area minus padding.
			width = 0;
			height = 0;
		}

		protected virtual void DrawContents(SpriteBatch spriteBatch)
		{
		}

		public virtual void HandleGamePadInput(GamePadManager gamePadManager)
		{
		}
		
		public virtual void HandleMouseLeftButtonPressed(MouseClickEventArgs e)
		{
		}
	}
}
