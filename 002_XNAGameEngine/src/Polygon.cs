/*
 * A closed polygon built on PointList with isCircular set, so each vertex is linked both ways once
 * there are two or more. It adds an inset copy, a test for touching another polygon, an averaged
 * centre and a point-inside test. Every loop reads NextVertex or PreviousVertex without checking
 * them, so each vertex needs both links set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
    public class Polygon : PointList
    {
        public Polygon()
            : base()
        {
            isCircular = true;
        }

        public Polygon(IEnumerable<Vector2> vertices)
            :base()
        {
            // Set before the vertices are added, so they are linked as a closed polygon.
            isCircular = true;
            SetVertices(vertices);
        }

        /// <summary>
        /// Each new corner is where the two edges meeting at the old corner cross after both have
        /// been shifted by shrinkAmount. An exception is thrown if Util finds no crossing for any
        /// corner.
        /// </summary>
        public Polygon GetSmallerVersion(float shrinkAmount)
        {
            Polygon newPoly = new Polygon();
            for (int index = 0; index < vertices.Count; index++)
            {
                Vertex vertex = vertices[index];

                Vector2 p1, p2;
                Util.ShiftLineSegment(ref vertex.PreviousVertex.Position,
                    ref vertex.Position, out p1, out p2, shrinkAmount);

                Vector2 p3, p4;
                Util.ShiftLineSegment(ref vertex.Position,
                    ref vertex.NextVertex.Position, out p3, out p4, shrinkAmount);

                Vector2 hit;
                if (!Util.CheckLineIntersection(
                    ref p1, ref p2,
                    ref p3, ref p4,
                    out hit))
                {
                    throw new Exception("Intersection failed");
                }

                newPoly.AddVertex(hit);
            }

            return newPoly;
        }

        /// <summary>
        /// Returns true as soon as any corner of this polygon lies on a corner or edge of the
        /// other. The check runs one way only, from this polygon's corners.
        /// </summary>
        public bool IsAlignedWith(Polygon otherPolygon)
        {
            foreach (Vertex vertex in vertices)
            {
                if (otherPolygon.IsAlignedWith(ref vertex.Position))
                    return true;
            }
            return false;
        }

        public bool IsAlignedWith(ref Vector2 cornerPosition)
        {
            for (int index = 0; index < vertices.Count; index++)
            {
                Vertex vertex = vertices[index];
                // Uses exact float equality, so corners that are nearly equal do not match here
                // and depend on the segment test below.
                if (vertex.Position.X == cornerPosition.X &&
                    vertex.Position.Y == cornerPosition.Y)
                    return true;

                if (Util.PointIsOnLineSegment(
                    ref cornerPosition, ref vertex.Position, ref vertex.NextVertex.Position))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A plain average of the corners rather than the area centroid. An empty polygon gives NaN
        /// from 0 / 0.
        /// </summary>
        public void GetCenterPoint(out Vector2 center)
        {
            center = Vector2.Zero;
            foreach (Vertex vertex in vertices)
            {
                center.X += vertex.Position.X;
                center.Y += vertex.Position.Y;
            }
            center.X /= vertices.Count;
            center.Y /= vertices.Count;
        }

        /// <summary>
        /// The point counts as inside when it lies on the same side of every edge, which holds for
        /// convex polygons. A change of sign between edges, for example +, +, -, returns false.
        /// Zero results, for a point on an edge's line, never cause a false.
        /// </summary>
        public bool PointIsInside(ref Vector2 point)
        {
            float priorPos = 0;
            foreach (Vertex vertex in vertices)
            {
                float pos = Util.PointPositionRelativeToSegment(
                    ref point, ref vertex.Position, ref vertex.NextVertex.Position);

                if (priorPos == 0)
                {
                    priorPos = pos;
                }
                else if (priorPos * pos < 0)
                {
                    // relative positions don't match -> no intersection
                    return false;
                }
            }

            return true;
        }
    }
}
