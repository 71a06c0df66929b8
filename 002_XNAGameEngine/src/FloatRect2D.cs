/*
 * An axis-aligned rectangle given by its Min and Max corners, with a midpoint and tests for
 * containing a point and for overlap. The tests assume Min is not greater than Max on either axis.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace XNAGameEngine
{
    public struct FloatRect2D
    {
        public Vector2 Min, Max;

        public FloatRect2D(Vector2 min, Vector2 max)
        {
            this.Min = min;
            this.Max = max;
        }

        public Vector2 MidPoint
        {
            get
            {
                return (Min + Max) / 2;
            }
        }

        /// <summary>
        /// Edges count as inside, so a point exactly on Max.X returns true.
        /// </summary>
        public bool ContainsPoint(ref Vector2 point)
        {
            if (point.X < Min.X) return false;
            if (point.X > Max.X) return false;
            if (point.Y < Min.Y) return false;
            if (point.Y > Max.Y) return false;
            return true;
        }

        /// <summary>
        /// Edges do not count here, so rectangles that only share an edge do not intersect, for
        /// example when this Max.X is 5 and other.Min.X is 5.
        /// </summary>
        public bool Intersects(ref FloatRect2D other)
        {
            if (this.Min.X >= other.Max.X) return false;
            if (this.Max.X <= other.Min.X) return false;
            if (this.Min.Y >= other.Max.Y) return false;
            if (this.Max.Y <= other.Min.Y) return false;
            return true;
        }
    }
}
