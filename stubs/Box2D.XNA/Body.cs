// Working replacement for Box2D.XNA, written from the game's calls (not from any engine's source).
// Rigid bodies: static, kinematic or dynamic; the pose is the body origin plus an angle.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public enum BodyType
	{
		Static,
		Kinematic,
		Dynamic,
	}

	/// <summary>
	/// Body construction data with the usual defaults (active, awake, may sleep, at the origin).
	/// </summary>
	public class BodyDef
	{
		public BodyType type = BodyType.Static;
		public Vector2 position;
		public float angle;
		public bool active = true;
		public bool awake = true;
		public bool allowSleep = true;
		public object userData;

		public BodyDef()
		{
		}
	}

	public class Body
	{
		internal World world;
		internal BodyType type;
		internal bool active;
		internal bool awake;
		internal bool allowSleep;
		internal bool bullet;
		internal object userData;

		// Pose: origin (what Position returns), angle, cached rotation, and world centre of mass.
		internal Vector2 origin;
		internal float angle;
		internal float cos = 1, sin;
		internal Vector2 center;
		internal Vector2 localCenter;

		internal Vector2 v;
		internal float w;
		internal Vector2 force;
		internal float torque;
		internal float mass, invMass, inertia, invI;
		internal float linearDamping, angularDamping;
		internal float sleepTime;

		internal Fixture fixtureList, fixtureTail;
		internal readonly List<Joint> joints = new List<Joint>();

		// Per-step data owned by the world.
		internal int moverIndex = -1;
		internal float extent, reach;
		internal bool hasPolygon;
		internal float minX, minY, maxX, maxY;

		internal Body(World world, BodyDef def)
		{
			this.world = world;
			type = def.type;
			active = def.active;
			awake = def.awake;
			allowSleep = def.allowSleep;
			userData = def.userData;
			origin = def.position;
			angle = def.angle;
			cos = (float)Math.Cos(angle);
			sin = (float)Math.Sin(angle);
			center = origin;
			ResetMassData();
		}

		/// <summary>
		/// Body origin. Setting it teleports the body (no swept motion).
		/// </summary>
		public Vector2 Position
		{
			get { return origin; }
			set
			{
				origin = value;
				center = ToWorld(localCenter);
				world.Teleported(this);
			}
		}

		/// <summary>
		/// Angle in radians, counter-clockwise, not wrapped. Setting it teleports the body.
		/// </summary>
		public float Rotation
		{
			get { return angle; }
			set
			{
				angle = value;
				cos = (float)Math.Cos(value);
				sin = (float)Math.Sin(value);
				center = ToWorld(localCenter);
				world.Teleported(this);
			}
		}

		public Fixture CreateFixture(Shape shape, float density)
		{
			Fixture f = new Fixture(this, shape.Clone(), density);
			if (fixtureTail == null)
				fixtureList = f;
			else
				fixtureTail.next = f;
			fixtureTail = f;
			if (density > 0)
				ResetMassData();
			world.FixtureAdded(this);
			return f;
		}

		public Fixture GetFixtureList()
		{
			return fixtureList;
		}

		/// <summary>
		/// Mass, centre and inertia from the fixtures' densities. Non-dynamic bodies get no mass
		/// and turn about their origin.
		/// </summary>
		public void ResetMassData()
		{
			mass = invMass = inertia = invI = 0;
			localCenter = Vector2.Zero;
			if (type != BodyType.Dynamic)
			{
				center = origin;
				return;
			}

			float m = 0, I = 0;
			Vector2 c = Vector2.Zero;
			for (Fixture f = fixtureList; f != null; f = f.next)
			{
				if (f.density <= 0)
					continue;
				float fm, fi;
				Vector2 fc;
				f.shape.ComputeMass(f.density, out fm, out fc, out fi);
				m += fm;
				c += fc * fm;
				I += fi;
			}
			if (m > 0)
			{
				localCenter = c / m;
				mass = m;
			}
			else
			{
				mass = 1;
			}
			invMass = 1 / mass;
			if (m > 0 && I > 0)
			{
				inertia = I - m * (localCenter.X * localCenter.X + localCenter.Y * localCenter.Y);
				invI = inertia > 0 ? 1 / inertia : 0;
			}
			center = ToWorld(localCenter);
		}

		public void SetActive(bool flag)
		{
			if (world.locked)
			{
				world.Defer(() => SetActive(flag));
				return;
			}
			if (active == flag)
				return;
			active = flag;
			if (!flag)
				world.DestroyContactsOf(this);
			world.gridDirty = true;
		}

		public bool IsActive()
		{
			return active;
		}

		/// <summary>
		/// Changing the type rebuilds the mass and drops the body's contacts (ending them).
		/// </summary>
		public void SetType(BodyType type)
		{
			if (world.locked)
			{
				world.Defer(() => SetType(type));
				return;
			}
			if (this.type == type)
				return;
			this.type = type;
			ResetMassData();
			if (type == BodyType.Static)
			{
				v = Vector2.Zero;
				w = 0;
			}
			force = Vector2.Zero;
			torque = 0;
			awake = true;
			sleepTime = 0;
			world.DestroyContactsOf(this);
			world.gridDirty = true;
		}

		public void SetLinearVelocity(Vector2 v)
		{
			if (type == BodyType.Static)
				return;
			if (v.X * v.X + v.Y * v.Y > 0)
				Wake();
			this.v = v;
		}

		public void SetAngularVelocity(float w)
		{
			if (type == BodyType.Static)
				return;
			if (w != 0)
				Wake();
			this.w = w;
		}

		public object GetUserData()
		{
			return userData;
		}

		public void SetLinearDamping(float linearDamping)
		{
			this.linearDamping = linearDamping;
		}

		public void SetAngularDamping(float angularDamping)
		{
			this.angularDamping = angularDamping;
		}

		/// <summary>
		/// Kept for the API; every moving body is sub-stepped against tunnelling anyway.
		/// </summary>
		public void SetBullet(bool flag)
		{
			bullet = flag;
		}

		public void SetAwake(bool flag)
		{
			if (flag)
			{
				Wake();
			}
			else
			{
				awake = false;
				sleepTime = 0;
				v = Vector2.Zero;
				w = 0;
				force = Vector2.Zero;
				torque = 0;
			}
		}

		public bool IsAwake()
		{
			return awake;
		}

		public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
		{
			if (type != BodyType.Dynamic)
				return;
			Wake();
			v += impulse * invMass;
			w += invI * ((point.X - center.X) * impulse.Y - (point.Y - center.Y) * impulse.X);
		}

		public void ApplyAngularImpulse(float impulse)
		{
			if (type != BodyType.Dynamic)
				return;
			Wake();
			w += invI * impulse;
		}

		/// <summary>
		/// Forces last for one Step and are then cleared.
		/// </summary>
		public void ApplyForce(Vector2 force, Vector2 point)
		{
			if (type != BodyType.Dynamic)
				return;
			Wake();
			this.force += force;
			torque += (point.X - center.X) * force.Y - (point.Y - center.Y) * force.X;
		}

		public void ApplyTorque(float torque)
		{
			if (type != BodyType.Dynamic)
				return;
			Wake();
			this.torque += torque;
		}

		public Vector2 GetWorldCenter()
		{
			return center;
		}

		public float GetMass()
		{
			return mass;
		}

		// Helpers

		internal void Wake()
		{
			if (type == BodyType.Static)
				return;
			awake = true;
			sleepTime = 0;
		}

		internal bool Moving
		{
			get { return type != BodyType.Static && awake; }
		}

		internal Vector2 ToWorld(Vector2 p)
		{
			return new Vector2(origin.X + cos * p.X - sin * p.Y, origin.Y + sin * p.X + cos * p.Y);
		}

		internal Vector2 ToLocal(Vector2 p)
		{
			float dx = p.X - origin.X, dy = p.Y - origin.Y;
			return new Vector2(cos * dx + sin * dy, -sin * dx + cos * dy);
		}

		internal Vector2 Rotate(Vector2 d)
		{
			return new Vector2(cos * d.X - sin * d.Y, sin * d.X + cos * d.Y);
		}

		// Recomputes the rotation and origin after the solver moved centre or angle.
		internal void SyncFromCenter()
		{
			cos = (float)Math.Cos(angle);
			sin = (float)Math.Sin(angle);
			origin = new Vector2(center.X - (cos * localCenter.X - sin * localCenter.Y),
				center.Y - (sin * localCenter.X + cos * localCenter.Y));
		}
	}
}
