// Working replacement for Box2D.XNA, written from the game's calls (not from any engine's source).
// Fixtures attach a shape to a body with material and collision-filter data.
using System;

namespace Box2D.XNA
{
	/// <summary>
	/// Collision filter. Same non-zero group: positive always collides, negative never.
	/// Otherwise the category/mask bits decide.
	/// </summary>
	public struct Filter
	{
		public ushort categoryBits;
		public ushort maskBits;
		public short groupIndex;
	}

	public class Fixture
	{
		private static int nextId;

		internal Body body;
		internal Shape shape;
		internal Fixture next;
		internal float density;
		internal float friction = 0.2f;
		internal float restitution;
		internal bool sensor;
		internal Filter filter;
		internal readonly int id;

		// World AABB (margin included), refreshed by the world.
		internal float minX, minY, maxX, maxY;
		internal int queryStamp;

		internal Fixture(Body body, Shape shape, float density)
		{
			this.body = body;
			this.shape = shape;
			this.density = density;
			filter.categoryBits = 1;
			filter.maskBits = 0xFFFF;
			filter.groupIndex = 0;
			id = System.Threading.Interlocked.Increment(ref nextId);
		}

		public Body GetBody()
		{
			return body;
		}

		public Fixture GetNext()
		{
			return next;
		}

		public void SetSensor(bool flag)
		{
			if (sensor != flag)
			{
				sensor = flag;
				body.SetAwake(true);
			}
		}

		public void SetFriction(float friction)
		{
			this.friction = friction;
		}

		public void SetRestitution(float restitution)
		{
			this.restitution = restitution;
		}

		/// <summary>
		/// Takes effect on the next ResetMassData.
		/// </summary>
		public void SetDensity(float density)
		{
			this.density = density;
		}

		public void GetFilterData(out Filter filter)
		{
			filter = this.filter;
		}

		/// <summary>
		/// Live contacts are re-filtered on the next step (ending them if needed).
		/// </summary>
		public void SetFilterData(ref Filter filter)
		{
			this.filter = filter;
			body.world.WakeTouching(body);
		}
	}
}
