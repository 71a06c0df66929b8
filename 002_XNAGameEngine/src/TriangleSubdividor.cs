/*
 * Groups triangles into subdivisions whose bounding box stays within an area limit; each input
 * PolygonVertex stands for the triangle formed with its Previous and Next. SubdivideTriangles
 * seeds a group with the first remaining triangle, then keeps absorbing the neighbour triangle
 * whose addition gives the smallest box, inserting its free corner into the group's outline.
 * FindTriangleAtEdge finds a neighbour across a given side, while AddEdge and UpdateEdges keep the
 * candidates sorted by box area and trimmed to the limit. The GetAABBArea and GetAABB helpers
 * compute boxes over plain vertex lists.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace XNAGameEngine
{
    /// <summary>
    /// A candidate neighbour triangle: StartVertex and EndVertex are the shared side as searched,
    /// TriangleVertex stands for the neighbour triangle, EdgeAlignment records which of its sides
    /// matched, and AABBArea is the group's box area if the triangle were added.
    /// </summary>
    internal class TriangleEdge : IComparable
    {
        public PolygonVertex StartVertex;
        public PolygonVertex EndVertex;
        public PolygonVertex TriangleVertex;
        public ETriangleEdgeAlignment EdgeAlignment;
        public float AABBArea;

        #region IComparable Members

        /// <summary>
        /// Orders by AABBArea alone, so List.Sort puts the smallest candidate first; comparing with
        /// anything but a TriangleEdge throws on the cast.
        /// </summary>
        public int CompareTo(object other)
        {
            TriangleEdge otherEdge = (TriangleEdge)other;
            return AABBArea.CompareTo(otherEdge.AABBArea);
        }

        #endregion
    }

    /// <summary>
    /// One group: TriangleVertices holds the vertex of each absorbed triangle, and PolygonVertices
    /// holds the group's outline in ring order.
    /// </summary>
    public class PolygonSubdivision
    {
        public List<PolygonVertex> TriangleVertices = new List<PolygonVertex>();
        public List<PolygonVertex> PolygonVertices = new List<PolygonVertex>();

        /// <summary>
        /// Inserts newVertex right after the first occurrence of addAfterVertex, between it and its
        /// ring successor, and throws if it is absent. Example: outline [P, V, N] with X added
        /// after N gives [P, V, N, X], with X between N and the wrapped-around P.
        /// </summary>
        public void AddPolygonVertex(PolygonVertex addAfterVertex, PolygonVertex newVertex)
        {
            for (int i = 0; i < PolygonVertices.Count; i++)
            {
                if (PolygonVertices[i] == addAfterVertex)
                {
                    PolygonVertices.Insert(i + 1, newVertex);
                    return;
                }
            }
            throw new Exception("Unable to add new vertex");
        }
    }

    public class TriangleSubdividor
    {
        /// <summary>
        /// Works on a copy, so the caller's list is untouched; each outer pass builds one
        /// subdivision until no triangle remains. An empty input throws at remainingVertices[0],
        /// because the do loop runs once before its test.
        /// </summary>
        public static List<PolygonSubdivision> SubdivideTriangles(List<PolygonVertex> vertices, float maxArea)
        {
            List<PolygonVertex> remainingVertices = new List<PolygonVertex>(vertices);

            List<PolygonSubdivision> subdivisions = new List<PolygonSubdivision>();

            do
            {
                PolygonSubdivision subdivision = new PolygonSubdivision();
                subdivisions.Add(subdivision);

                // The seed is taken whatever its own area is; a seed with no acceptable neighbour
                // forms a one-triangle group.
                PolygonVertex newVertex = remainingVertices[0];
                remainingVertices.RemoveAt(0);

                subdivision.TriangleVertices.Add(newVertex);

                // The outline starts as the seed triangle in Previous, vertex, Next order.
                subdivision.PolygonVertices.Add(newVertex.Previous);
                subdivision.PolygonVertices.Add(newVertex);
                subdivision.PolygonVertices.Add(newVertex.Next);

                PolygonAABB aabb = newVertex.GetAABB();

                // Only the seed's side from Next to Previous is searched for a neighbour; its
                // other two sides are not.
                TriangleEdge newEdge = FindTriangleAtEdge(remainingVertices, newVertex.Next, newVertex.Previous, ref aabb, maxArea);
                if (newEdge != null)
                {
                    List<TriangleEdge> criticalEdges = new List<TriangleEdge>();
                    criticalEdges.Add(newEdge);

                    while (criticalEdges.Count > 0)
                    {
                        // Takes the smallest-area candidate, since the list is kept sorted
                        // ascending.
                        TriangleEdge criticalEdge = criticalEdges[0];
                        criticalEdges.RemoveAt(0);

                        PolygonVertex curVertex = criticalEdge.TriangleVertex;

                        // A triangle leaves the remaining set only when taken here, so candidates
                        // trimmed by UpdateEdges stay behind and can seed later groups.
                        remainingVertices.Remove(curVertex);
                        subdivision.TriangleVertices.Add(curVertex);

                        // The box now covers the new vertex, so every pending candidate's area
                        // must be recomputed and those over maxArea dropped.
                        aabb = curVertex.AddToAABB(ref aabb);
                        UpdateEdges(ref aabb, criticalEdges, maxArea);

                        TriangleEdge newTriangleEdge1 = null;
                        TriangleEdge newTriangleEdge2 = null;

                        // The matched side is already on the outline, so each case searches the
                        // triangle's other two sides and inserts its one corner not yet on the
                        // outline after the matched side's start. Example: for Opposite the shared
                        // side ran from Previous to Next, so curVertex goes after Previous.
                        switch (criticalEdge.EdgeAlignment)
                        {
                            case ETriangleEdgeAlignment.Start:
                                newTriangleEdge1 = FindTriangleAtEdge(remainingVertices, curVertex, curVertex.Next, ref aabb, maxArea);
                                newTriangleEdge2 = FindTriangleAtEdge(remainingVertices, curVertex.Next, curVertex.Previous, ref aabb, maxArea);
                                subdivision.AddPolygonVertex(criticalEdge.StartVertex, curVertex.Next);
                                break;
                            case ETriangleEdgeAlignment.End:
                                newTriangleEdge1 = FindTriangleAtEdge(remainingVertices, curVertex.Previous, curVertex, ref aabb, maxArea);
                                newTriangleEdge2 = FindTriangleAtEdge(remainingVertices, curVertex.Next, curVertex.Previous, ref aabb, maxArea);
                                subdivision.AddPolygonVertex(criticalEdge.StartVertex, curVertex.Previous);
                                break;
                            case ETriangleEdgeAlignment.Opposite:
                                newTriangleEdge1 = FindTriangleAtEdge(remainingVertices, curVertex.Previous, curVertex, ref aabb, maxArea);
                                newTriangleEdge2 = FindTriangleAtEdge(remainingVertices, curVertex, curVertex.Next, ref aabb, maxArea);
                                subdivision.AddPolygonVertex(criticalEdge.StartVertex, curVertex);
                                break;
                        }

                        // All three corners of the absorbed triangle must now be on the outline;
                        // otherwise the group is inconsistent and an exception is thrown.
                        if (!subdivision.PolygonVertices.Contains(curVertex.Previous))
                        {
                            throw new Exception("bah");
                        }
                        if (!subdivision.PolygonVertices.Contains(curVertex))
                        {
                            throw new Exception("bah");
                        }
                        if (!subdivision.PolygonVertices.Contains(curVertex.Next))
                        {
                            throw new Exception("bah");
                        }

                        // New candidates are inserted by area, which keeps the list sorted for the
                        // next pop.
                        if (newTriangleEdge1 != null)
                        {
                            AddEdge(criticalEdges, newTriangleEdge1);
                        }
                        if (newTriangleEdge2 != null)
                        {
                            AddEdge(criticalEdges, newTriangleEdge2);
                        }
                    }
                }
            }
            while (remainingVertices.Count > 0);

            return subdivisions;
        }

        /// <summary>
        /// Inserts before the first edge with a strictly larger area, so equal areas keep arrival
        /// order. Example: areas [2, 5, 9] plus 5 stops at index 2, giving [2, 5, 5, 9].
        /// </summary>
        private static void AddEdge(List<TriangleEdge> existingEdges, TriangleEdge newEdge)
        {
            int index = 0;
            for (; index < existingEdges.Count; index++)
            {
                if (existingEdges[index].AABBArea > newEdge.AABBArea)
                {
                    break;
                }
            }
            existingEdges.Insert(index, newEdge);
        }

        /// <summary>
        /// Sets each area to the current box grown by that edge's TriangleVertex, sorts ascending,
        /// then trims from the end while the area exceeds maxArea; after sorting the oversized
        /// entries sit at the end, so the first one in range ends the scan. Example: [12, 3, 8]
        /// with maxArea 10 sorts to [3, 8, 12] and loses 12. An area equal to maxArea is kept here.
        /// </summary>
        private static void UpdateEdges(ref PolygonAABB currentAABB, List<TriangleEdge> possibleEdges, float maxArea)
        {
            foreach (TriangleEdge edge in possibleEdges)
            {
                edge.AABBArea = edge.TriangleVertex.AddToAABB(ref currentAABB).GetArea();
            }

            possibleEdges.Sort();

            for (int index = possibleEdges.Count - 1; index >= 0; index--)
            {
                if (possibleEdges[index].AABBArea > maxArea)
                {
                    possibleEdges.RemoveAt(index);
                }
                else
                {
                    break;
                }
            }

            return;
        }

        /// <summary>
        /// Finds the triangle having the side from startVertex to endVertex: Start when its vertex
        /// is startVertex and its Previous is endVertex, Opposite when its Previous and Next are
        /// the two ends, End when its Next is startVertex and its vertex is endVertex. The first
        /// match decides: if growing the box by it gives maxArea or more, null is returned without
        /// searching further. No match also returns null. Unlike UpdateEdges, an area exactly equal
        /// to maxArea is rejected.
        /// </summary>
        private static TriangleEdge FindTriangleAtEdge(List<PolygonVertex> remainingVertices, PolygonVertex startVertex, PolygonVertex endVertex, ref PolygonAABB currentAABB, float maxArea)
        {
            bool handled = false;
            ETriangleEdgeAlignment alignment = ETriangleEdgeAlignment.Opposite;

            foreach (PolygonVertex vertex in remainingVertices)
            {
                if (vertex == startVertex && vertex.Previous == endVertex)
                {
                    handled = true;
                    alignment = ETriangleEdgeAlignment.Start;
                }
                else if (vertex.Previous == startVertex && vertex.Next == endVertex)
                {
                    handled = true;
                    alignment = ETriangleEdgeAlignment.Opposite;
                }
                else if (vertex.Next == startVertex && vertex == endVertex)
                {
                    handled = true;
                    alignment = ETriangleEdgeAlignment.End;
                }

                if (handled)
                {
                    float newArea = vertex.AddToAABB(ref currentAABB).GetArea();
                    if (newArea < maxArea)
                    {
                        return new TriangleEdge()
                        {
                            TriangleVertex = vertex,
                            EdgeAlignment = alignment,
                            StartVertex = startVertex,
                            EndVertex = endVertex,
                            AABBArea = newArea
                        };
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Box area over vertices plus additionalVertex; with an empty list the box collapses to
        /// that one point, giving 0.
        /// </summary>
        private static float GetAABBArea(List<PolygonVertex> vertices, PolygonVertex additionalVertex)
        {
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;

            foreach(PolygonVertex vertex in vertices)
            {
                if (vertex.Position.X < minX)
                {
                    minX = vertex.Position.X;
                }
                if (vertex.Position.X > maxX)
                {
                    maxX = vertex.Position.X;
                }
                if (vertex.Position.Y < minY)
                {
                    minY = vertex.Position.Y;
                }
                if (vertex.Position.Y > maxY)
                {
                    maxY = vertex.Position.Y;
                }
            }

            minX = Math.Min(minX, additionalVertex.Position.X);
            maxX = Math.Max(maxX, additionalVertex.Position.X);
            minY = Math.Min(minY, additionalVertex.Position.Y);
            maxY = Math.Max(maxY, additionalVertex.Position.Y);

            return (maxX - minX) * (maxY - minY);
        }

        /// <summary>
        /// Width times height of the box around all vertices; for an empty list both sentinel spans
        /// overflow to negative infinity, so the result is positive infinity.
        /// </summary>
        public static float GetAABBArea(List<PolygonVertex> vertices)
        {
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;

            foreach (PolygonVertex vertex in vertices)
            {
                if (vertex.Position.X < minX)
                {
                    minX = vertex.Position.X;
                }
                if (vertex.Position.X > maxX)
                {
                    maxX = vertex.Position.X;
                }
                if (vertex.Position.Y < minY)
                {
                    minY = vertex.Position.Y;
                }
                if (vertex.Position.Y > maxY)
                {
                    maxY = vertex.Position.Y;
                }
            }
            return (maxX - minX) * (maxY - minY);
        }

        /// <summary>
        /// Sentinels are set only for a non-empty list, so an empty list returns the PolygonAABB
        /// exactly as its constructor leaves it.
        /// </summary>
        public static PolygonAABB GetAABB(List<PolygonVertex> vertices)
        {
            PolygonAABB aabb = new PolygonAABB();
            if (vertices.Count > 0)
            {
                aabb.Min.X = float.MaxValue;
                aabb.Min.Y = float.MaxValue;
                aabb.Max.X = float.MinValue;
                aabb.Max.Y = float.MinValue;
            }

            foreach (PolygonVertex vertex in vertices)
            {
                if (vertex.Position.X < aabb.Min.X)
                {
                    aabb.Min.X = vertex.Position.X;
                }
                if (vertex.Position.X > aabb.Max.X)
                {
                    aabb.Max.X = vertex.Position.X;
                }
                if (vertex.Position.Y < aabb.Min.Y)
                {
                    aabb.Min.Y = vertex.Position.Y;
                }
                if (vertex.Position.Y > aabb.Max.Y)
                {
                    aabb.Max.Y = vertex.Position.Y;
                }
            }
            return aabb;
        }
    }
}
