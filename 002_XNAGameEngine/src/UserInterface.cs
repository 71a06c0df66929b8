/*
 * The top-level owner of a UI tree: it holds the root element, the screen rectangle the tree
 * fills, and the element that receives gamepad input. Layout is deferred: setting RootUIElement or
 * NeedLayoutUpdate makes the next Draw lay out the whole tree over that rectangle before drawing
 * it. Update passes gamepad state only to the active element, and Push and Pop keep a stack of
 * earlier active elements to return to.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
	public class UserInterface
	{
		/// <summary>
		/// Layer depths passed to SpriteBatch; UIElement draws its background at BackgroundDepth.
		/// </summary>
		public const float BackgroundDepth = 0.6f;
		public const float MidgroundDepth = 0.5f;
		public const float ForegroundDepth = 0.4f;

		private UIElement rootUIElement;
		private UIElement activeInputUIElement;
		private Stack<UIElement> stackedActiveInputElements = new Stack<UIElement>();
		private GamePadManager gamePadManager;
		private float offsetX;
		private float offsetY;
		private float width;
		private float height;
		private bool needLayoutUpdate;
		
		public UIElement RootUIElement
		{
			get { return rootUIElement; }
			set
			{
				rootUIElement = value;
				needLayoutUpdate = true;
			}
		}

		public UIElement ActiveInputUIElement
		{
			get { return activeInputUIElement; }
			set
			{
				activeInputUIElement = value;
				if (gamePadManager != null)
				{
					// Pending button events are dropped, so presses and releases gathered before
					// the switch are not handled by the newly active element.
					gamePadManager.PressedButtons.Clear();
					gamePadManager.ReleasedButtons.Clear();
				}
			}
		}
		
		public GamePadManager GamePadManager
		{
			get { return gamePadManager; }
			set { gamePadManager = value; }
		}

		public bool NeedLayoutUpdate
		{
			get { return needLayoutUpdate; }
			set { needLayoutUpdate = value; }
		}
		
		public UserInterface(float offsetX, float offsetY, float width, float height)
		{
			this.offsetX = offsetX;
			this.offsetY = offsetY;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Routes a left click to the root, which hands it down its tree.
		/// </summary>
		private void LeftButton_Pressed(object o, MouseClickEventArgs e)
		{
			if (rootUIElement != null)
				rootUIElement.HandleMouseLeftButtonPressed(e);
		}
				
		private void UpdateLayout()
		{
			if (rootUIElement != null)
				rootUIElement.SetLayout(new UILayout(new Vector2(offsetX, offsetY), width, height));

			needLayoutUpdate = false;
		}

		public void Update(float msElapsed)
		{
			if(gamePadManager != null && activeInputUIElement != null)
				activeInputUIElement.HandleGamePadInput(gamePadManager);
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			if (needLayoutUpdate)
				UpdateLayout();

			if (rootUIElement != null)
				rootUIElement.Draw(spriteBatch);
		}

		public void PushActiveInputElement(UIElement element)
		{
			stackedActiveInputElements.Push(activeInputUIElement);
			// Unlike the ActiveInputUIElement setter, pushing leaves pending gamepad buttons in
			// place. If no element was active, a null is pushed and is restored on Pop.
			activeInputUIElement = element;
		}

		public UIElement PopActiveInputElement()
		{
			// Stack.Pop throws InvalidOperationException when nothing has been pushed.
			activeInputUIElement = stackedActiveInputElements.Pop();

			return activeInputUIElement;
		}
	}
}
