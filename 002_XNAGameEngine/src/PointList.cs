/*
 * Keeps an ordered list of Vertex objects that are also doubly linked through NextVertex and
 * PreviousVertex, and offers editing and proximity queries over the segments they form. A segment
 * is named by its starting vertex and runs to that vertex's NextVertex. In an open list the last
 * vertex has no next, so the segment loops stop there. The isCircular flag, which a subclass sets
 * before adding vertices, makes each new vertex wrap round to the first. The list order and the
 * links have to stay in step, which the add and remove methods handle together.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace XNAGameEngine
{
    /// <summary>
    /// Length measures the segment to NextVertex and throws a NullReferenceException when there is
    /// no next vertex.
    /// </summary>
    public class Vertex
    {
        public Vector2 Position;
        public Vertex NextVertex;
        public Vertex PreviousVertex;

        public Vertex(Vector2 position)
        {
            this.Position = position;
        }

        public override string ToString()
        {
            return Position.ToString();
        }

        public float Length()
        {
            float length;
            Vector2.Distance(ref Position, ref NextVertex.Position, out length);
            return length;
        }
    }

    /// <summary>
    /// A collection of points which form an arbitrary list,
    /// which may or may not be a closed polygon
    /// </summary>
    public class PointList
    {
        /// <summary>
        /// Holds the vertices in path order, with index 0 as the start.
        /// </summary>
        protected List<Vertex> vertices = new List<Vertex>();

        public List<Vertex> Vertices
        {
            get { return vertices; }
        }

        /// <summary>
        /// Reading gives a new array of positions. Assigning rebuilds every vertex, so any Vertex
        /// references held elsewhere are no longer in the list.
        /// </summary>
        public Vector2[] Points
        {
            get
            {
                return GetVertexArray();
            }
            set
            {
                SetVertices(value);
            }
        }

        /// <summary>
        /// AddVertex reads this flag only when linking, so changing it later does not relink the
        /// vertices already added.
        /// </summary>
        protected bool isCircular = false;

        public PointList()
        {
        }

        public PointList(IEnumerable<Vector2> vertices)
        {
            SetVertices(vertices);
        }

        #region methods
        public Vertex this[int index]
        {
            get
            {
                return vertices[index];
            }
        }

        /// <summary>
        /// Clears the list and adds each position again in order, so all links are rebuilt from
        /// scratch.
        /// </summary>
        public void SetVertices(IEnumerable<Vector2> newVertices)
        {
            vertices.Clear();
            foreach (Vector2 vertex in newVertices)
            {
                AddVertex(vertex);
            }
        }

        public void AddVertex(Vector2 position)
        {
            Vertex vertex = new Vertex(position);
            // The first vertex gets no links. Each later vertex is linked after the current last
            // one.
            if (vertices.Count > 0)
            {
                Vertex oldVertex = vertices[vertices.Count - 1];
                oldVertex.NextVertex = vertex;
                // The new vertex closes the loop. Adding C to A-B gives B→C→A with
                // A.PreviousVertex = C.
                if (isCircular)
                {
                    vertex.NextVertex = vertices[0];
                    vertex.PreviousVertex = oldVertex;
                    vertices[0].PreviousVertex = vertex;
                }
                else
                {
                    vertex.NextVertex = null;
                    vertex.PreviousVertex = oldVertex;
                }
            }
            vertices.Add(vertex);
        }

        /// <summary>
        /// Inserts a new vertex after the one given
        /// </summary>
        public void AddVertex(Vector2 position, Vertex addAfter)
        {
            Vertex vertex = new Vertex(position);
            int index = vertices.IndexOf(addAfter);
            // Splices the new vertex between addAfter and its old next. In a circular list, adding
            // after the last vertex links the new one to the first.
            vertex.NextVertex = addAfter.NextVertex;
            vertex.PreviousVertex = addAfter;
            // Null only when addAfter ends an open list.
            if (vertex.NextVertex != null)
                vertex.NextVertex.PreviousVertex = vertex;
            addAfter.NextVertex = vertex;

            vertices.Insert(index + 1, vertex);
        }

        /// <summary>
        /// Joins the two neighbours to each other. The removed vertex keeps its own links.
        /// </summary>
        public void RemoveVertex(Vertex toRemove)
        {
            if (toRemove.NextVertex != null)
            {
                toRemove.NextVertex.PreviousVertex = toRemove.PreviousVertex;
            }
            if (toRemove.PreviousVertex != null)
            {
                toRemove.PreviousVertex.NextVertex = toRemove.NextVertex;
            }
            vertices.Remove(toRemove);
        }

        public Vertex FindLongestSegment()
        {
            return FindLongestSegment(null);
        }

        /// <summary>
        /// Returns the start vertex of the longest segment, skipping the segment that starts at
        /// exclude. The loop ends at the first vertex without a next. Ties keep the earlier vertex,
        /// and the result is null when no segment is longer than 0.
        /// </summary>
        public Vertex FindLongestSegment(Vertex exclude)
        {
            float currentMax = 0;
            Vertex maxVertex = null;
            float length;

            foreach (Vertex vertex in vertices)
            {
                if (vertex.NextVertex == null) break;
                if (vertex == exclude) continue;

                length = vertex.Length();
                if (length > currentMax)
                {
                    currentMax = length;
                    maxVertex = vertex;
                }
            }

            return maxVertex;
        }

        public Vector2[] GetVertexArray()
        {
            Vector2[] newVertices = new Vector2[vertices.Count];
            for (int index = 0; index < vertices.Count; index++)
            {
                newVertices[index] = vertices[index].Position;
            }

            return newVertices;
        }

        /// <summary>
        /// Reads positions lazily while enumerating, unlike the array that GetVertexArray takes at
        /// once.
        /// </summary>
        public IEnumerable<Vector2> GetVertices()
        {
            foreach (Vertex vertex in vertices)
            {
                yield return vertex.Position;
            }
        }

        /// <summary>
        /// Returns Single.MaxValue when there are no segments.
        /// </summary>
        public float GetMinSegmentDistance(ref Vector2 point)
        {
            float minDist = Single.MaxValue;
            foreach (Vertex vertex in vertices)
            {
                if (vertex.NextVertex == null) break;
                float dist = Math.Abs(Util.DistanceFromPointToLineSegment(
                    ref point, ref vertex.Position, ref vertex.NextVertex.Position));
                if (dist < minDist)
                    minDist = dist;
            }

            return minDist;
        }

        /// <summary>
        /// minDist is a search radius: only segments closer than it count. It returns the start of
        /// the nearest such segment, or null if there is none.
        /// </summary>
        public Vertex GetClosestSegment(ref Vector2 point, float minDist)
        {
            Vertex closest = null;
            foreach (Vertex vertex in vertices)
            {
                if (vertex.NextVertex == null) break;
                float dist = Math.Abs(Util.DistanceFromPointToLineSegment(
                    ref point, ref vertex.Position, ref vertex.NextVertex.Position));
                if (dist < minDist)
                {
                    minDist = dist;
                    closest = vertex;
                }
            }

            return closest;
        }

        /// <summary>
        /// The same radius rule applied to vertices. Ties keep the earlier vertex, and null means
        /// nothing lies within minDist.
        /// </summary>
        public Vertex GetClosestVertex(ref Vector2 point, float minDist)
        {
            Vertex closest = null;
            foreach (Vertex vertex in vertices)
            {
                float toVertex = Vector2.Distance(
                    point, vertex.Position);
                if (toVertex < minDist)
                {
                    closest = vertex;
                    minDist = toVertex;
                }
            }
            return closest;
        }
        #endregion
    }
}
