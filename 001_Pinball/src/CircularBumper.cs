/*
 * Round pop bumper whose Init assembles a stacked model and wires the bump callback to award
 * PinballScore.BumperBumped.
 */
using Microsoft.Xna.Framework;
using XNAGameEngine;
using Box2D.XNA;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    public class CircularBumper : Bumper
    {
        private static Color yellow = new Color(Util.GetScaledColor(Color.Yellow, 0.9f), 0.7f);
        /// <summary>
        /// Only the bottom circle of radius 6 collides; the white post and the two rings raised to
        /// heights 5 and 5.2 are visual only. BumpAction is set here, so a bump that happens before
        /// Init runs adds no score.
        /// </summary>
        public override void Init()
        {
            CompositeModel parts = new CompositeModel();
            parts.Components.Add(new CircleModel(6, new SceneModelParameters() { Color = yellow, Extrusion = 1, IsCollisionEnabled = true }));
            parts.Components.Add(new CircleModel(3.5f, new SceneModelParameters() { Color = Util.GetScaledColor(Color.White, 0.8f), Extrusion = 4, HeightOffset = 1, IsCollisionEnabled = false }));
            parts.Components.Add(new CircleModel(8, new SceneModelParameters() { Color = yellow, Extrusion = 0.2f, HeightOffset = 5, IsCollisionEnabled = false }));
            parts.Components.Add(new CircleModel(6, new SceneModelParameters() { Color = yellow, Extrusion = 0.5f, HeightOffset = 5.2f, IsCollisionEnabled = false }));
            base.Init(parts, 0, true);
            BumpAction = delegate
            {
                PinballGame.Instance.AddScore(PinballScore.BumperBumped);
            };
        }
    }
}
