using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
    /// <summary>
    /// Defines a vertex on a Polygon
    /// </summary>
    public class PolygonVertex
    {
        /// <summary>
        /// Position of the vertex, relative to the polygon's position
        /// </summary>
        public Vector2 Position;
        
        /// <summary>
        /// The vertex's index on the Polygon
        /// </summary>
        public int Index;
        
        /// <summary>
        /// Whether the vertex is convex or concave
        /// when the vertex is going counter clockwise
        /// </summary>
        public EPolygonVertexType VertexType;
        
        /// <summary>
        /// The next vertex
        /// </summary>
        public PolygonVertex Next;
        
        /// <summary>
        /// The previous vertex
        /// </summary>
        public PolygonVertex Previous;

        /// <summary>
        /// Returns a string with the index and position of the vertex
        /// </summary>
        public override string ToString()
        {
            return Index.ToString() + ": "+Position.ToString();
        }

        /// <summary>
        /// Gets the area of the bounding box made by this vertex
        /// and its two neighbors
        /// </summary>
        public float GetAABBArea() 
        {
            // Previous and Next must be linked; an unlinked vertex throws here.
            float minX = Math.Min(Math.Min(Previous.Position.X, this.Position.X), Next.Position.X);
            float maxX = Math.Max(Math.Max(Previous.Position.X, this.Position.X), Next.Position.X);
            float minY = Math.Min(Math.Min(Previous.Position.Y, this.Position.Y), Next.Position.Y);
            float maxY = Math.Max(Math.Max(Previous.Position.Y, this.Position.Y), Next.Position.Y);

            // Uses the three points of this corner; for (0,0), (2,1) and (1,3) the box is 2 by 3,
            // area 6.
            return (maxX-minX) * (maxY-minY);
        }

        public PolygonAABB GetAABB()
        {
            PolygonAABB aabb = new PolygonAABB();
            aabb.Min.X = Math.Min(Math.Min(Previous.Position.X, this.Position.X), Next.Position.X);
            aabb.Max.X = Math.Max(Math.Max(Previous.Position.X, this.Position.X), Next.Position.X);
            aabb.Min.Y = Math.Min(Math.Min(Previous.Position.Y, this.Position.Y), Next.Position.Y);
            aabb.Max.Y = Math.Max(Math.Max(Previous.Position.Y, this.Position.Y), Next.Position.Y);
            return aabb;
        }

        /// <summary>
        /// Returns a new box that covers both the source box and this corner; the source is read
        /// but never changed.
        /// </summary>
        public PolygonAABB AddToAABB(ref PolygonAABB srcAABB)
        {
            PolygonAABB aabb = new PolygonAABB();
            aabb.Min.X = Math.Min(srcAABB.Min.X, Math.Min(Math.Min(Previous.Position.X, this.Position.X), Next.Position.X));
            aabb.Max.X = Math.Max(srcAABB.Max.X, Math.Max(Math.Max(Previous.Position.X, this.Position.X), Next.Position.X));
            aabb.Min.Y = Math.Min(srcAABB.Min.Y, Math.Min(Math.Min(Previous.Position.Y, this.Position.Y), Next.Position.Y));
            aabb.Max.Y = Math.Max(srcAABB.Max.Y, Math.Max(Math.Max(Previous.Position.Y, this.Position.Y), Next.Position.Y));
            return aabb;
        }
    }
}
