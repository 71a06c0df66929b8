/*
 * Base for elements that hold one child inside four margins. The margins add to the child's size
 * when measuring and shrink and offset the child's rectangle when laying out. Input and drawing
 * pass straight through to the child. Subclasses such as Border set the protected margin fields.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace XNAGameEngine
{
    public class UIElementWrapper : UIElement
    {
        protected float leftWrapWidth;
        protected float rightWrapWidth;
        protected float topWrapHeight;
        protected float bottomWrapHeight;

        #region Child
        UIElement child;
        public UIElement Child { get { return child; } set { child = value; } }
        #endregion

        #region GetContentSize
        protected override void GetContentSize(out float width, out float height)
        {
            width = 0;
            height = 0;
            if (child != null)
                child.GetSize(out width, out height);
            // With no child the size is the margins alone, for example 4x4 for 2-pixel margins all
            // round.
            width += leftWrapWidth + rightWrapWidth;
            height += topWrapHeight + bottomWrapHeight;
        }
        #endregion

        #region UpdateContentLayout
        protected override void UpdateContentLayout()
        {
            // Insets the child by the margins and passes this element's alpha down. A 100x50
            // content area at (10,20) with 2-pixel margins gives the child 96x46 at (12,22).
            if (child != null)
                child.SetLayout(new UILayout(new Vector2(ContentLayout.Offset.X + leftWrapWidth, ContentLayout.Offset.Y + topWrapHeight),
                    ContentLayout.Width - (leftWrapWidth + rightWrapWidth), 
                    ContentLayout.Height - (topWrapHeight + bottomWrapHeight), alpha));
        }
        #endregion
        
        #region DrawContents
        protected override void DrawContents(SpriteBatch spriteBatch)
        {
            if (child != null)
                child.Draw(spriteBatch);
        }
        #endregion

        #region HandleMouseLeftButtonPressed
        public override void HandleMouseLeftButtonPressed(MouseClickEventArgs e)
        {
            if (child != null && child.Visible)
            {
                // Clicks outside the child's rectangle, such as on the margins, stop here.
                if (child.Layout.ContainsPoint(e.Position))
                    child.HandleMouseLeftButtonPressed(e);
                
            }
        }
        #endregion

        #region HandleGamePadInput
        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            if (child != null && child.Visible)
                child.HandleGamePadInput(gamePadManager);
        }
        #endregion
    }
}
