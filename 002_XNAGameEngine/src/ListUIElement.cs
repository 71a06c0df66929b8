using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace XNAGameEngine
{
	public class ListUIElement : UIElement
	{
		protected List<UIElement> children = new List<UIElement>();

		public List<UIElement> Children
		{
			get { return children; }
		}

		protected override void DrawContents(SpriteBatch spriteBatch)
		{
			foreach (UIElement element in children)
				element.Draw(spriteBatch);
		}

		public override void HandleMouseLeftButtonPressed(MouseClickEventArgs e)
		{
			// The first visible child whose layout holds the point gets the click; overlapping
			// children later in the list never get it.
			UIElement child = FindChildContainingPoint(e.Position);
			
			if(child != null && child.Visible)
				child.HandleMouseLeftButtonPressed(e);
		}

		public override void HandleGamePadInput(GamePadManager gamePadManager)
		{
			// A handler may change the children while they are looped over; the
			// InvalidOperationException it causes ends this round of input quietly.
			try
			{
				foreach (UIElement child in children)
					if (child.Visible)
						child.HandleGamePadInput(gamePadManager);
			}
			catch (System.InvalidOperationException)
			{
			}
		}
		
		/// <summary>
		/// Returns the child of this UI element that is at the given point.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		protected UIElement FindChildContainingPoint(Vector2 point)
		{
			foreach (UIElement child in children)
				if (child.Visible && child.Layout.ContainsPoint(point))
					return child;

			return null;
		}
	}
}
