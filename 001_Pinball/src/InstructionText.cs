/*
 * Shows a scoring summary on a textured rectangle on the table. The constructor builds a black 21
 * by 11 backing quad with a 20 by 10 textured quad just above it. RenderMainText or
 * RenderMultiballText then redraws the shared texture with the matching summary.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    public class InstructionText : DrawablePolygonBody
    {
        #region Private Data
        private const string mainText =
@"
                                  Scoring Summary

- Shoot Tiki Masks to light left ramp for Multi-Ball
- Light A-V-A-T-A-R to enable right dock
  (20,000 pts / Extra Ball / Jackpot)
- Shoot left ramp to enable the top dock for 10,000 pts
  (lasts 10 seconds)
- Light all entry lanes to advance bonus multiplier


";

        private const string multiballText =
@"
                                   Scoring Summary

- Shoot Tiki Masks to light left ramp (30 extra seconds)
- Light A-V-A-T-A-R to enable right dock (20,000 pts)
- Shoot left ramp to enable the top dock for 10,000 pts
  (lasts 10 seconds)
- Light all entry lanes to advance bonus multiplier


";

        private const int texHeight = 256;
        private TextTextureRenderer textureRenderer;
        #endregion

        public InstructionText()
        {
            // Texture width is 256 * 20 / 10 = 512, matching the 2:1 shape of the 20 by 10 quad so
            // the text is not stretched.
            textureRenderer = new TextTextureRenderer((int)(texHeight * 20.0f / 10.0f), texHeight);
            // The texture stays blank until one of the Render methods is called.
            textureRenderer.RenderText("", GameEngine.Engine.StandardFont, texHeight, Color.Black, Color.White, null, Color.White);

            CompositeModel model = new CompositeModel();
            // The backing quad is one unit larger in each dimension, leaving a half-unit black
            // border on every side.
            model.Components.Add(new PolygonVectorModel(Util.GenerateRectangleVertices(20.0f + 1, 10.0f + 1), 
                                                        new SceneModelParameters() { Color = Color.Black, IsCollisionEnabled = false}));
            // HeightOffset 0.1 lifts the textured quad above the black backing so it is not hidden
            // by it.
            model.Components.Add(new PolygonVectorModel(Util.GenerateRectangleVertices(20.0f, 10.0f),
                                                        new SceneModelParameters() { Texture = textureRenderer.GetTexture(), TextureName = "InfoTextTexture", Color = Util.GetScaledColor(Color.White, 0.8f), IsCollisionEnabled = false, HeightOffset = 0.1f }));
            Init(model, 4.2f, true);
        }

        public void RenderMainText()
        {
            RenderText(mainText);
        }

        public void RenderMultiballText()
        {
            RenderText(multiballText);
        }

        private void RenderText(string text)
        {
            textureRenderer.RenderText(text, GameEngine.Engine.StandardFont, texHeight, Color.Black, Color.White, null, Color.White);
        }
    }
}
