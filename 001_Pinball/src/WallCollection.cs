/*
 * Supplies the walls of a collection. Each wall gets a Hermite polygon model, and InitializeObject
 * styles it as extruded, textured red before the base setup, then sets its collision group and
 * friction.
 */
using Box2D.XNA;
using XNAGameEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    public class WallCollection : ListObjectCollection<DrawablePolygonBody, VectorModelInitializer>
    {
        public override ISceneObjectInitializer CreateInitializer()
        {
            return new VectorModelInitializer(new HermitePolygonVectorModel());
        }

        protected override void InitializeObject(VectorModelInitializer initializer, DrawablePolygonBody obj)
        {
            initializer.Model.RenderParameters.Color = Util.GetScaledColor(Color.Red, 0.6f);
            initializer.Model.RenderParameters.TextureName = "Concrete";
            initializer.Model.RenderParameters.TextureScaleFactor = 0.05f;
            initializer.Model.RenderParameters.HeightOffset = 0.0f;
            initializer.Model.RenderParameters.Extrusion = 4.1f;

            base.InitializeObject(initializer, obj);
            // Group 1000 and friction 0.1 are applied only after the base call returns.
            obj.SetCollisionGroup(1000);
            obj.SetFrictionCoefficient(0.1f);
        }
    }
}
