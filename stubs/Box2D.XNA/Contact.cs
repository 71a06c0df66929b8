// Working replacement for Box2D.XNA, written from the game's calls (not from any engine's source).
// Contacts between fixture pairs, the callback interface and the impulse report.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	/// <summary>
	/// Receives contact events from World.Step. Begin/End fire when a fixture pair starts or
	/// stops touching, PostSolve once per step for each solved (non-sensor) contact.
	/// </summary>
	public interface IContactListener
	{
		void BeginContact(Contact contact);

		void EndContact(Contact contact);

		void PreSolve(Contact contact, ref Manifold oldManifold);

		void PostSolve(Contact contact, ref ContactImpulse impulse);
	}

	/// <summary>
	/// Placeholder for the PreSolve signature; its content is not used by the game.
	/// </summary>
	public struct Manifold
	{
	}

	/// <summary>
	/// Impulses of one step per contact point, in mass x speed units.
	/// </summary>
	public struct ContactImpulse
	{
		public float[] normalImpulses;
		public float[] tangentImpulses;
	}

	public class Contact
	{
		internal Fixture fixtureA, fixtureB;
		internal long key;
		internal int listIndex;
		internal int seen;
		internal bool touching;
		internal readonly Patch patch = new Patch();

		// Solver state per point.
		internal readonly float[] nImp = new float[2];
		internal readonly float[] tImp = new float[2];
		internal readonly float[] nMass = new float[2];
		internal readonly float[] tMass = new float[2];
		internal readonly float[] bias = new float[2];
		internal readonly Vector2[] rA = new Vector2[2];
		internal readonly Vector2[] rB = new Vector2[2];
		internal float friction, restitution;
		internal int lastSolved = int.MinValue;
		internal int solvedCount;

		// Impulses summed over the sub-steps of one Step, for PostSolve.
		internal bool solvedThisStep;
		internal float sumN0, sumN1, sumT0, sumT1;

		internal Contact(Fixture a, Fixture b, long key)
		{
			fixtureA = a;
			fixtureB = b;
			this.key = key;
		}

		public Fixture GetFixtureA()
		{
			return fixtureA;
		}

		public Fixture GetFixtureB()
		{
			return fixtureB;
		}

		internal bool IsSensor
		{
			get { return fixtureA.sensor || fixtureB.sensor; }
		}
	}

	/// <summary>
	/// Narrow-phase result: normal from A to B, up to two world points at the middle between
	/// the surfaces, and their separations (negative when overlapping).
	/// </summary>
	internal sealed class Patch
	{
		public Vector2 normal;
		public int count;
		public readonly Vector2[] points = new Vector2[2];
		public readonly float[] separations = new float[2];
	}
}
