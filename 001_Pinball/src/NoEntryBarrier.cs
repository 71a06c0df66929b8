/*
 * Places a fixed wall with a no-entry sign at a given centre and angle. The model has a grey
 * collidable bar 0.4 wide and radius*2 long, raised 1.5, and a thin panel that shows the NoEntry
 * texture. The panel is 4 long and 4 tall, shifted 0.4 along -x, and has no collision. Rotation
 * and Position are applied after Init, so both parts turn and move as one body.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XNAGameEngine;
using Box2D.XNA;

namespace Pinball
{
    public class NoEntryBarrier : DrawablePolygonBody
    {
        /// <summary>
        /// Loaded once, when the class is first used, and shared by every barrier.
        /// </summary>
        private static Texture2D noEntryTexture = GameEngine.Engine.LoadTexture("NoEntry");

        public NoEntryBarrier(Vector2 center, float radius, float angle)
        {
            CompositeModel model = new CompositeModel();

            model.Components.Add(new PolygonVectorModel(
                    Util.GenerateRectangleVertices(0.4f, radius * 2),
                    new SceneModelParameters
                    {
                        Color = new Color(0.4f, 0.4f, 0.4f),
                        Extrusion = 0.5f,
                        HeightOffset = 1.5f
                    }));

            model.Components.Add(new PolygonVectorModel(
                    Util.GenerateRectangleVertices(0.01f, 4, new Vector2(-0.4f, 0)),
                    new SceneModelParameters
                    {
                        Color = Util.GetScaledColor(Color.White, 0.9f),
                        Texture = noEntryTexture,
                        TextureName = "NoEntry",
                        Extrusion = 4,
                        HeightOffset = 0,
                        TextureScaleFactor = -1,
                        IsCollisionEnabled = false,
                    }));
                        
            this.Init(model, 0f, true);

            Rotation = angle;
            Position = center;
        }
    }
}
