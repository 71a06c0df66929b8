/*
 * Static helpers for 2D work on XNA Vector2 values: angle conversion, line and segment tests,
 * polygon vertex generation, vertex transforms and smoothing, texture-coordinate mapping, random
 * shuffles and colour scaling. Most methods stand alone, but the segment code chains together.
 * CheckLineSegmentIntersection intersects the two infinite lines and then filters the hit with
 * PointIsInRectangle, and FindClosestIntersection repeats that test over every edge of a closed
 * polygon. The ring generators build on GenerateCircleVertices, and texture mapping builds on
 * GetBoundingRectangle. PointIsInTriangle keeps its intermediate values in static fields shared by
 * every caller, and the random helpers all draw from Engine.Random.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color=Microsoft.Xna.Framework.Graphics.Color;
using static XNAGameEngine.GameEngine;

namespace XNAGameEngine
{
    /// <summary>
    /// Various utility methods. This class mostly contains generic functions for working with vertices.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Padding used by the overloads of PointIsOnLineSegment and PointIsInRectangle that take
        /// no tolerance, so box tests accept points up to 0.1 outside the box.
        /// </summary>
        private static float defaultTolerance = 0.1f;

        public const float TWOPI = MathHelper.TwoPi;

        public static string Capitalize(string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            // Upper-cases only the first character with the current culture and keeps the rest
            // unchanged, so "abc" becomes "Abc".
            return char.ToUpper(str[0]) + str.Substring(1, str.Length-1);
        }

        public static Vector2 GetLineSegmentNormal(Vector2 vec1, Vector2 vec2)
        {
            Vector2 direction = vec2-vec1;
            // Rotates the direction (x, y) to (-y, x), a quarter turn counterclockwise with Y
            // pointing up; the segment (0,0)→(1,0) gives the normal (0,1).
            Vector2 normal = new Vector2(-direction.Y, direction.X);
            normal.Normalize();

            return normal;
        }

        public static float ToPositiveAngle(float angle)
        {
            // C# % keeps the sign of the dividend, so -π/2 stays -π/2 here and the branch below
            // lifts it to 3π/2; results fall in [0, 2π).
            angle %= MathHelper.TwoPi;
            if (angle < 0)
                return angle + MathHelper.TwoPi;

            return angle;
        }

        public static float AngularDifference(float angle1, float angle2)
        {
            // Shifts by π before wrapping and subtracts it afterwards, giving a signed difference
            // in [-π, π); angle1 = 0.1 and angle2 = 2π-0.1 give -0.2 rather than about 2π.
            return Util.ToPositiveAngle(angle2 + MathHelper.Pi - angle1) - MathHelper.Pi;
        }

        public static float GetAngle(Vector2 vector)
        {
            // Atan2 gets its arguments as (X, Y), so the angle is measured from +Y; (1,0) gives
            // π/2 and (-1,0) gives -π/2.
            float angle = (float)Math.Atan2(vector.X, vector.Y);
            if (angle < 0) angle = MathHelper.TwoPi+angle;
            
            // Mirroring the result makes angles grow toward -X, matching the (-sin, cos) layout of
            // the circle generators: (-1,0) gives π/2 and (1,0) gives 3π/2.
            return MathHelper.TwoPi-angle;
        }

        public static Vector2 GetAngleUnitVector(float angle)
        {
            // Angle π/2 gives (1,0), because the X component is sin without the minus sign the
            // circle generators use.
            return new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle));
        }

        public static float GetComponentInDirection(Vector2 source, Vector2 projectionDirection)
        {
            // Scalar projection: dividing by the length lets projectionDirection be any non-zero
            // length, so source (3,4) onto (0,2) gives 8/2 = 4.
            return Vector2.Dot(source, projectionDirection) / projectionDirection.Length();        
        }

        #region line segment intersection methods

        /// <summary>
        /// On a false result intersectionPoint is left at Vector2.Zero.
        /// </summary>
        public static bool CheckLineSegmentIntersection(ref Vector2 seg1p1, ref Vector2 seg1p2, ref Vector2 seg2p1, ref Vector2 seg2p2, out Vector2 intersectionPoint)
        {
            intersectionPoint = Vector2.Zero;

            Vector2 intPoint;
            bool intersection = Util.CheckLineIntersection(ref seg1p1, ref seg1p2, ref seg2p1, ref seg2p2, out intPoint);

            if (!intersection) return false;

            // Each segment's box check uses the default 0.1 padding, so a line crossing up to 0.1
            // beyond an endpoint still counts as a hit.
            bool found = Util.PointIsInRectangle(ref intPoint, ref seg1p1, ref seg1p2)
                && Util.PointIsInRectangle(ref intPoint, ref seg2p1, ref seg2p2);

            if (found)
            {
                intersectionPoint = intPoint;
                return true;
            }

            return false;
        }

        public static bool CheckLineIntersection(ref Vector2 seg1p1, ref Vector2 seg1p2, ref Vector2 seg2p1, ref Vector2 seg2p2, out Vector2 intersectionPoint)
        {
            intersectionPoint = Vector2.Zero;

            // Writes each line as a·x + b·y = c; for (0,0)→(2,2) that is a=2, b=-2, c=0.
            float a1 = seg1p2.Y - seg1p1.Y;
            float b1 = seg1p1.X - seg1p2.X;
            float c1 = a1 * seg1p1.X + b1 * seg1p1.Y;

            float a2 = seg2p2.Y - seg2p1.Y;
            float b2 = seg2p1.X - seg2p2.X;
            float c2 = a2 * seg2p1.X + b2 * seg2p1.Y;

            // A zero determinant means the lines are parallel or the same line; both cases report
            // no intersection.
            float det = a1 * b2 - a2 * b1;

            //parallel
            if (det == 0) return false;

            //calculate intersection point and save it in output variable
            float x = (b2 * c1 - b1 * c2) / det;
            // Cramer's rule: with the second line (0,2)→(2,0) (a=-2, b=-2, c=-4), det = -8 and x =
            // y = 1, giving (1,1).
            float y = (a1 * c2 - a2 * c1) / det;
            intersectionPoint = new Vector2(x, y);
            return true;
        }

        public static bool PointIsOnLineSegment(ref Vector2 point, ref Vector2 segp1, ref Vector2 segp2)
        {
            return PointIsOnLineSegment(ref point, ref segp1, ref segp2, defaultTolerance);
        }

        public static bool PointIsOnLineSegment(ref Vector2 point, ref Vector2 segp1, ref Vector2 segp2, float tolerance)
        {
            float a1 = segp2.Y - segp1.Y;
            float b1 = segp1.X - segp2.X;
            float c1 = a1 * segp1.X + b1 * segp1.Y;

            // Reuses the segment's coefficients, so c2 is the line expression evaluated at the
            // point; c1 - c2 equals the point's distance from the line times the segment length.
            float a2 = a1;
            float b2 = b1;
            float c2 = a2 * point.X + b2 * point.Y;

            // Because that difference grows with segment length, on (0,0)→(10,0) a point 0.005 off
            // the line passes (0.05 < 0.1) but one 0.02 off fails (0.2).
            return (
                (Math.Abs(c1 - c2) < tolerance)
                && Util.PointIsInRectangle(ref point, ref segp1, ref segp2, tolerance)
            );
        }

        public static bool PointIsInRectangle(ref Vector2 point, ref Vector2 segp1, ref Vector2 segp2)
        {
            return PointIsInRectangle(ref point, ref segp1, ref segp2, defaultTolerance);
        }

        public static bool PointIsInRectangle(ref Vector2 point, ref Vector2 segp1, ref Vector2 segp2, float tolerance)
        {

            // Tests the axis-aligned box spanned by the two points, padded by tolerance on every
            // side; the order of the points does not matter.
            if (
                Math.Min(segp1.X, segp2.X) > point.X + tolerance
                || Math.Max(segp1.X, segp2.X) < point.X - tolerance
                || Math.Min(segp1.Y, segp2.Y) > point.Y + tolerance
                || Math.Max(segp1.Y, segp2.Y) < point.Y - tolerance
                ) return false;

            return true;
        }

        // Returns true if the point p lies inside the triangle defined by a, b, c
        public static bool PointIsInTriangle(ref Vector2 p, ref Vector2 a, ref Vector2 b, ref Vector2 c)
        {
            // Compute vectors        
            Vector2.Subtract(ref c, ref a, out v0);
            // v0 and v1 are the triangle's edges from a, and v2 runs from a to the point; together
            // they define barycentric coordinates relative to a.
            Vector2.Subtract(ref b, ref a, out v1);
            Vector2.Subtract(ref p, ref a, out v2);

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
        /// Scratch storage for PointIsInTriangle, overwritten on every call and shared by all
        /// callers.
        /// </summary>
        static Vector2 v0 = Vector2.Zero;
        static Vector2 v1 = Vector2.Zero;
        static Vector2 v2 = Vector2.Zero;
        static float dot00 = 0;
        static float dot01 = 0;
        static float dot02 = 0;
        static float dot11 = 0;
        static float dot12 = 0;
        static float invDenom = 0;
        static float u = 0;
        static float v = 0;

        private static float Dot(ref Vector2 a, ref Vector2 b, ref Vector2 c)
        {
            // Dot product of (b-a) with (c-b); it is positive when c lies past b along the a→b
            // direction, for example a=(0,0), b=(1,0), c=(2,0) gives 1.
            return ((b.X - a.X) * (c.X - b.X) + (b.Y - a.Y) * (c.Y - b.Y));
        }

        private static float Cross(ref Vector2 a, ref Vector2 b, ref Vector2 c)
        {
            // Z component of (b-a)×(c-a); it is positive when c is left of a→b with Y up, for
            // example a=(0,0), b=(1,0), c=(0,1) gives 1.
            return ((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X));
        }

        public static float DistanceFromPointToLineSegment(Vector2 point, Vector2 segp1, Vector2 segp2)
        {
            return DistanceFromPointToLineSegment(ref point, ref segp1, ref segp2);
        }

        public static float DistanceFromPointToLineSegment(ref Vector2 point, ref Vector2 segp1, ref Vector2 segp2)
        {
            // Perpendicular distance to the infinite line, signed by which side the point is on;
            // it is kept only when the point projects inside the segment.
            float distance = Cross(ref segp1, ref segp2, ref point) / Vector2.Distance(segp1, segp2);
            float dot1 = Dot(ref segp1, ref segp2, ref point);
            // The point projects past segp2, so the distance to that endpoint is used instead.
            if (dot1 > 0)
            {
                distance = Vector2.Distance(segp2, point);
            }
            else
            {
                // Same test from the other end: a positive value means the point lies before
                // segp1.
                float dot2 = Dot(ref segp2, ref segp1, ref point);
                if (dot2 > 0)
                    distance = Vector2.Distance(segp1, point);
            }

            return distance;
        }

        public static void ShiftLineSegment(ref Vector2 in1, ref Vector2 in2, out Vector2 out1, out Vector2 out2, float amount)
        {
            Vector2 diff = Vector2.Subtract(in1, in2);
            // The normal comes from in1-in2, so (0,0)→(1,0) shifts toward (0,-1), the opposite
            // side from GetLineSegmentNormal for the same points.
            diff = new Vector2(-diff.Y, diff.X);
            diff.Normalize();
            diff *= amount;

            Vector2.Add(ref in1, ref diff, out out1);
            Vector2.Add(ref in2, ref diff, out out2);
        }

        public static float PointPositionRelativeToSegment(ref Vector2 point, ref Vector2 segp1, ref Vector2 segp2)
        {
            // Same value as Cross(segp1, segp2, point): positive left of segp1→segp2 with Y up,
            // zero when collinear; segment (0,0)→(1,0) and point (0,1) give 1.
            return (point.Y-segp1.Y)*(segp2.X-segp1.X) - (point.X-segp1.X)*(segp2.Y-segp1.Y);
        }

        public static Vector2 GetLineSegmentOffset(Vector2 segp1, Vector2 segp2, float parallelOffset, float normalOffset)
        {
            Vector2 offset;
            GetLineSegmentOffset(ref segp1, ref segp2, parallelOffset, normalOffset, out offset);
            return offset;
        }

        public static void GetLineSegmentOffset(ref Vector2 segp1, ref Vector2 segp2, float parallelOffset, float normalOffset, out Vector2 segmentOffset)
        {
            Vector2 p = segp2 - segp1;
            p.Normalize();

            Vector2 n = new Vector2(-p.Y, p.X);
            // The result is a relative offset along and across the segment; (0,0)→(2,0) with
            // parallel 1 and normal 3 gives (1,3).
            segmentOffset = p*parallelOffset + n*normalOffset;
        }
    
        public static bool FindClosestIntersection(Vector2 segp1, Vector2 segp2, Vector2[] vertices, out Vector2 intersectionPoint)
        {
            intersectionPoint = Vector2.Zero;
            Vector2 interPoint;
            float minDistance = float.MaxValue;

            for (int i = 0; i < vertices.Length; i++)
            {
                int j = i+1;
                // Wraps the last vertex back to the first so the closing edge of the polygon is
                // also tested.
                if (j==vertices.Length) j = 0;
                
                bool intersection = CheckLineSegmentIntersection(ref segp1, ref segp2, ref vertices[i], ref vertices[j], out interPoint);
                if (intersection)
                {
                    // Distance is measured from segp1, so the hit nearest the segment's start
                    // wins.
                    float distance = Vector2.Distance(segp1, interPoint);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        intersectionPoint = interPoint;
                    }
                }
            }

            // Still float.MaxValue only when no edge was hit, including for an empty vertex array.
            return minDistance < float.MaxValue;
        }

        #endregion

        /// <summary>
        /// Returns the bounding rectangle of a collection of points.
        /// </summary>
        public static FloatRect2D GetBoundingRectangle(IEnumerable<Vector2> points)
        {
            FloatRect2D rect = new FloatRect2D();
            rect.Min = new Vector2(float.MaxValue, float.MaxValue);
            // Starts with an inverted box so the first point sets both corners; with no points the
            // result stays inverted.
            rect.Max = new Vector2(float.MinValue, float.MinValue);

            foreach (Vector2 point in points)
            {
                if (point.X < rect.Min.X)
                    rect.Min.X = point.X;

                if (point.Y < rect.Min.Y)
                    rect.Min.Y = point.Y;

                if (point.X > rect.Max.X)
                    rect.Max.X = point.X;

                if (point.Y > rect.Max.Y)
                    rect.Max.Y = point.Y;
            }

            return rect;
        }

        public static Vector2 GetCentroid(IEnumerable<Vector2> points)
        {
            Vector2 centroid = Vector2.Zero;
            foreach (var point in points)
            {
                centroid.X += point.X;
                centroid.Y += point.Y;
            }
            // Averages the points rather than computing an area centroid; Count() enumerates the
            // sequence again, so lazy inputs are recomputed, and empty input divides zero by zero.
            centroid.X /= points.Count();
            centroid.Y /= points.Count();

            return centroid;
        }

        /// <summary>
        /// generates vertices for a square, centered around the origin, with the specified size
        /// in the XY plane
        /// </summary>
        public static Vector2[] GenerateSquareVertices(float size)
        {
            return GenerateRectangleVertices(size, size);            
        }

        /// <summary>
        /// generates vertices for a rectangle, centered around the origin
        /// </summary>
        public static Vector2[] GenerateRectangleVertices(float width, float height)
        {
            return GenerateRectangleVertices(width, height, Vector2.Zero);
        }

        /// <summary>
        /// generates vertices for a rectangle, centered around the specified offset
        /// </summary>
        public static Vector2[] GenerateRectangleVertices(float width, float height, Vector2 offset)
        {
            width /= 2;
            height /= 2;

            Vector2[] vertices = new Vector2[4];
            // Corners run top-right, top-left, bottom-left, bottom-right; width 4, height 2 and
            // offset (1,0) give (3,1), (-1,1), (-1,-1), (3,-1).
            vertices[0] = new Vector2(width, height) + offset;
            vertices[1] = new Vector2(-width, height) + offset;
            vertices[2] = new Vector2(-width, -height) + offset;
            vertices[3] = new Vector2(width, -height) + offset;

            return vertices;
        }

        public static Vector2[] GenerateSymmetricalVertices(Vector2[] srcVertices)
        {
            Vector2[] newVertices = new Vector2[srcVertices.Length * 2];
            srcVertices.CopyTo(newVertices, 0);
            for (int i=0; i<srcVertices.Length; i++)
            {
                // Appends the source in reverse with X negated, so [(1,0),(2,1)] becomes
                // [(1,0),(2,1),(-2,1),(-1,0)] and the outline continues without crossing itself.
                newVertices[srcVertices.Length + i] = srcVertices[srcVertices.Length-(i+1)];
                newVertices[srcVertices.Length + i].X = -newVertices[srcVertices.Length + i].X;
            }

            return newVertices;
        }

        public static Vector2[] GenerateCircleVertices(float radius, int numEdges)
        {
            Vector2[] vertices = new Vector2[numEdges];

            for (int i = 0; i < numEdges; i++)
            {
                float angle = MathHelper.TwoPi * ((float)i / numEdges);
                // Vertex 0 sits at (0, radius) and later vertices move toward -X; the first vertex
                // is not repeated at the end.
                vertices[i] = new Vector2(radius * -(float)Math.Sin(angle), radius * (float)Math.Cos(angle));
            }

            return vertices;
        }

        public static Vector2[] GenerateOvalVertices(float xRadius, float yRadius, int numEdges)
        {
            Vector2[] vertices = new Vector2[numEdges];

            for (int i = 0; i < numEdges; i++)
            {
                float angle = MathHelper.TwoPi * ((float)i / numEdges);
                vertices[i] = new Vector2(xRadius * -(float)Math.Sin(angle), yRadius * (float)Math.Cos(angle));
            }

            return vertices;
        }

        public static Vector2[] GenerateRandomizedCircleVertices(float radius, float randomness, int numEdges)
        {
            // Raises the base radius once, by up to randomness, for the whole shape; each vertex
            // then draws its own extra amount on top.
            radius += (float)Engine.Random.NextDouble() * randomness;

            Vector2[] vertices = new Vector2[numEdges];

            for (int i = 0; i < numEdges; i++)
            {
                float angle = MathHelper.TwoPi * ((float)i / numEdges);
                float radiusOffset = radius + (float)Engine.Random.NextDouble() * randomness;
                vertices[i] = new Vector2(radius * -(float)Math.Sin(angle), radiusOffset * (float)Math.Cos(angle));
            }

            return vertices;
        }

        public static Vector2[] GenerateRandomWalkCircleVertices(float radius, float edgeRandomness, float maxRandomness, int numEdges)
        {
            float radiusOffset = 0;

            Vector2[] vertices = new Vector2[numEdges];

            for (int i = 0; i < numEdges; i++)
            {
                float angle = MathHelper.TwoPi * ((float)i / numEdges);
                // Random walk: each vertex moves the offset by a uniform step in [-edgeRandomness,
                // edgeRandomness), so neighbouring vertices differ only gradually.
                radiusOffset += -edgeRandomness + (float)Engine.Random.NextDouble() * edgeRandomness*2;

                // Clamps the accumulated offset; with steps of +0.4 and max 1, the offsets go 0.4,
                // 0.8, then 1.2 is cut to 1.
                if (radiusOffset > maxRandomness)
                    radiusOffset = maxRandomness;
                else if (radiusOffset < -maxRandomness)
                    radiusOffset = -maxRandomness;

                float rad = radius + radiusOffset;

                vertices[i] = new Vector2(radius * -(float)Math.Sin(angle), rad * (float)Math.Cos(angle));
            }

            return vertices;
        }

        public static Vector2[] GenerateStarVertices(float outerRadius, float innerRadius, int numPoints)
        {
            // Outer and inner vertices alternate, so there are two per point.
            Vector2[] vertices = new Vector2[numPoints * 2];

            float angleIncrement = MathHelper.TwoPi / numPoints;
            float halfAngle = angleIncrement / 2;

            float angle = 0;

            for (int i = 0; i < numPoints; i++)
            {
                vertices[i * 2] = new Vector2(outerRadius * -(float)Math.Sin(angle), outerRadius * (float)Math.Cos(angle));
                // Inner vertices sit half a step after each tip; five points give tips every 72°
                // and inner vertices at 36°, 108° and so on.
                vertices[i * 2 + 1] = new Vector2(innerRadius * -(float)Math.Sin(angle + halfAngle), innerRadius * (float)Math.Cos(angle + halfAngle));

                angle += angleIncrement;

            }

            return vertices;
        }

        public static Vector2[] GenerateRingVertices(float innerRadius, float outerRadius, int numEdges)
        {
            Vector2[] outerVertices = GenerateCircleVertices(outerRadius, numEdges);
            Vector2[] innerVertices = GenerateCircleVertices(innerRadius, numEdges);

            // Layout for numEdges 4: outer0..outer3, outer0 again, then inner0, inner3, inner2,
            // inner1, inner0, which is one outline joined to the inner circle by a bridge.
            Vector2[] vertices = new Vector2[numEdges * 2 + 2];
            outerVertices.CopyTo(vertices, 0);
            vertices[numEdges] = vertices[0];
            // The Linq Reverse returns a new sequence, so innerVertices itself keeps its order.
            innerVertices.Reverse().ToArray().CopyTo(vertices, numEdges+2);
            // Slot numEdges+1 copies the last reversed inner vertex, inner0, so the bridge from
            // the closed outer loop lands where the inner loop starts and ends.
            vertices[numEdges + 1] = vertices[numEdges*2+1];

            return vertices;
        }

        public static Vector2[] GenerateRingTriangleStrip(float innerRadius, float outerRadius, int numEdges)
        {
            Vector2[] outerVertices = GenerateCircleVertices(outerRadius, numEdges);
            Vector2[] innerVertices = GenerateCircleVertices(innerRadius, numEdges);

            Vector2[] vertices = new Vector2[numEdges * 2 + 2];
            // Alternates inner and outer vertices; numEdges 3 gives i0,o0,i1,o1,i2,o2 and then
            // i0,o0 again, 8 vertices forming 6 triangles.
            for (int i=0; i<numEdges; i++)
            {
                vertices[i*2] = innerVertices[i];
                vertices[i*2+1] = outerVertices[i];
            }
            vertices[numEdges*2] = innerVertices[0];
            vertices[numEdges*2+1] = outerVertices[0];

            return vertices;
        }

        public static IEnumerable<Vector2> OffsetVertices(IEnumerable<Vector2> srcVertices, Vector2 offset)
        {
            // Deferred: the offset is applied when the result is enumerated, and again on each
            // enumeration.
            foreach (var srcVertex in srcVertices)
            {
                yield return srcVertex + offset;
            }
        }

        public static IEnumerable<Vector2> TransformVertices(IEnumerable<Vector2> srcVertices, Matrix transform)
        {
            foreach (var srcVertex in srcVertices)
            {
                yield return Vector2.Transform(srcVertex, transform);
            }
        }

        public static IEnumerable<Vector2> HermiteInterpolate(IList<Vector2> controlPoints, int steps)
        {
            // With fewer than three control points the input is returned unchanged and not
            // smoothed.
            if (controlPoints.Count() < 3)
            {
                for (int i = 0; i < controlPoints.Count(); i++)
                    yield return controlPoints[i];

                yield break;
            }

            // Treats the points as a closed loop; the last segment runs from the final point back
            // to the first.
            for (int i = 0; i < controlPoints.Count(); i++)
            {
                int idx1 = i+1;
                if (idx1 == controlPoints.Count()) idx1 = 0;

                Vector2 tangent1 = Util.GetTangent(controlPoints, i);
                Vector2 tangent2 = Util.GetTangent(controlPoints, idx1);

                for (int j = 0; j < steps; j++)
                {
                    // t runs from 1/steps to 1, so each segment skips its start point and ends
                    // exactly on idx1, giving Count·steps points with controlPoints[0] last.
                    yield return Vector2.Hermite(controlPoints[i], tangent1, controlPoints[idx1], tangent2, (float)(j+1)/steps);
                }
            }
        }

        private static Vector2 GetTangent(IList<Vector2> points, int pos)
        {
            int nextIdx = pos+1;
            int prevIdx = pos-1;

            if (nextIdx == points.Count()) nextIdx = 0;

            if (prevIdx < 0) prevIdx = points.Count()-1;

            // Half the difference between the neighbours, wrapped at both ends; for
            // (0,0),(1,0),(1,1) the tangent at index 0 is 0.5·((1,0)-(1,1)) = (0,-0.5).
            return 0.5f * (points[nextIdx] - points[prevIdx]);
        }

        /// <summary>
        /// this method subdivides a list of vertices by adding more vertices between the edges make
        /// the edges no longer than the passed in minEdgeLength.
        /// </summary>
        public static List<Vector2> SubdivideVertices(IEnumerable<Vector2> sourceVertices, float minEdgeLength)
        {
            List<Vector2> vertices = new List<Vector2>();
            Vector2 lastVertex = Vector2.Zero;
            Vector2 firstVertex = Vector2.Zero;
            bool first = true;
            
            foreach (Vector2 vertex in sourceVertices)
            {
                if (first)
                {
                    firstVertex = vertex;
                    first = false;
                }
                else
                {
                    //calculate how many vertices we need
                    AddEdges(lastVertex, vertex, minEdgeLength, vertices);
                }

                lastVertex = vertex;
            }

            // Closes the loop with the edge from the last vertex back to the first.
            AddEdges(lastVertex, firstVertex, minEdgeLength, vertices);

            return vertices;
        }

        private static void AddEdges(Vector2 vertex1, Vector2 vertex2, float minEdgeLength, List<Vector2> outVertices)
        {
            // Only the edge's start vertex is added; the end vertex comes from the next call.
            outVertices.Add(vertex1);

            float vertexSpan = Vector2.Distance(vertex1, vertex2);
            if (vertexSpan > minEdgeLength)
            {

                // Inserts ceil(span/minEdgeLength) evenly spaced points; span 10 and minEdgeLength
                // 3 give 4 points at t = 1/5..4/5, so the pieces are 2 long. An edge exactly
                // minEdgeLength long is left whole.
                int numVerticesNeeded = (int)Math.Ceiling(vertexSpan / minEdgeLength);

                for (int i = 0; i < numVerticesNeeded; i++)
                {
                    outVertices.Add(Vector2.Lerp(vertex1, vertex2, (float)(i + 1) / (numVerticesNeeded + 1)));
                }
            }

        }

        public static Vector2 GetRandomPosition(Vector2 lowerLeft, Vector2 upperRight)
        {
            // Each axis uses its own random fraction between the two corners.
            return new Vector2(
                MathUtil.Lerp(lowerLeft.X, upperRight.X, (float)Engine.Random.NextDouble()),
                MathUtil.Lerp(lowerLeft.Y, upperRight.Y, (float)Engine.Random.NextDouble())
                );
        }

        public static void CalculateTextureCoordinates(Vector2[] points, VertexPositionNormalColoredTexture[] vertices, int numVertices, float scaleFactor)
        {
            // The box comes from points, but only the first numVertices entries of vertices are
            // written.
            FloatRect2D rect = Util.GetBoundingRectangle(points);
            for (int i = 0; i < numVertices; i++)
            {
                vertices[i].TextureCoordinate = new Vector2(
                    ((vertices[i].Position.X - rect.Min.X)) * scaleFactor,
                   ((1.0f - (vertices[i].Position.Y - rect.Min.Y))*scaleFactor)
                    );
            }
        }

        public static void CalculateTextureCoordinates(Vector2[] points, VertexPositionNormalColoredTexture[] vertices, int numVertices)
        {
            // Maps the bounding box of points onto [0,1] in both axes, with V flipped so larger Y
            // gives smaller V; box (0,0)-(4,2) and position (1,0.5) give (0.25, 0.75).
            FloatRect2D rect = Util.GetBoundingRectangle(points);

            float width = rect.Max.X-rect.Min.X;
            float height = rect.Max.Y-rect.Min.Y;
            for (int i = 0; i < numVertices; i++)
            {
                vertices[i].TextureCoordinate = new Vector2(
                    (vertices[i].Position.X-rect.Min.X)/width
                   ,1.0f-((vertices[i].Position.Y-rect.Min.Y)/height)
                    );
            }
        }

        public static void Randomize(IList src, IList dest)
        {
            // Works on a copy, so src is left intact; dest is appended to and not cleared.
            IList copy = new ArrayList(src);
            for (int i = copy.Count, n = 0; n < i; n++)
            {
                // Picks a random remaining element and removes it, which appends a random
                // permutation of src.
                int pos = Engine.Random.Next(copy.Count);
                dest.Add(copy[pos]);
                copy.RemoveAt(pos);
            }
        }

        public static float GetRandomPercentDeviation(float value, float maxPercentDeviation)
        {
            // maxPercentDeviation is a fraction: 0.2 gives a factor in [-0.2, 0.2), so a value of
            // 10 ends up between 8 and 12.
            float percentDev = -maxPercentDeviation + (float)Engine.Random.NextDouble() * maxPercentDeviation * 2;
            return value + value * percentDev;
        }

        /// <summary>
        /// Extension method that scales R, G and B and keeps alpha; each channel is clamped at 255.
        /// </summary>
        public static Color GetScaledColor(this Color color, float scaleFactor)
        {
            return new Color(
                ScaleColorComponent(color.R, scaleFactor),
                ScaleColorComponent(color.G, scaleFactor),
                ScaleColorComponent(color.B, scaleFactor),
                color.A
                );
        }

        private static byte ScaleColorComponent(byte component, float scaleFactor)
        {
            float scaledComponent = component * scaleFactor;
            // 200 × 1.5 = 300, which is clamped to 255 before the byte cast.
            if (scaledComponent > 255) return 255;
            return (byte)scaledComponent;
        }

        public static Color GetColorScaledToWhite(Color color, float lerp)
        {
            return new Color(
                LerpColorComponentToWhite(color.R, lerp),
                LerpColorComponentToWhite(color.G, lerp),
                LerpColorComponentToWhite(color.B, lerp),
                color.A
                );
        }

        public static byte LerpColorComponentToWhite(byte component, float lerp)
        {
            // Moves the channel toward 255 by the fraction lerp; 100 with lerp 0.5 adds (byte)77.5
            // = 77, giving 177.
            return (byte)(component + (byte)((lerp) * (255 - component)));
        }
    }
}
