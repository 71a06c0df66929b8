using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
    /// <summary>
    /// Defines the bounding box of a Polygon
    /// </summary>
    public struct PolygonAABB
    {
        /// <summary>
        /// The minimum points of the polygon
        /// </summary>
        public Vector2 Min;
        
        /// <summary>
        /// The maximum points of the polygon
        /// </summary>
        public Vector2 Max;

        public float GetArea()
        {
            // A box whose Min exceeds Max gives a negative or wrong area.
            return (Max.X - Min.X) * (Max.Y - Min.Y);
        }
    }
}
