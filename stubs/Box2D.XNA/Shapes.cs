// Working replacement for Box2D.XNA, written from the game's calls (not from any engine's source).
// Collision shapes: circles, convex polygons and two-sided edges (two-vertex polygons).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	/// <summary>
	/// Base of all shapes. _radius is the circle radius, or the skin around a polygon.
	/// </summary>
	public abstract class Shape
	{
		public float _radius;

		internal abstract Shape Clone();

		// Mass, centroid (local) and rotational inertia about the body origin.
		internal abstract void ComputeMass(float density, out float mass, out Vector2 center, out float inertia);

		internal abstract void ComputeAabb(Body body, float margin, out float minX, out float minY, out float maxX, out float maxY);

		// Half of the thinnest width; used to size sub-steps against tunnelling.
		internal abstract float Extent();

		// Farthest point from the body origin.
		internal abstract float Reach();
	}

	public class CircleShape : Shape
	{
		public Vector2 _p;

		public CircleShape()
		{
		}

		internal override Shape Clone()
		{
			CircleShape c = new CircleShape();
			c._radius = _radius;
			c._p = _p;
			return c;
		}

		internal override void ComputeMass(float density, out float mass, out Vector2 center, out float inertia)
		{
			mass = density * (float)Math.PI * _radius * _radius;
			center = _p;
			inertia = mass * (0.5f * _radius * _radius + _p.X * _p.X + _p.Y * _p.Y);
		}

		internal override void ComputeAabb(Body body, float margin, out float minX, out float minY, out float maxX, out float maxY)
		{
			Vector2 c = body.ToWorld(_p);
			float r = _radius + margin;
			minX = c.X - r;
			minY = c.Y - r;
			maxX = c.X + r;
			maxY = c.Y + r;
		}

		internal override float Extent()
		{
			return _radius;
		}

		internal override float Reach()
		{
			return _p.Length() + _radius;
		}
	}

	/// <summary>
	/// Convex polygon (CCW after Set) with a small skin. Two vertices make a two-sided edge.
	/// A non-convex outline falls back to a closed loop of edges (_chain).
	/// </summary>
	public class PolygonShape : Shape
	{
		internal const float Skin = 0.01f;

		internal Vector2[] _vertices = new Vector2[0];
		internal Vector2[] _normals = new Vector2[0];
		internal int _vertexCount;
		internal PolygonShape[] _chain;
		private float extent;

		public PolygonShape()
		{
			_radius = Skin;
		}

		internal override Shape Clone()
		{
			PolygonShape p = new PolygonShape();
			p._radius = _radius;
			p._vertices = (Vector2[])_vertices.Clone();
			p._normals = (Vector2[])_normals.Clone();
			p._vertexCount = _vertexCount;
			p._chain = _chain;
			p.extent = extent;
			return p;
		}

		/// <summary>
		/// Takes the first count vertices. Clockwise input is reversed; a non-convex or flat
		/// outline becomes a loop of edges.
		/// </summary>
		public void Set(Vector2[] vertices, int count)
		{
			_chain = null;
			if (vertices == null)
				count = 0;
			count = Math.Min(count, vertices == null ? 0 : vertices.Length);

			// Drop repeated points (and a closing point equal to the first).
			List<Vector2> pts = new List<Vector2>(count);
			for (int i = 0; i < count; i++)
			{
				if (pts.Count > 0 && DistSq(pts[pts.Count - 1], vertices[i]) < 1e-8f)
					continue;
				pts.Add(vertices[i]);
			}
			while (pts.Count > 2 && DistSq(pts[0], pts[pts.Count - 1]) < 1e-8f)
				pts.RemoveAt(pts.Count - 1);

			if (pts.Count == 0)
			{
				_vertices = new Vector2[0];
				_normals = new Vector2[0];
				_vertexCount = 0;
				extent = 0;
				return;
			}
			if (pts.Count <= 2)
			{
				SetAsEdge(pts[0], pts[pts.Count - 1]);
				return;
			}

			float area = 0;
			for (int i = 0; i < pts.Count; i++)
			{
				Vector2 a = pts[i], b = pts[(i + 1) % pts.Count];
				area += a.X * b.Y - a.Y * b.X;
			}
			if (area < 0)
				pts.Reverse();

			int n = pts.Count;
			_vertices = pts.ToArray();
			_vertexCount = n;
			_normals = new Vector2[n];
			for (int i = 0; i < n; i++)
				_normals[i] = EdgeNormal(_vertices[i], _vertices[(i + 1) % n]);

			// Convexity: every turn must be to the left (small tolerance for collinear points).
			bool convex = Math.Abs(area) > 1e-6f;
			for (int i = 0; i < n && convex; i++)
			{
				Vector2 e1 = _vertices[(i + 1) % n] - _vertices[i];
				Vector2 e2 = _vertices[(i + 2) % n] - _vertices[(i + 1) % n];
				float cr = e1.X * e2.Y - e1.Y * e2.X;
				if (cr < -1e-5f * e1.Length() * e2.Length())
					convex = false;
			}

			if (!convex)
			{
				_chain = new PolygonShape[n];
				for (int i = 0; i < n; i++)
				{
					_chain[i] = new PolygonShape();
					_chain[i].SetAsEdge(_vertices[i], _vertices[(i + 1) % n]);
				}
				extent = _radius;
				return;
			}

			// Thinnest width over all face normals.
			float minWidth = float.MaxValue;
			for (int i = 0; i < n; i++)
			{
				float w = 0;
				for (int j = 0; j < n; j++)
					w = Math.Max(w, Dot(_normals[i], _vertices[i] - _vertices[j]));
				minWidth = Math.Min(minWidth, w);
			}
			extent = 0.5f * minWidth + _radius;
		}

		/// <summary>
		/// A two-sided segment: two vertices whose normals point both ways.
		/// </summary>
		public void SetAsEdge(Vector2 v1, Vector2 v2)
		{
			_chain = null;
			_vertices = new Vector2[] { v1, v2 };
			Vector2 n = EdgeNormal(v1, v2);
			_normals = new Vector2[] { n, -n };
			_vertexCount = 2;
			extent = _radius;
		}

		internal override void ComputeMass(float density, out float mass, out Vector2 center, out float inertia)
		{
			mass = 0;
			inertia = 0;
			center = Vector2.Zero;
			int n = _vertexCount;
			if (n < 3)
				return;

			// Triangle fan around the first vertex; signed areas also suit a non-convex outline.
			Vector2 s = _vertices[0];
			float area = 0, cx = 0, cy = 0, i0 = 0;
			for (int i = 1; i < n - 1; i++)
			{
				Vector2 e1 = _vertices[i] - s;
				Vector2 e2 = _vertices[i + 1] - s;
				float d = e1.X * e2.Y - e1.Y * e2.X;
				float a = 0.5f * d;
				area += a;
				cx += a * (e1.X + e2.X) / 3f;
				cy += a * (e1.Y + e2.Y) / 3f;
				i0 += d / 12f * (Dot(e1, e1) + Dot(e1, e2) + Dot(e2, e2));
			}
			if (Math.Abs(area) < 1e-9f)
				return;
			Vector2 cLocal = new Vector2(cx / area, cy / area);
			center = s + cLocal;
			mass = density * area;
			// Inertia about s, moved to the origin through the centroid.
			inertia = density * i0 + mass * (Dot(center, center) - Dot(cLocal, cLocal));
		}

		internal override void ComputeAabb(Body body, float margin, out float minX, out float minY, out float maxX, out float maxY)
		{
			minX = minY = float.MaxValue;
			maxX = maxY = -float.MaxValue;
			for (int i = 0; i < _vertexCount; i++)
			{
				Vector2 v = body.ToWorld(_vertices[i]);
				if (v.X < minX) minX = v.X;
				if (v.Y < minY) minY = v.Y;
				if (v.X > maxX) maxX = v.X;
				if (v.Y > maxY) maxY = v.Y;
			}
			if (_vertexCount == 0)
			{
				minX = maxX = body.origin.X;
				minY = maxY = body.origin.Y;
			}
			float r = _radius + margin;
			minX -= r;
			minY -= r;
			maxX += r;
			maxY += r;
		}

		internal override float Extent()
		{
			return extent;
		}

		internal override float Reach()
		{
			float r = 0;
			for (int i = 0; i < _vertexCount; i++)
				r = Math.Max(r, _vertices[i].Length());
			return r + _radius;
		}

		private static Vector2 EdgeNormal(Vector2 a, Vector2 b)
		{
			Vector2 e = b - a;
			float len = e.Length();
			if (len < 1e-9f)
				return new Vector2(0, 1);
			return new Vector2(e.Y / len, -e.X / len);
		}

		private static float Dot(Vector2 a, Vector2 b)
		{
			return a.X * b.X + a.Y * b.Y;
		}

		private static float DistSq(Vector2 a, Vector2 b)
		{
			float dx = a.X - b.X, dy = a.Y - b.Y;
			return dx * dx + dy * dy;
		}
	}
}
