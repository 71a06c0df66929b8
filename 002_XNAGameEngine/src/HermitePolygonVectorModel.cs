/*
 * Smooths a polygon model by passing its raw polygon points through Util.HermiteInterpolate, with
 * argument 10 for the drawn outline and 7 for the physics outline; the array methods copy the
 * interpolated sequences.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
    public class HermitePolygonVectorModel : PolygonVectorModel
    {
        public override IEnumerable<Vector2> GetVertices()
        {
            // Calling base.GetVertexArray reads the plain polygon points; this class's own
            // GetVertexArray calls GetVertices, so using it here would recurse forever.
            return Util.HermiteInterpolate(base.GetVertexArray(), 10);
        }

        public override Vector2[] GetVertexArray()
        {
            List<Vector2> vectorList = new List<Vector2>(GetVertices());
            return vectorList.ToArray();
        }

        public override IEnumerable<Vector2> GetPhysicsVertices()
        {
            return Util.HermiteInterpolate(base.GetVertexArray(), 7);
        }

        public override Vector2[] GetPhysicsVertexArray()
        {
            List<Vector2> vectorList = new List<Vector2>(GetPhysicsVertices());
            return vectorList.ToArray();
        }
    }
}
