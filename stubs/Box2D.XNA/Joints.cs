// Working replacement for Box2D.XNA, written from the game's calls (not from any engine's source).
// Joints: the revolute (hinge) joint with an angle limit and a torque-limited motor.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public class JointDef
	{
		public Body bodyA;
		public Body bodyB;
		public bool collideConnected;
		public object userData;
	}

	/// <summary>
	/// Hinge definition. The joint angle is angleB - angleA - referenceAngle; the motor drives
	/// (angular velocity B - angular velocity A) towards motorSpeed.
	/// </summary>
	public class RevoluteJointDef : JointDef
	{
		public Vector2 localAnchorA;
		public Vector2 localAnchorB;
		public float referenceAngle;
		public bool enableLimit;
		public float lowerAngle;
		public float upperAngle;
		public bool enableMotor;
		public float motorSpeed;
		public float maxMotorTorque;

		public RevoluteJointDef()
		{
		}

		/// <summary>
		/// Sets both bodies, the anchors from one world point, and the current relative angle
		/// as the reference angle.
		/// </summary>
		public void Initialize(Body bodyA, Body bodyB, Vector2 anchor)
		{
			this.bodyA = bodyA;
			this.bodyB = bodyB;
			localAnchorA = bodyA.ToLocal(anchor);
			localAnchorB = bodyB.ToLocal(anchor);
			referenceAngle = bodyB.angle - bodyA.angle;
		}
	}

	public abstract class Joint
	{
		internal Body bodyA, bodyB;
		internal bool collideConnected;
		internal object userData;
		internal int lastSolved = int.MinValue;

		internal Joint(JointDef def)
		{
			bodyA = def.bodyA;
			bodyB = def.bodyB;
			collideConnected = def.collideConnected;
			userData = def.userData;
		}

		internal bool IsUsable
		{
			get { return bodyA.active && bodyB.active && (bodyA.Moving || bodyB.Moving); }
		}

		internal abstract void InitVelocity(float h, float warmRatio);

		internal abstract void SolveVelocity();

		// Returns true when the position error is small.
		internal abstract bool SolvePosition();
	}

	public class RevoluteJoint : Joint
	{
		private const float LinearSlop = 0.005f;
		private const float AngularSlop = 2f / 180f * (float)Math.PI;
		private const float MaxAngularCorrection = 8f / 180f * (float)Math.PI;
		private const float MaxLinearCorrection = 0.2f;
		private const float SpeculativeAngle = 0.25f;

		private enum LimitState
		{
			Inactive,
			AtLower,
			AtUpper,
			Equal,
		}

		internal Vector2 localAnchorA, localAnchorB;
		internal float referenceAngle;
		internal bool enableLimit, enableMotor;
		internal float lowerAngle, upperAngle;
		internal float motorSpeed, maxMotorTorque;

		private Vector2 pointImpulse;
		private float motorImpulse, limitImpulse;
		private LimitState state;
		private float h, limitBias;
		private Vector2 rA, rB;
		private float k11, k12, k22, k13, k23, axialMass;

		internal RevoluteJoint(RevoluteJointDef def)
			: base(def)
		{
			localAnchorA = def.localAnchorA;
			localAnchorB = def.localAnchorB;
			referenceAngle = def.referenceAngle;
			enableLimit = def.enableLimit;
			enableMotor = def.enableMotor;
			lowerAngle = def.lowerAngle;
			upperAngle = def.upperAngle;
			motorSpeed = def.motorSpeed;
			maxMotorTorque = def.maxMotorTorque;
		}

		public float GetJointAngle()
		{
			return bodyB.angle - bodyA.angle - referenceAngle;
		}

		public void EnableMotor(bool flag)
		{
			WakeBodies();
			enableMotor = flag;
		}

		public void SetMaxMotorTorque(float torque)
		{
			WakeBodies();
			maxMotorTorque = torque;
		}

		public void SetMotorSpeed(float speed)
		{
			WakeBodies();
			motorSpeed = speed;
		}

		public void SetLimits(float lower, float upper)
		{
			WakeBodies();
			lowerAngle = lower;
			upperAngle = upper;
		}

		private void WakeBodies()
		{
			bodyA.Wake();
			bodyB.Wake();
		}

		private static float Cross(Vector2 a, Vector2 b)
		{
			return a.X * b.Y - a.Y * b.X;
		}

		private static Vector2 Cross(float s, Vector2 a)
		{
			return new Vector2(-s * a.Y, s * a.X);
		}

		private void ComputeK(float mA, float mB, float iA, float iB)
		{
			k11 = mA + mB + iA * rA.Y * rA.Y + iB * rB.Y * rB.Y;
			k12 = -iA * rA.X * rA.Y - iB * rB.X * rB.Y;
			k22 = mA + mB + iA * rA.X * rA.X + iB * rB.X * rB.X;
			k13 = -iA * rA.Y - iB * rB.Y;
			k23 = iA * rA.X + iB * rB.X;
		}

		// Solves K x = b for the 2x2 point constraint.
		private Vector2 SolveK(Vector2 b)
		{
			float det = k11 * k22 - k12 * k12;
			if (det != 0)
				det = 1 / det;
			return new Vector2(det * (k22 * b.X - k12 * b.Y), det * (k11 * b.Y - k12 * b.X));
		}

		internal override void InitVelocity(float h, float warmRatio)
		{
			this.h = h;
			Body a = bodyA, b = bodyB;
			float mA = a.invMass, mB = b.invMass, iA = a.invI, iB = b.invI;
			rA = a.Rotate(localAnchorA - a.localCenter);
			rB = b.Rotate(localAnchorB - b.localCenter);
			ComputeK(mA, mB, iA, iB);
			axialMass = iA + iB > 0 ? 1 / (iA + iB) : 0;

			if (!enableMotor)
				motorImpulse = 0;

			// The limit is switched on when near a stop (speculative): the bias lets the joint
			// reach the stop within this sub-step but not pass it.
			LimitState old = state;
			state = LimitState.Inactive;
			limitBias = 0;
			if (enableLimit && axialMass > 0)
			{
				float angle = GetJointAngle();
				if (Math.Abs(upperAngle - lowerAngle) < 2 * AngularSlop)
				{
					state = LimitState.Equal;
				}
				else if (angle - lowerAngle <= upperAngle - angle)
				{
					// Box2D.XNA, built on Box2D 2.1, switches the limit on only once the angle has
					// reached or passed a stop, and clears the limit impulse each time the state
					// changes. This stub also switches it on while the angle is still within
					// SpeculativeAngle of the nearer stop.
					if (angle < lowerAngle + SpeculativeAngle)
					{
						state = LimitState.AtLower;
						limitBias = Math.Max(angle - lowerAngle, 0) / h;
					}
				}
				else if (angle > upperAngle - SpeculativeAngle)
				{
					state = LimitState.AtUpper;
					limitBias = Math.Min(angle - upperAngle, 0) / h;
				}
			}
			if (state != old || state == LimitState.Inactive)
				limitImpulse = 0;

			// Warm start from the previous sub-step.
			pointImpulse *= warmRatio;
			motorImpulse *= warmRatio;
			limitImpulse *= warmRatio;
			float angular = motorImpulse + limitImpulse;
			a.v -= pointImpulse * mA;
			a.w -= iA * (Cross(rA, pointImpulse) + angular);
			b.v += pointImpulse * mB;
			b.w += iB * (Cross(rB, pointImpulse) + angular);
		}

		internal override void SolveVelocity()
		{
			Body a = bodyA, b = bodyB;
			float mA = a.invMass, mB = b.invMass, iA = a.invI, iB = b.invI;

			if (enableMotor && state != LimitState.Equal && axialMass > 0)
			{
				float cdot = b.w - a.w - motorSpeed;
				float imp = -axialMass * cdot;
				float old = motorImpulse;
				float max = maxMotorTorque * h;
				motorImpulse = Math.Max(-max, Math.Min(max, old + imp));
				imp = motorImpulse - old;
				a.w -= iA * imp;
				b.w += iB * imp;
			}

			Vector2 dv = b.v + Cross(b.w, rB) - a.v - Cross(a.w, rA);
			Vector2 p;
			float l = 0;
			if (state != LimitState.Inactive)
			{
				// Point and limit together (3x3), so the hinge cannot leak rotation past the stop.
				float cdot2 = b.w - a.w + limitBias;
				Vector3 imp = Solve3(new Vector3(-dv.X, -dv.Y, -cdot2));
				float newL = limitImpulse + imp.Z;
				if ((state == LimitState.AtLower && newL < 0) || (state == LimitState.AtUpper && newL > 0))
				{
					// The stop would pull: release it and solve the point alone.
					Vector2 rhs = -dv + new Vector2(k13, k23) * limitImpulse;
					p = SolveK(rhs);
					l = -limitImpulse;
					limitImpulse = 0;
				}
				else
				{
					p = new Vector2(imp.X, imp.Y);
					l = imp.Z;
					limitImpulse = newL;
				}
			}
			else
			{
				p = SolveK(-dv);
			}
			pointImpulse += p;
			a.v -= p * mA;
			a.w -= iA * (Cross(rA, p) + l);
			b.v += p * mB;
			b.w += iB * (Cross(rB, p) + l);
		}

		// Solves the 3x3 point + angle system (Cramer's rule).
		private Vector3 Solve3(Vector3 b)
		{
			float k33 = axialMass > 0 ? 1 / axialMass : 0;
			float c0 = k22 * k33 - k23 * k23;
			float c1 = k23 * k13 - k12 * k33;
			float c2 = k12 * k23 - k22 * k13;
			float det = k11 * c0 + k12 * c1 + k13 * c2;
			if (det == 0)
				return Vector3.Zero;
			det = 1 / det;
			float x = det * (b.X * c0 + b.Y * c1 + b.Z * c2);
			float y = det * (k11 * (b.Y * k33 - k23 * b.Z) - k12 * (b.X * k33 - k13 * b.Z) + k13 * (b.X * k23 - k13 * b.Y));
			float z = det * (k11 * (k22 * b.Z - b.Y * k23) - k12 * (k12 * b.Z - b.X * k23) + k13 * (k12 * b.Y - b.X * k22));
			return new Vector3(x, y, z);
		}

		internal override bool SolvePosition()
		{
			Body a = bodyA, b = bodyB;
			float mA = a.invMass, mB = b.invMass, iA = a.invI, iB = b.invI;
			float angularError = 0;

			// Limit.
			if (enableLimit && iA + iB > 0)
			{
				float angle = GetJointAngle();
				float c = 0;
				if (Math.Abs(upperAngle - lowerAngle) < 2 * AngularSlop)
				{
					c = Clamp(angle - lowerAngle, -MaxAngularCorrection, MaxAngularCorrection);
					angularError = Math.Abs(angle - lowerAngle);
				}
				else if (angle <= lowerAngle)
				{
					angularError = lowerAngle - angle;
					c = Clamp(angle - lowerAngle + AngularSlop, -MaxAngularCorrection, 0);
				}
				else if (angle >= upperAngle)
				{
					angularError = angle - upperAngle;
					c = Clamp(angle - upperAngle - AngularSlop, 0, MaxAngularCorrection);
				}
				if (c != 0)
				{
					float imp = -c / (iA + iB);
					a.angle -= iA * imp;
					b.angle += iB * imp;
					a.SyncFromCenter();
					b.SyncFromCenter();
				}
			}

			// Point.
			rA = a.Rotate(localAnchorA - a.localCenter);
			rB = b.Rotate(localAnchorB - b.localCenter);
			Vector2 err = b.center + rB - a.center - rA;
			float len = err.Length();
			if (len > MaxLinearCorrection)
				err *= MaxLinearCorrection / len;
			ComputeK(mA, mB, iA, iB);
			Vector2 p = -SolveK(err);
			a.center -= p * mA;
			a.angle -= iA * Cross(rA, p);
			b.center += p * mB;
			b.angle += iB * Cross(rB, p);
			a.SyncFromCenter();
			b.SyncFromCenter();

			return len <= LinearSlop && angularError <= AngularSlop;
		}

		private static float Clamp(float x, float lo, float hi)
		{
			return x < lo ? lo : (x > hi ? hi : x);
		}
	}
}
