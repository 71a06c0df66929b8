/*
 * Turns a list of control points into a closed outline of a line strip with a set thickness.
 * GetVertices walks the points forward to build one side, then walks them in reverse to build the
 * other side. Reversing the direction flips each segment normal, so the two passes together give
 * 2n vertices around the strip. End points are pushed out along their segment's normal by half the
 * thickness. Inner points are moved to where the edges of the two neighbouring segments meet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Box2D.XNA;
using XmlDB;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNAGameEngine
{
    public class LineSegmentVectorModel : VectorModel
    {
        private PointList points = new PointList();
        private float lineThickness = 1;
        /// <summary>
        /// Always half of lineThickness. The LineThickness setter keeps the two in step.
        /// </summary>
        private float lineHalfThickness = 0.5f;

        public float LineThickness
        {
            get
            {
                return lineThickness;
            }
            set
            {
                this.lineThickness = value;
                this.lineHalfThickness = lineThickness / 2.0f;
            }
        }

        public float LineHalfThickness
        {
            get
            {
                return lineHalfThickness;
            }
        }

        public PointList Points
        {
            get
            {
                return this.points;
            }
            set
            {
                this.points = value;
            }
        }

        public LineSegmentVectorModel()
        {
        }

        public LineSegmentVectorModel(IEnumerable<Vector2> points, Color color, float lineThickness)
        {
            this.points = new PointList(points);
            // Sets the property rather than the field, so lineHalfThickness is recomputed.
            this.LineThickness = lineThickness;
            this.RenderParameters.Color = color;
        }

        public override PointList GetControlPoints()
        {
            // Returns the same PointList instance, so any edits to it change the vertices built
            // later.
            return points;
        }

        public override IEnumerable<Vector2> GetVertices()
        {
            foreach (Vector2 v in GetVertices(new List<Vector2>(this.points.GetVertices())))
            {
                yield return v;
            }

            foreach (Vector2 v in GetVertices(new List<Vector2>(this.points.GetVertices().Reverse())))
            {
                yield return v;
            }
        }

        private IEnumerable<Vector2> GetVertices(List<Vector2> points)
        {
            // One point or none yields no vertices. Every normal needs two points, and index i + 1
            // must exist.
            if (points.Count > 1)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    if (i == 0)
                    {
                        Vector2 offset = -Util.GetLineSegmentNormal(points[i], points[i + 1]);
                        offset *= lineHalfThickness;
                        // Subtracting the negated normal moves the point to the normal side of the
                        // direction of travel, by half the thickness.
                        yield return points[i] - offset;
                    }
                    else if (i == points.Count - 1)
                    {
                        Vector2 offset = -Util.GetLineSegmentNormal(points[i - 1], points[i]);
                        offset *= lineHalfThickness;
                        yield return points[i] - offset;
                    }
                    else
                    {
                        // Both vectors point backward along the path (from i to i-1 and from i+1
                        // to i), so their angular difference is the turn at point i.
                        float a1 = Util.GetAngle(points[i - 1] - points[i]);
                        float a2 = Util.GetAngle(points[i] - points[i + 1]);

                        float theta = Util.AngularDifference(a1, a2);
                        // alpha is the inner angle at the corner, and r is how far along the
                        // segment the offset edges meet. For a right-angle turn with half
                        // thickness 0.5, alpha = π/2, tan(π/4) = 1 and r = 0.5. On a straight run,
                        // alpha = π and r is close to 0. As the path doubles back, alpha nears 0
                        // and r grows without limit.
                        float alpha = MathHelper.Pi - Math.Abs(theta);
                        float r = lineHalfThickness / (float)Math.Tan(alpha / 2);

                        // The sign of theta gives the turn direction, and that sets the sign of r
                        // passed on. A theta of exactly 0 takes the else branch, where r is close
                        // to 0 anyway.
                        if (theta > 0)
                        {
                            yield return points[i] - Util.GetLineSegmentOffset(points[i], points[i + 1], -r, -lineHalfThickness);
                        }
                        else
                        {
                            yield return points[i] - Util.GetLineSegmentOffset(points[i], points[i + 1], r, -lineHalfThickness);
                        }
                    }
                }
            }
        }
    }
}
