// Working replacement for Box2D.XNA, written from the game's calls (not from any engine's source).
// Narrow phase: circle-circle, polygon/edge-circle and polygon-polygon (separating axes + clipping).
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	/// <summary>
	/// In this stub, Evaluate fills an internal Patch with world-space points placed midway between
	/// the two surfaces, plus a separation for each point. The public Box2D.XNA collision routines
	/// instead fill a Manifold that holds body-local points and a manifold type. This stub also
	/// accepts polygons that carry a chain of edge segments and keeps the deepest contact among
	/// those edges. Box2D.XNA polygon shapes are convex only.
	/// </summary>
	internal static class Narrowphase
	{
		[ThreadStatic]
		private static Patch circleScratch;
		[ThreadStatic]
		private static Vector2[] bufV;
		[ThreadStatic]
		private static Vector2[] bufN;

		/// <summary>
		/// Fills m for the current poses; m.count is 0 when the shapes (with skins) do not touch.
		/// </summary>
		public static void Evaluate(Fixture fa, Fixture fb, Patch m)
		{
			m.count = 0;
			CircleShape ca = fa.shape as CircleShape;
			CircleShape cb = fb.shape as CircleShape;
			if (ca != null && cb != null)
			{
				CircleCircle(fa.body, ca, fb.body, cb, m);
			}
			else if (ca == null && cb != null)
			{
				PolygonCircle(fa.body, (PolygonShape)fa.shape, fb.body, cb, m);
			}
			else if (ca != null)
			{
				PolygonCircle(fb.body, (PolygonShape)fb.shape, fa.body, ca, m);
				m.normal = -m.normal;
			}
			else
			{
				PolygonPolygon(fa.body, (PolygonShape)fa.shape, fb.body, (PolygonShape)fb.shape, m);
			}
		}

		private static void CircleCircle(Body ba, CircleShape ca, Body bb, CircleShape cb, Patch m)
		{
			Vector2 pa = ba.ToWorld(ca._p);
			Vector2 pb = bb.ToWorld(cb._p);
			float dx = pb.X - pa.X, dy = pb.Y - pa.Y;
			float total = ca._radius + cb._radius;
			float dsq = dx * dx + dy * dy;
			if (dsq > total * total)
				return;
			float len = (float)Math.Sqrt(dsq);
			Vector2 n = len > 1e-9f ? new Vector2(dx / len, dy / len) : new Vector2(0, 1);
			float sep = len - total;
			m.count = 1;
			m.normal = n;
			m.points[0] = pa + n * (ca._radius + 0.5f * sep);
			m.separations[0] = sep;
		}

		// Normal points from the polygon to the circle.
		private static void PolygonCircle(Body bp, PolygonShape poly, Body bc, CircleShape circ, Patch m)
		{
			m.count = 0;
			if (poly._chain != null)
			{
				// Non-convex outline: deepest of its edges.
				Patch tmp = circleScratch ?? (circleScratch = new Patch());
				foreach (PolygonShape seg in poly._chain)
				{
					PolygonCircle(bp, seg, bc, circ, tmp);
					if (tmp.count > 0 && (m.count == 0 || tmp.separations[0] < m.separations[0]))
						Copy(tmp, m);
				}
				return;
			}

			int n = poly._vertexCount;
			if (n == 0)
				return;
			Vector2[] vs = poly._vertices;
			Vector2[] ns = poly._normals;
			Vector2 c = bp.ToLocal(bc.ToWorld(circ._p));
			float total = poly._radius + circ._radius;

			int best = 0;
			float sepMax = -float.MaxValue;
			for (int i = 0; i < n; i++)
			{
				float s = Dot(ns[i], c - vs[i]);
				if (s > total)
					return;
				if (s > sepMax)
				{
					sepMax = s;
					best = i;
				}
			}

			Vector2 v1 = vs[best], v2 = vs[(best + 1) % n];
			Vector2 nl, q;
			float sep;
			if (n > 2 && sepMax < 1e-6f)
			{
				// Centre inside the polygon core: push out through the nearest face.
				nl = ns[best];
				q = c - nl * sepMax;
				sep = sepMax - total;
			}
			else
			{
				float u1 = Dot(c - v1, v2 - v1);
				float u2 = Dot(c - v2, v1 - v2);
				if (u1 <= 0 || u2 <= 0)
				{
					q = u1 <= 0 ? v1 : v2;
					Vector2 d = c - q;
					float dsq = d.X * d.X + d.Y * d.Y;
					if (dsq > total * total)
						return;
					float len = (float)Math.Sqrt(dsq);
					nl = len > 1e-9f ? d / len : ns[best];
					sep = len - total;
				}
				else
				{
					nl = ns[best];
					q = c - nl * sepMax;
					sep = sepMax - total;
				}
			}

			Vector2 mid = (q + c + nl * (poly._radius - circ._radius)) * 0.5f;
			m.count = 1;
			m.normal = bp.Rotate(nl);
			m.points[0] = bp.ToWorld(mid);
			m.separations[0] = sep;
		}

		private static void PolygonPolygon(Body ba, PolygonShape pa, Body bb, PolygonShape pb, Patch m)
		{
			m.count = 0;
			if (pa._chain != null || pb._chain != null)
			{
				// Deepest result over the edges of a non-convex outline (rare).
				Patch tmp = new Patch();
				PolygonShape[] segs = pa._chain ?? pb._chain;
				foreach (PolygonShape seg in segs)
				{
					if (pa._chain != null)
						PolygonPolygon(ba, seg, bb, pb, tmp);
					else
						PolygonPolygon(ba, pa, bb, seg, tmp);
					if (tmp.count > 0 && (m.count == 0 || MinSep(tmp) < MinSep(m)))
						Copy(tmp, m);
				}
				return;
			}

			int nA = pa._vertexCount, nB = pb._vertexCount;
			if (nA == 0 || nB == 0)
				return;

			// B in A's frame.
			if (bufV == null || bufV.Length < nB)
			{
				bufV = new Vector2[Math.Max(8, nB)];
				bufN = new Vector2[Math.Max(8, nB)];
			}
			Vector2[] vb = bufV, nb = bufN;
			for (int j = 0; j < nB; j++)
			{
				vb[j] = ba.ToLocal(bb.ToWorld(pb._vertices[j]));
				Vector2 d = bb.Rotate(pb._normals[j]);
				nb[j] = new Vector2(ba.cos * d.X + ba.sin * d.Y, -ba.sin * d.X + ba.cos * d.Y);
			}

			float total = pa._radius + pb._radius;
			int ia, ib;
			float sA = MaxSeparation(pa._vertices, pa._normals, nA, vb, nB, out ia);
			if (sA > total)
				return;
			float sB = MaxSeparation(vb, nb, nB, pa._vertices, nA, out ib);
			if (sB > total)
				return;

			bool flip = sB > sA + 1e-3f;
			Vector2[] rv = flip ? vb : pa._vertices;
			Vector2[] rn = flip ? nb : pa._normals;
			int rc = flip ? nB : nA;
			int ri = flip ? ib : ia;
			Vector2[] iv = flip ? pa._vertices : vb;
			Vector2[] inn = flip ? pa._normals : nb;
			int ic = flip ? nA : nB;
			float incR = flip ? pa._radius : pb._radius;

			Vector2 n = rn[ri];
			Vector2 v1 = rv[ri], v2 = rv[(ri + 1) % rc];

			// Incident face: the one most against the reference normal.
			int j0 = 0;
			float minDot = float.MaxValue;
			for (int j = 0; j < ic; j++)
			{
				float d = Dot(inn[j], n);
				if (d < minDot)
				{
					minDot = d;
					j0 = j;
				}
			}
			Vector2 w1 = iv[j0], w2 = iv[(j0 + 1) % ic];

			// Clip the incident segment to the reference face's side planes.
			Vector2 t = new Vector2(-n.Y, n.X);
			if (!Clip(ref w1, ref w2, -t, -Dot(t, v1) + total))
				return;
			if (!Clip(ref w1, ref w2, t, Dot(t, v2) + total))
				return;

			Vector2 nWorld = ba.Rotate(flip ? -n : n);
			Vector2 w = w1;
			for (int k = 0; k < 2; k++)
			{
				float sep = Dot(n, w - v1) - total;
				if (sep <= 0 && m.count < 2)
				{
					Vector2 mid = w - n * (incR + 0.5f * sep);
					m.points[m.count] = ba.ToWorld(mid);
					m.separations[m.count] = sep;
					m.count++;
				}
				w = w2;
				if (k == 0 && DistSq(w1, w2) < 1e-10f)
					break;
			}
			m.normal = nWorld;
		}

		// Largest over faces of poly 1 of the smallest distance of poly 2's vertices to that face.
		private static float MaxSeparation(Vector2[] v1, Vector2[] n1, int c1, Vector2[] v2, int c2, out int index)
		{
			index = 0;
			float best = -float.MaxValue;
			for (int i = 0; i < c1; i++)
			{
				float s = float.MaxValue;
				for (int j = 0; j < c2; j++)
					s = Math.Min(s, Dot(n1[i], v2[j] - v1[i]));
				if (s > best)
				{
					best = s;
					index = i;
				}
			}
			return best;
		}

		// Keeps the part of segment a-b with dot(n, p) <= offset.
		private static bool Clip(ref Vector2 a, ref Vector2 b, Vector2 n, float offset)
		{
			float da = Dot(n, a) - offset;
			float db = Dot(n, b) - offset;
			if (da > 0 && db > 0)
				return false;
			if (da > 0)
				a = a + (b - a) * (da / (da - db));
			else if (db > 0)
				b = b + (a - b) * (db / (db - da));
			return true;
		}

		private static float MinSep(Patch p)
		{
			float s = p.separations[0];
			if (p.count > 1 && p.separations[1] < s)
				s = p.separations[1];
			return s;
		}

		private static void Copy(Patch from, Patch to)
		{
			to.count = from.count;
			to.normal = from.normal;
			for (int i = 0; i < from.count; i++)
			{
				to.points[i] = from.points[i];
				to.separations[i] = from.separations[i];
			}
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
