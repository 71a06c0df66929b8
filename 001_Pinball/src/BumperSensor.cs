/*
 * Invisible, red-tinted, collision-enabled sensor polygon built from the given points;
 * TriangleBumper reads its CollisionCount to gate its kick.
 */
using Microsoft.Xna.Framework;
using Box2D.XNA;
using XNAGameEngine;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    public class BumperSensor : DrawablePolygonBody
    {

        public BumperSensor(Vector2[] points)
            : base(new PolygonVectorModel(points, new SceneModelParameters() { Color = Color.Red, IsCollisionEnabled = true, IsSensor = true, IsVisible = false }), 0, true)
        {
        }

    }
}
