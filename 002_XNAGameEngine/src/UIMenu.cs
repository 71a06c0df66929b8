/*
 * A vertical list with one selected child. Drawing puts a tinted rectangle behind the selection
 * before the stacked children are drawn. Gamepad input goes first to the selected child; then up
 * and down presses move the selection with wrap-around through SelectIndex, which reports each
 * move to the virtual SelectionChanged. Mouse clicks set the selection directly.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using static XNAGameEngine.GameEngine;
#endregion

namespace XNAGameEngine
{
    public class UIMenu : VerticalStack
    {
        #region DoHighlight
        bool doHighlight = true;
        public bool DoHighlight { get { return doHighlight; } set { doHighlight = value; } }
        #endregion

        #region HighlightTint
        Color highlightTint = new Color(1, 1, 0, 0.2f);
        public Color HighlightTint { get { return highlightTint; } set { highlightTint = value; } }
        #endregion

        #region SelectedIndex
        /// <summary>
        /// Must index an existing child while highlighting is drawn or gamepad input arrives. The
        /// setter does no range check and does not call SelectionChanged.
        /// </summary>
        protected int selectedIndex;
        public int SelectedIndex { get { return selectedIndex; } set { selectedIndex = value; } }
        #endregion

        #region DrawContents
        protected override void DrawContents(SpriteBatch spriteBatch)
        {
            if (doHighlight && children.Count > 0)
            {
                // The tint's stored alpha, 0.2 (51 of 255), times layout and element alpha. At
                // layout alpha 0.5 the highlight draws at 0.1.
                float newAlpha = highlightTint.A / 255f * ContentLayout.Alpha * alpha;
                UIElement curElement = children[selectedIndex];
                // Covers the child's content plus its padding on each side. An 80x20 child with
                // padding 4 and 2 gets an 88x24 rectangle placed 4 left of and 2 above its offset.
                spriteBatch.Draw(Engine.SingleWhitePixelTexture, curElement.ContentLayout.Offset - new Vector2(curElement.HorizontalPadding, curElement.VerticalPadding), 
                    new Rectangle(0,
                                  0,
                                  (int)(curElement.ContentLayout.Width + curElement.HorizontalPadding * 2),
                                  (int)(curElement.ContentLayout.Height + curElement.VerticalPadding * 2)), new Color(highlightTint, newAlpha), 0, Vector2.Zero,
                1, SpriteEffects.None, UserInterface.BackgroundDepth);
            }
            base.DrawContents(spriteBatch);
        }
        #endregion

        #region HandleGamePadInput
        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            children[selectedIndex].HandleGamePadInput(gamePadManager);

            // Each press this frame is applied in turn, so Down and Up together move and move
            // back, calling SelectionChanged twice.
            foreach (Buttons button in gamePadManager.PressedButtons)
            {
                switch (button)
                {
                    case Buttons.DPadDown:
                    case Buttons.LeftThumbstickDown:
                        SelectIndex(selectedIndex + 1);
                        break;
                    case Buttons.DPadUp:
                    case Buttons.LeftThumbstickUp:
                        SelectIndex(selectedIndex - 1);
                        break;
                }
            }
        }
        #endregion

        #region SelectIndex
        public void SelectIndex(int index)
        {
            // Wraps by one step only: Count becomes 0 and any negative becomes the last index,
            // while a larger index passes through unchanged.
            if (index == children.Count)
                index = 0;
            if (index < 0)
                index = children.Count - 1;

            // Called before the field changes, so an override can still read the old selection
            // through SelectedIndex.
            SelectionChanged(selectedIndex, index);
            selectedIndex = index;
        }
        #endregion

        #region SelectionChanged
        public virtual void SelectionChanged(int oldIndex, int newIndex)
        {

        }
        #endregion


        #region HandleMouseLeftButtonPressed
        public override void HandleMouseLeftButtonPressed(MouseClickEventArgs e)
        {
            UIElement selection = FindChildContainingPoint(e.Position);
            // This path sets the field directly, so SelectionChanged is not called for mouse
            // selection.
            selectedIndex = children.IndexOf(selection);
            e.Handled = true;
            base.HandleMouseLeftButtonPressed(e);
        }
        #endregion
    }
}
