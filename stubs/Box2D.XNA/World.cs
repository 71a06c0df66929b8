// Working replacement for Box2D.XNA, written from the game's calls (not from any engine's source).
// The world: bodies, joints, contact bookkeeping and callbacks, a sub-stepped sequential-impulse
// solver, and island sleeping. Static fixtures sit in a uniform grid; moving bodies are paired
// brute force (the game has a few dozen at most).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public class World
	{
		// Tuning (game units: lengths ~1..100, ball radius ~1.5).
		private const float LinearSlop = 0.005f;
		private const float Baumgarte = 0.2f;
		private const float MaxLinearCorrection = 0.2f;
		private const float VelocityThreshold = 1f;
		private const float MaxTranslation = 2f;
		private const float MaxRotation = 0.5f * (float)Math.PI;
		private const float TimeToSleep = 0.5f;
		private const float LinearSleepTolerance = 0.01f;
		private const float AngularSleepTolerance = 2f / 180f * (float)Math.PI;
		private const float AabbMargin = 0.1f;
		private const float CellSize = 8f;
		private const int MaxCellsPerFixture = 1024;
		private const int MaxSubsteps = 16;
		private const float SubstepFraction = 0.35f;
		private const float MinExtent = 0.05f;

		private static bool suppressRebalance;

		/// <summary>
		/// Kept for the game; it has no effect here.
		/// </summary>
		public static bool SuppressRebalance
		{
			get { return suppressRebalance; }
			set { suppressRebalance = value; }
		}

		public Vector2 Gravity { get; set; }

		public IContactListener ContactListener { get; set; }

		internal bool locked;
		internal bool gridDirty = true;

		private readonly bool allowSleep;
		private readonly List<Body> bodies = new List<Body>();
		private readonly List<Joint> joints = new List<Joint>();
		private readonly List<Contact> contacts = new List<Contact>();
		private readonly Dictionary<long, Contact> contactMap = new Dictionary<long, Contact>();
		private readonly List<Body> movers = new List<Body>();
		private readonly List<Contact> solveContacts = new List<Contact>();
		private readonly List<Joint> solveJoints = new List<Joint>();
		private readonly List<Contact> endedWithImpulse = new List<Contact>();
		private readonly List<Action> deferred = new List<Action>();
		private readonly Dictionary<long, List<Fixture>> grid = new Dictionary<long, List<Fixture>>();
		private readonly List<Fixture> bigStatics = new List<Fixture>();
		private readonly Patch scratch = new Patch();
		private ContactImpulse impulse;
		private Manifold emptyManifold;
		private int stamp, queryStamp, substepCounter;
		private float prevH;
		private int[] parent = new int[16];
		private float[] islandSleep = new float[16];
		private bool[] islandAwake = new bool[16];

		public World(Vector2 gravity, bool doSleep)
		{
			Gravity = gravity;
			allowSleep = doSleep;
			impulse.normalImpulses = new float[2];
			impulse.tangentImpulses = new float[2];
		}

		public Body CreateBody(BodyDef def)
		{
			// Box2D.XNA refuses to create a body while the world is locked inside Step and returns
			// null. This stub never checks locked, so a call from a contact callback adds the body
			// at once.
			Body b = new Body(this, def);
			bodies.Add(b);
			gridDirty = true;
			return b;
		}

		public Joint CreateJoint(JointDef def)
		{
			RevoluteJointDef rdef = def as RevoluteJointDef;
			// Box2D.XNA builds distance, prismatic, pulley, gear, weld, mouse and other joint
			// types from their defs. This stub accepts only RevoluteJointDef and throws for every
			// other def.
			if (rdef == null)
				throw new NotSupportedException("Only revolute joints are supported.");
			RevoluteJoint j = new RevoluteJoint(rdef);
			// As with CreateBody, there is no locked check here, unlike Box2D.XNA, which returns
			// null during Step.
			joints.Add(j);
			j.bodyA.joints.Add(j);
			j.bodyB.joints.Add(j);
			j.bodyA.Wake();
			j.bodyB.Wake();
			return j;
		}

		/// <summary>
		/// Advances the world by dt seconds. dt = 0 only updates contacts (Begin/End).
		/// </summary>
		public void Step(float dt, int velocityIterations, int positionIterations)
		{
			if (locked)
				return;
			if (!(dt > 0))
				dt = 0;
			velocityIterations = Math.Max(1, velocityIterations);
			positionIterations = Math.Max(1, positionIterations);
			locked = true;
			try
			{
				if (gridDirty)
					RebuildGrid();
				GatherMovers();

				if (dt == 0)
				{
					Collide(true);
				}
				else
				{
					float remaining = dt;
					// Box2D.XNA solves once per Step and catches fast bodies with time-of-impact
					// sub-steps. This stub has no time-of-impact pass. It cuts dt into up to
					// MaxSubsteps pieces sized by ChooseSubstep and runs the full velocity and
					// position iterations in each piece. It also collides again before each piece,
					// so Begin/End and PreSolve can fire several times within one Step.
					for (int sub = 0; remaining > 0; sub++)
					{
						Collide(sub == 0);
						PropagateWake();
						float h = ChooseSubstep(remaining, sub);
						SolveSubstep(h, velocityIterations, positionIterations);
						remaining = h < remaining ? remaining - h : 0;
					}
					ReportImpulses();
					if (allowSleep)
						UpdateSleep(dt);
					for (int i = 0; i < movers.Count; i++)
					{
						movers[i].force = Vector2.Zero;
						movers[i].torque = 0;
					}
				}
			}
			finally
			{
				locked = false;
				RunDeferred();
			}
		}

		// ---- bookkeeping used by Body and Fixture ----

		// Structural changes asked for during Step run right after it.
		internal void Defer(Action action)
		{
			lock (deferred)
				deferred.Add(action);
		}

		private void RunDeferred()
		{
			while (true)
			{
				Action[] todo;
				lock (deferred)
				{
					if (deferred.Count == 0)
						return;
					todo = deferred.ToArray();
					deferred.Clear();
				}
				foreach (Action a in todo)
					a();
			}
		}

		internal void FixtureAdded(Body b)
		{
			gridDirty = true;
			b.Wake();
		}

		internal void Teleported(Body b)
		{
			if (b.type == BodyType.Static)
			{
				gridDirty = true;
				WakeTouching(b);
			}
			else
			{
				b.Wake();
			}
		}

		// Wakes a body and everything it has a contact with (used after filter or pose changes).
		internal void WakeTouching(Body b)
		{
			b.Wake();
			for (int i = 0; i < contacts.Count; i++)
			{
				Contact c = contacts[i];
				if (c.fixtureA.body == b)
					c.fixtureB.body.Wake();
				else if (c.fixtureB.body == b)
					c.fixtureA.body.Wake();
			}
		}

		// Removes all contacts of a body, ending the touching ones.
		internal void DestroyContactsOf(Body b)
		{
			for (int i = contacts.Count - 1; i >= 0; i--)
			{
				if (i >= contacts.Count)
					continue;
				Contact c = contacts[i];
				if (c.fixtureA.body == b || c.fixtureB.body == b)
				{
					c.fixtureA.body.Wake();
					c.fixtureB.body.Wake();
					Destroy(c);
				}
			}
		}

		private void Destroy(Contact c)
		{
			int idx = c.listIndex;
			int last = contacts.Count - 1;
			if (idx <= last && contacts[idx] == c)
			{
				Contact moved = contacts[last];
				contacts[idx] = moved;
				moved.listIndex = idx;
				contacts.RemoveAt(last);
			}
			contactMap.Remove(c.key);
			if (c.solvedThisStep)
				endedWithImpulse.Add(c);
			if (c.touching)
			{
				c.touching = false;
				if (ContactListener != null)
					ContactListener.EndContact(c);
			}
		}

		// ---- broad phase ----

		private static long CellKey(int x, int y)
		{
			return ((long)x << 32) ^ (uint)y;
		}

		private static int Cell(float v)
		{
			return (int)Math.Floor(v / CellSize);
		}

		private void RebuildGrid()
		{
			gridDirty = false;
			foreach (List<Fixture> list in grid.Values)
				list.Clear();
			bigStatics.Clear();
			for (int i = 0; i < bodies.Count; i++)
			{
				Body b = bodies[i];
				if (!b.active || b.type != BodyType.Static)
					continue;
				for (Fixture f = b.fixtureList; f != null; f = f.next)
				{
					f.shape.ComputeAabb(b, AabbMargin, out f.minX, out f.minY, out f.maxX, out f.maxY);
					int x0 = Cell(f.minX), x1 = Cell(f.maxX), y0 = Cell(f.minY), y1 = Cell(f.maxY);
					if ((long)(x1 - x0 + 1) * (y1 - y0 + 1) > MaxCellsPerFixture)
					{
						bigStatics.Add(f);
						continue;
					}
					for (int x = x0; x <= x1; x++)
					{
						for (int y = y0; y <= y1; y++)
						{
							List<Fixture> list;
							long key = CellKey(x, y);
							if (!grid.TryGetValue(key, out list))
							{
								list = new List<Fixture>();
								grid[key] = list;
							}
							list.Add(f);
						}
					}
				}
			}
		}

		private void GatherMovers()
		{
			movers.Clear();
			for (int i = 0; i < bodies.Count; i++)
			{
				Body b = bodies[i];
				b.moverIndex = -1;
				if (!b.active || b.type == BodyType.Static)
					continue;
				b.moverIndex = movers.Count;
				movers.Add(b);

				// Sizes for sub-stepping.
				float extent = float.MaxValue, reach = 0;
				bool poly = false;
				for (Fixture f = b.fixtureList; f != null; f = f.next)
				{
					reach = Math.Max(reach, f.shape.Reach());
					if (f.sensor)
						continue;
					extent = Math.Min(extent, Math.Max(MinExtent, f.shape.Extent()));
					if (f.shape is PolygonShape)
						poly = true;
				}
				b.extent = extent;
				b.reach = reach + b.localCenter.Length();
				b.hasPolygon = poly;
			}
			if (parent.Length < movers.Count)
			{
				int n = Math.Max(movers.Count, parent.Length * 2);
				parent = new int[n];
				islandSleep = new float[n];
				islandAwake = new bool[n];
			}
		}

		private static bool Overlap(Fixture a, Fixture b)
		{
			return a.minX <= b.maxX && b.minX <= a.maxX && a.minY <= b.maxY && b.minY <= a.maxY;
		}

		private static bool ShouldCollide(Fixture fa, Fixture fb)
		{
			Body a = fa.body, b = fb.body;
			if (a == b || !a.active || !b.active)
				return false;
			if (a.type != BodyType.Dynamic && b.type != BodyType.Dynamic)
				return false;
			if (fa.filter.groupIndex == fb.filter.groupIndex && fa.filter.groupIndex != 0)
			{
				if (fa.filter.groupIndex < 0)
					return false;
			}
			else if ((fa.filter.maskBits & fb.filter.categoryBits) == 0 || (fa.filter.categoryBits & fb.filter.maskBits) == 0)
			{
				return false;
			}
			List<Joint> js = a.joints;
			for (int i = 0; i < js.Count; i++)
			{
				Joint j = js[i];
				if (!j.collideConnected && (j.bodyA == b || j.bodyB == b))
					return false;
			}
			return true;
		}

		// Creates (or marks as still overlapping) the contact of a fixture pair.
		private void Touch(Fixture fa, Fixture fb, bool withSensors)
		{
			if (!withSensors && (fa.sensor || fb.sensor))
				return;
			if (!ShouldCollide(fa, fb))
				return;
			long key = fa.id < fb.id ? ((long)fa.id << 32) | (uint)fb.id : ((long)fb.id << 32) | (uint)fa.id;
			Contact c;
			if (!contactMap.TryGetValue(key, out c))
			{
				c = new Contact(fa, fb, key);
				c.listIndex = contacts.Count;
				contacts.Add(c);
				contactMap[key] = c;
			}
			c.seen = stamp;
		}

		/// <summary>
		/// Finds overlapping pairs, updates every contact's touching state and fires Begin/End.
		/// Sensor contacts are only looked at when withSensors is set (once per Step).
		/// </summary>
		private void Collide(bool withSensors)
		{
			stamp++;
			for (int i = 0; i < movers.Count; i++)
			{
				Body b = movers[i];
				b.minX = b.minY = float.MaxValue;
				b.maxX = b.maxY = -float.MaxValue;
				for (Fixture f = b.fixtureList; f != null; f = f.next)
				{
					f.shape.ComputeAabb(b, AabbMargin, out f.minX, out f.minY, out f.maxX, out f.maxY);
					b.minX = Math.Min(b.minX, f.minX);
					b.minY = Math.Min(b.minY, f.minY);
					b.maxX = Math.Max(b.maxX, f.maxX);
					b.maxY = Math.Max(b.maxY, f.maxY);
				}
			}

			// Awake dynamic bodies against static fixtures.
			for (int i = 0; i < movers.Count; i++)
			{
				Body b = movers[i];
				if (b.type != BodyType.Dynamic || !b.awake)
					continue;
				for (Fixture f = b.fixtureList; f != null; f = f.next)
					QueryStatics(f, withSensors);
			}

			// Moving bodies against each other.
			for (int i = 0; i < movers.Count; i++)
			{
				Body a = movers[i];
				for (int k = i + 1; k < movers.Count; k++)
				{
					Body b = movers[k];
					if (!a.awake && !b.awake)
						continue;
					if (a.type != BodyType.Dynamic && b.type != BodyType.Dynamic)
						continue;
					if (a.minX > b.maxX || b.minX > a.maxX || a.minY > b.maxY || b.minY > a.maxY)
						continue;
					for (Fixture fa = a.fixtureList; fa != null; fa = fa.next)
					{
						for (Fixture fb = b.fixtureList; fb != null; fb = fb.next)
						{
							if (Overlap(fa, fb))
								Touch(fa, fb, withSensors);
						}
					}
				}
			}

			// Update contacts; iterate backwards so removals (swap with last) are safe.
			IContactListener listener = ContactListener;
			for (int i = contacts.Count - 1; i >= 0; i--)
			{
				if (i >= contacts.Count)
					continue;
				Contact c = contacts[i];
				bool sensor = c.IsSensor;
				if (sensor && !withSensors)
					continue;
				Body a = c.fixtureA.body, b = c.fixtureB.body;
				if (c.seen != stamp)
				{
					// Not found this time: gone, unless both sides sleep (then nothing moved).
					if (a.Moving || b.Moving || !ShouldCollide(c.fixtureA, c.fixtureB))
						Destroy(c);
					continue;
				}

				Narrowphase.Evaluate(c.fixtureA, c.fixtureB, c.patch);
				bool now = c.patch.count > 0;
				if (now != c.touching)
				{
					c.touching = now;
					a.Wake();
					b.Wake();
					if (listener != null)
					{
						if (now)
							listener.BeginContact(c);
						else
							listener.EndContact(c);
					}
				}
				if (now && !sensor && listener != null)
					listener.PreSolve(c, ref emptyManifold);
			}
		}

		private void QueryStatics(Fixture f, bool withSensors)
		{
			queryStamp++;
			int x0 = Cell(f.minX), x1 = Cell(f.maxX), y0 = Cell(f.minY), y1 = Cell(f.maxY);
			for (int x = x0; x <= x1; x++)
			{
				for (int y = y0; y <= y1; y++)
				{
					List<Fixture> list;
					if (!grid.TryGetValue(CellKey(x, y), out list))
						continue;
					for (int i = 0; i < list.Count; i++)
					{
						Fixture s = list[i];
						if (s.queryStamp == queryStamp)
							continue;
						s.queryStamp = queryStamp;
						if (Overlap(f, s))
							Touch(f, s, withSensors);
					}
				}
			}
			for (int i = 0; i < bigStatics.Count; i++)
			{
				if (Overlap(f, bigStatics[i]))
					Touch(f, bigStatics[i], withSensors);
			}
		}

		// ---- islands and sleep ----

		private int Find(int i)
		{
			while (parent[i] != i)
			{
				parent[i] = parent[parent[i]];
				i = parent[i];
			}
			return i;
		}

		private bool IsMover(Body b)
		{
			return b.moverIndex >= 0 && b.moverIndex < movers.Count && movers[b.moverIndex] == b;
		}

		// Groups moving bodies linked by touching solid contacts or joints (never through static).
		private void BuildIslands()
		{
			for (int i = 0; i < movers.Count; i++)
				parent[i] = i;
			for (int i = 0; i < contacts.Count; i++)
			{
				Contact c = contacts[i];
				if (!c.touching || c.IsSensor)
					continue;
				Body a = c.fixtureA.body, b = c.fixtureB.body;
				if (IsMover(a) && IsMover(b))
					parent[Find(a.moverIndex)] = Find(b.moverIndex);
			}
			for (int i = 0; i < joints.Count; i++)
			{
				Joint j = joints[i];
				if (IsMover(j.bodyA) && IsMover(j.bodyB))
					parent[Find(j.bodyA.moverIndex)] = Find(j.bodyB.moverIndex);
			}
		}

		// An island with one awake body wakes completely.
		private void PropagateWake()
		{
			BuildIslands();
			int n = movers.Count;
			for (int i = 0; i < n; i++)
				islandAwake[i] = false;
			for (int i = 0; i < n; i++)
			{
				if (movers[i].awake)
					islandAwake[Find(i)] = true;
			}
			for (int i = 0; i < n; i++)
			{
				if (!movers[i].awake && islandAwake[Find(i)])
					movers[i].Wake();
			}
		}

		// Bodies that stayed slow for TimeToSleep fall asleep, a whole island at a time.
		private void UpdateSleep(float dt)
		{
			int n = movers.Count;
			float linTol = LinearSleepTolerance * LinearSleepTolerance;
			float angTol = AngularSleepTolerance * AngularSleepTolerance;
			for (int i = 0; i < n; i++)
			{
				Body b = movers[i];
				if (!b.awake)
					continue;
				if (!b.allowSleep || b.w * b.w > angTol || b.v.X * b.v.X + b.v.Y * b.v.Y > linTol)
					b.sleepTime = 0;
				else
					b.sleepTime += dt;
			}
			BuildIslands();
			for (int i = 0; i < n; i++)
				islandSleep[i] = float.MaxValue;
			for (int i = 0; i < n; i++)
			{
				if (movers[i].awake)
				{
					int r = Find(i);
					islandSleep[r] = Math.Min(islandSleep[r], movers[i].sleepTime);
				}
			}
			for (int i = 0; i < n; i++)
			{
				Body b = movers[i];
				if (b.awake && islandSleep[Find(i)] >= TimeToSleep)
					b.SetAwake(false);
			}
		}

		// ---- solver ----

		// Sub-step length so no awake body moves more than a fraction of its thinnest size.
		private float ChooseSubstep(float remaining, int sub)
		{
			if (sub >= MaxSubsteps - 1)
				return remaining;
			float smallest = float.MaxValue;
			for (int i = 0; i < movers.Count; i++)
			{
				Body b = movers[i];
				if (b.type == BodyType.Dynamic && b.awake)
					smallest = Math.Min(smallest, b.extent);
			}
			if (smallest == float.MaxValue)
				return remaining;

			float safe = remaining;
			for (int i = 0; i < movers.Count; i++)
			{
				Body b = movers[i];
				if (!b.awake)
					continue;
				float speed = b.v.Length();
				float ext;
				if (b.type == BodyType.Dynamic)
				{
					if (b.hasPolygon)
						speed += Math.Abs(b.w) * b.reach;
					ext = b.extent;
				}
				else
				{
					speed += Math.Abs(b.w) * b.reach;
					ext = smallest;
				}
				if (ext == float.MaxValue)
					continue;
				if (speed * safe > SubstepFraction * ext)
					safe = SubstepFraction * ext / speed;
			}
			if (safe >= remaining)
				return remaining;
			int n = (int)Math.Ceiling(remaining / safe);
			n = Math.Min(n, MaxSubsteps - sub);
			return remaining / n;
		}

		private static float Cross(Vector2 a, Vector2 b)
		{
			return a.X * b.Y - a.Y * b.X;
		}

		private static Vector2 Cross(float s, Vector2 a)
		{
			return new Vector2(-s * a.Y, s * a.X);
		}

		private static float Dot(Vector2 a, Vector2 b)
		{
			return a.X * b.X + a.Y * b.Y;
		}

		private void SolveSubstep(float h, int velocityIterations, int positionIterations)
		{
			substepCounter++;
			float ratio = prevH > 0 ? Math.Min(h / prevH, 4f) : 0;
			prevH = h;
			Vector2 g = Gravity;

			// Velocities: gravity, forces, damping.
			for (int i = 0; i < movers.Count; i++)
			{
				Body b = movers[i];
				if (b.type != BodyType.Dynamic || !b.awake)
					continue;
				b.v += (g + b.force * b.invMass) * h;
				b.w += h * b.invI * b.torque;
				if (b.linearDamping > 0)
					b.v *= 1f / (1f + h * b.linearDamping);
				if (b.angularDamping > 0)
					b.w *= 1f / (1f + h * b.angularDamping);
			}

			// Constraints touching an awake moving body.
			solveContacts.Clear();
			for (int i = 0; i < contacts.Count; i++)
			{
				Contact c = contacts[i];
				if (!c.touching || c.IsSensor)
					continue;
				if (!c.fixtureA.body.Moving && !c.fixtureB.body.Moving)
					continue;
				solveContacts.Add(c);
				InitContact(c, ratio);
			}
			solveJoints.Clear();
			for (int i = 0; i < joints.Count; i++)
			{
				Joint j = joints[i];
				if (!j.IsUsable)
					continue;
				solveJoints.Add(j);
				j.InitVelocity(h, j.lastSolved == substepCounter - 1 ? ratio : 0);
				j.lastSolved = substepCounter;
			}

			for (int it = 0; it < velocityIterations; it++)
			{
				for (int i = 0; i < solveJoints.Count; i++)
					solveJoints[i].SolveVelocity();
				for (int i = 0; i < solveContacts.Count; i++)
					SolveContactVelocity(solveContacts[i]);
			}

			for (int i = 0; i < solveContacts.Count; i++)
			{
				Contact c = solveContacts[i];
				c.solvedThisStep = true;
				c.lastSolved = substepCounter;
				c.solvedCount = c.patch.count;
				c.sumN0 += c.nImp[0];
				c.sumT0 += c.tImp[0];
				if (c.patch.count > 1)
				{
					c.sumN1 += c.nImp[1];
					c.sumT1 += c.tImp[1];
				}
			}

			// Positions, with per-step motion limits.
			for (int i = 0; i < movers.Count; i++)
			{
				Body b = movers[i];
				if (!b.awake)
					continue;
				float tx = b.v.X * h, ty = b.v.Y * h;
				float t2 = tx * tx + ty * ty;
				if (t2 > MaxTranslation * MaxTranslation)
					b.v *= MaxTranslation / (float)Math.Sqrt(t2);
				float r = b.w * h;
				if (r * r > MaxRotation * MaxRotation)
					b.w *= MaxRotation / Math.Abs(r);
				b.center += b.v * h;
				b.angle += b.w * h;
				b.SyncFromCenter();
			}

			// Position correction.
			for (int it = 0; it < positionIterations; it++)
			{
				float minSep = 0;
				for (int i = 0; i < solveContacts.Count; i++)
					minSep = Math.Min(minSep, SolveContactPosition(solveContacts[i]));
				bool jointsOk = true;
				for (int i = 0; i < solveJoints.Count; i++)
					jointsOk &= solveJoints[i].SolvePosition();
				if (minSep >= -3 * LinearSlop && jointsOk)
					break;
			}
		}

		private void InitContact(Contact c, float ratio)
		{
			Body a = c.fixtureA.body, b = c.fixtureB.body;
			Patch m = c.patch;
			Vector2 n = m.normal;
			Vector2 t = new Vector2(n.Y, -n.X);
			float mA = a.invMass, mB = b.invMass, iA = a.invI, iB = b.invI;
			c.friction = (float)Math.Sqrt(c.fixtureA.friction * c.fixtureB.friction);
			c.restitution = Math.Max(c.fixtureA.restitution, c.fixtureB.restitution);
			bool warm = c.lastSolved == substepCounter - 1 && c.solvedCount == m.count;
			for (int i = 0; i < m.count; i++)
			{
				Vector2 rA = m.points[i] - a.center;
				Vector2 rB = m.points[i] - b.center;
				c.rA[i] = rA;
				c.rB[i] = rB;
				float rnA = Cross(rA, n), rnB = Cross(rB, n);
				float k = mA + mB + iA * rnA * rnA + iB * rnB * rnB;
				c.nMass[i] = k > 0 ? 1 / k : 0;
				float rtA = Cross(rA, t), rtB = Cross(rB, t);
				k = mA + mB + iA * rtA * rtA + iB * rtB * rtB;
				c.tMass[i] = k > 0 ? 1 / k : 0;

				Vector2 dv = b.v + Cross(b.w, rB) - a.v - Cross(a.w, rA);
				float vn = Dot(dv, n);
				c.bias[i] = vn < -VelocityThreshold ? -c.restitution * vn : 0;

				if (warm)
				{
					c.nImp[i] *= ratio;
					c.tImp[i] *= ratio;
				}
				else
				{
					c.nImp[i] = 0;
					c.tImp[i] = 0;
				}
				Vector2 p = n * c.nImp[i] + t * c.tImp[i];
				a.v -= p * mA;
				a.w -= iA * Cross(rA, p);
				b.v += p * mB;
				b.w += iB * Cross(rB, p);
			}
		}

		private static void SolveContactVelocity(Contact c)
		{
			Body a = c.fixtureA.body, b = c.fixtureB.body;
			Vector2 n = c.patch.normal;
			Vector2 t = new Vector2(n.Y, -n.X);
			float mA = a.invMass, mB = b.invMass, iA = a.invI, iB = b.invI;
			for (int i = 0; i < c.patch.count; i++)
			{
				Vector2 rA = c.rA[i], rB = c.rB[i];

				// Friction, bounded by the current normal impulse.
				Vector2 dv = b.v + Cross(b.w, rB) - a.v - Cross(a.w, rA);
				float lambda = -c.tMass[i] * Dot(dv, t);
				float maxF = c.friction * c.nImp[i];
				float newT = Math.Max(-maxF, Math.Min(maxF, c.tImp[i] + lambda));
				lambda = newT - c.tImp[i];
				c.tImp[i] = newT;
				Vector2 p = t * lambda;
				a.v -= p * mA;
				a.w -= iA * Cross(rA, p);
				b.v += p * mB;
				b.w += iB * Cross(rB, p);

				// Normal (non-penetration plus restitution), accumulated impulse kept >= 0.
				dv = b.v + Cross(b.w, rB) - a.v - Cross(a.w, rA);
				lambda = -c.nMass[i] * (Dot(dv, n) - c.bias[i]);
				float newN = Math.Max(c.nImp[i] + lambda, 0);
				lambda = newN - c.nImp[i];
				c.nImp[i] = newN;
				p = n * lambda;
				a.v -= p * mA;
				a.w -= iA * Cross(rA, p);
				b.v += p * mB;
				b.w += iB * Cross(rB, p);
			}
		}

		// Pushes overlapping shapes apart (re-evaluating the overlap); returns the deepest separation.
		private float SolveContactPosition(Contact c)
		{
			Body a = c.fixtureA.body, b = c.fixtureB.body;
			Narrowphase.Evaluate(c.fixtureA, c.fixtureB, scratch);
			float mA = a.invMass, mB = b.invMass, iA = a.invI, iB = b.invI;
			float minSep = 0;
			Vector2 n = scratch.normal;
			for (int i = 0; i < scratch.count; i++)
			{
				float sep = scratch.separations[i];
				minSep = Math.Min(minSep, sep);
				float corr = Math.Max(-MaxLinearCorrection, Math.Min(0, Baumgarte * (sep + LinearSlop)));
				if (corr == 0)
					continue;
				Vector2 rA = scratch.points[i] - a.center;
				Vector2 rB = scratch.points[i] - b.center;
				float rnA = Cross(rA, n), rnB = Cross(rB, n);
				float k = mA + mB + iA * rnA * rnA + iB * rnB * rnB;
				if (k <= 0)
					continue;
				Vector2 p = n * (-corr / k);
				if (mA > 0 || iA > 0)
				{
					a.center -= p * mA;
					a.angle -= iA * Cross(rA, p);
					a.SyncFromCenter();
				}
				if (mB > 0 || iB > 0)
				{
					b.center += p * mB;
					b.angle += iB * Cross(rB, p);
					b.SyncFromCenter();
				}
			}
			return minSep;
		}

		// One PostSolve per solved contact per Step, with impulses summed over the sub-steps.
		private void ReportImpulses()
		{
			IContactListener listener = ContactListener;
			for (int i = 0; i < contacts.Count; i++)
			{
				if (i < contacts.Count && contacts[i].solvedThisStep)
					Report(contacts[i], listener);
			}
			for (int i = 0; i < endedWithImpulse.Count; i++)
				Report(endedWithImpulse[i], listener);
			endedWithImpulse.Clear();
		}

		private void Report(Contact c, IContactListener listener)
		{
			impulse.normalImpulses[0] = c.sumN0;
			impulse.normalImpulses[1] = c.sumN1;
			impulse.tangentImpulses[0] = c.sumT0;
			impulse.tangentImpulses[1] = c.sumT1;
			c.solvedThisStep = false;
			c.sumN0 = c.sumN1 = c.sumT0 = c.sumT1 = 0;
			if (listener != null)
				listener.PostSolve(c, ref impulse);
		}
	}
}
