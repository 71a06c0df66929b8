/*
 * Triangulates a polygon by ear clipping. The constructor links the points into a circular list of
 * PolygonVertex, marks a vertex convex when the turn through it has a positive cross product,
 * keeps the rest in concaveVertices, and marks as ears the convex vertices whose triangle contains
 * no concave vertex. Triangulate clips ears one at a time, relinking and reclassifying the two
 * neighbours each time. Each clipped vertex keeps its own links, so GetTriangleIndices can read
 * its triangle back; the getters return an empty list until Triangulate has run.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace XNAGameEngine
{
    public class Triangulator
    {
        private PolygonVertex[] vertices;
        private List<PolygonVertex> concaveVertices = new List<PolygonVertex>();
        private List<PolygonVertex> earVertices = new List<PolygonVertex>();
        private List<PolygonVertex> triangulatedVertices = new List<PolygonVertex>();

        /// <summary>
        /// Scratch values shared by VertexIsInTriangle and IsConvex; as fields, they would be
        /// overwritten by concurrent calls on the same instance.
        /// </summary>
        private Vector2 v0 = Vector2.Zero;
        private Vector2 v1 = Vector2.Zero;
        private Vector2 v2 = Vector2.Zero;
        private float dot00;
        private float dot01;
        private float dot02;
        private float dot11;
        private float dot12;
        private float invDenom;
        private float u;
        private float v;
        private float cross;
        private Vector2 v12 = Vector2.Zero;
        private Vector2 v23 = Vector2.Zero;

        public Triangulator(IList<Vector2> points)
        {
            vertices = new PolygonVertex[points.Count];

            for (int i = 0; i < points.Count; i++)
            {
                vertices[i] = new PolygonVertex();
                vertices[i].Position = points[i];
                vertices[i].Index = i;
            }

            // Starts the wrap-around so vertex 0's Previous is the last vertex; with no points the
            // index is -1 and this throws.
            PolygonVertex previousVertex = vertices[vertices.Length - 1];

            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i].Previous = previousVertex;
                previousVertex = vertices[i];

                int nextIndex = i + 1;
                if (nextIndex < vertices.Length)
                {
                    vertices[i].Next = vertices[nextIndex];
                }
                else
                {
                    vertices[i].Next = vertices[0];
                }

                // Previous and Next are both set by now, so convexity is judged in this pass; the
                // ear test waits for the next loop because it needs the complete concave list.
                if (IsConvex(vertices[i]))
                {
                    vertices[i].VertexType = EPolygonVertexType.Convex;
                }
                else
                {
                    concaveVertices.Add(vertices[i]);
                }
            }

            for (int i = 0; i < vertices.Length; i++)
            {
                if (vertices[i].VertexType == EPolygonVertexType.Convex)
                {
                    if (ConvexVertexIsEar(vertices[i]))
                    {
                        vertices[i].VertexType = EPolygonVertexType.Ear;
                        earVertices.Add(vertices[i]);
                    }
                }
            }
        }

        public void Triangulate()
        {
            // If no ears remain before the ring shrinks to three vertices, the loop just ends with
            // a partial triangulation.
            while (earVertices.Count > 0)
            {
                PolygonVertex earVertex = earVertices[0];
                earVertices.RemoveAt(0);
                triangulatedVertices.Add(earVertex);

                // Only three vertices are left in the ring, so this ear is the last triangle and
                // is already recorded.
                if (earVertex.Next.Next == earVertex.Previous)
                {
                    // we're done
                    return;
                }

                // Unlinks the ear from the ring, but its own Previous and Next still point at the
                // neighbours, which is what later lets its triangle be read back.
                earVertex.Previous.Next = earVertex.Next;
                earVertex.Next.Previous = earVertex.Previous;

                // Only the two neighbours change angle and triangle, so only they are
                // reclassified.
                RecheckVertex(earVertex.Previous);
                RecheckVertex(earVertex.Next);
            }
        }

        public List<PolygonVertex> GetTriangleVertices()
        {
            return triangulatedVertices;
        }

        /// <summary>
        /// Emits Next, vertex, Previous for each vertex, the reverse of ring order. Example: a
        /// vertex with index 2 between 1 and 3 yields 3, 2, 1.
        /// </summary>
        public static List<int> GetTriangleIndicesFromVertices(IEnumerable<PolygonVertex> vertices)
        {
            List<int> triangleIndices = new List<int>();
            foreach (PolygonVertex polygonVertex in vertices)
            {
                triangleIndices.Add(polygonVertex.Next.Index);
                triangleIndices.Add(polygonVertex.Index);
                triangleIndices.Add(polygonVertex.Previous.Index);
            }
            return triangleIndices;
        }

        public List<int> GetTriangleIndices()
        {
            return GetTriangleIndicesFromVertices(triangulatedVertices);
        }

        /// <summary>
        /// The checks fall through in order, so one call can move a vertex from Ear to Convex and
        /// back to Ear, or from Concave to Convex to Ear. A vertex that turns convex leaves
        /// concaveVertices and no longer blocks ears.
        /// </summary>
        private void RecheckVertex(PolygonVertex vertex)
        {
            if (vertex.VertexType == EPolygonVertexType.Ear)
            {
                earVertices.Remove(vertex);
                if (IsConvex(vertex))
                {
                    vertex.VertexType = EPolygonVertexType.Convex;
                }
                else
                {
                    vertex.VertexType = EPolygonVertexType.Concave;
                    concaveVertices.Add(vertex);
                }
            }
            if (vertex.VertexType == EPolygonVertexType.Concave)
            {
                if (IsConvex(vertex))
                {
                    vertex.VertexType = EPolygonVertexType.Convex;
                    concaveVertices.Remove(vertex);
                }
            }
            if (vertex.VertexType == EPolygonVertexType.Convex)
            {
                if (ConvexVertexIsEar(vertex))
                {
                    vertex.VertexType = EPolygonVertexType.Ear;
                    earVertices.Add(vertex);
                }
            }
        }

        /// <summary>
        /// Tests the triangle Previous, p, Next against concave vertices only; with none left,
        /// every convex vertex is an ear.
        /// </summary>
        private bool ConvexVertexIsEar(PolygonVertex p)
        {
            for (int i = 0; i < concaveVertices.Count; i++)
            {
                if (VertexIsInTriangle(concaveVertices[i], p.Previous, p, p.Next))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Barycentric test with strict inequalities, so a point on an edge or a corner counts as
        /// outside; a concave corner of the triangle itself therefore does not block it.
        /// </summary>
        private bool VertexIsInTriangle(PolygonVertex p, PolygonVertex a, PolygonVertex b, PolygonVertex c)
        {
            Vector2.Subtract(ref c.Position, ref a.Position, out v0);
            Vector2.Subtract(ref b.Position, ref a.Position, out v1);
            Vector2.Subtract(ref p.Position, ref a.Position, out v2);

            // Compute dot products
            Vector2.Dot(ref v0, ref v0, out dot00);
            Vector2.Dot(ref v0, ref v1, out dot01);
            Vector2.Dot(ref v0, ref v2, out dot02);
            Vector2.Dot(ref v1, ref v1, out dot11);
            Vector2.Dot(ref v1, ref v2, out dot12);

            // Compute barycentric coordinates
            invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
            u = (dot11 * dot02 - dot01 * dot12) * invDenom;
            v = (dot00 * dot12 - dot01 * dot02) * invDenom;

            // Check if point is in triangle
            return (u > 0) && (v > 0) && (u + v < 1);
        }

        /// <summary>
        /// The cross product of the incoming and outgoing edges is positive for a left turn;
        /// collinear neighbours give 0 and count as not convex. Example: incoming (1,0) and
        /// outgoing (0,1) give 1.
        /// </summary>
        private bool IsConvex(PolygonVertex p)
        {
            Vector2.Subtract(ref p.Position, ref p.Previous.Position, out v12);
            Vector2.Subtract(ref p.Next.Position, ref p.Position, out v23);
            Cross(ref v12, ref v23, out cross);

            return (cross > 0);
        }

        private void Cross(ref Vector2 v1, ref Vector2 v2, out float cross)
        {
            // This is the z component of the 3D cross product of the two vectors taken in the
            // plane.
            cross = v1.X * v2.Y - v1.Y * v2.X;
        }
    }
}
