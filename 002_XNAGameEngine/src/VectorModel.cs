/*
 * Gives vector models a control-point list, empty by default, and measures a point's distance as
 * the smallest distance to that list's segments.
 */
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
    public class VectorModel : SceneModel
    {
        public virtual PointList GetControlPoints()
        {
            return new PointList();
        }

        public virtual float GetDistance(ref Vector2 point)
        {
            return GetControlPoints().GetMinSegmentDistance(ref point);
        }
    }
}
