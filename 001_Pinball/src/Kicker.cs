/*
 * Moves a kinematic body straight up by a set distance and back again as a one-shot kick. Kick
 * starts an upward velocity and plays a sound, and it is ignored while a kick is still rising.
 * UpdatePhysics, called every step, clamps the body at the kick limit and reverses it. It then
 * stops the body and snaps it to the rest position.
 */
using Microsoft.Xna.Framework;
using Box2D.XNA;
using XNAGameEngine;

namespace Pinball
{
	public class Kicker : DrawablePolygonBody
	{
		public bool Kicked
		{
			get
			{
				return kicked;
			}
		}

		public Kicker(VectorModel model, Vector2 restPosition, float kickLength)
			: base(model, 0.0f, false)
		{
			velocity = 175.0f;
			this.kickLength = kickLength;
			Position = this.restPosition = restPosition;

			SetCollisionGroup(1000);

			physicsBody.SetType(BodyType.Kinematic);
		}

		public void Kick()
		{
			if (!kicked)
			{
				GameEngine.Engine.SoundManager.PlaySound("Spring", Position);
				physicsBody.SetLinearVelocity(new Vector2(0.0f, velocity));
				kicked = true;
				resetting = false;
			}
		}

		public void UpdatePhysics(float secondsElapsed)
		{
			if (kicked)
			{
				// An overshoot is snapped back to exactly restPosition.Y plus kickLength, so the
				// travel never ends past the limit.
				if (Position.Y > this.restPosition.Y + kickLength)
				{
					physicsBody.SetLinearVelocity(new Vector2(0.0f, -velocity));
					Position = new Vector2(Position.X, restPosition.Y + kickLength);
					kicked = false;
					resetting = true;
				}
			}
			else if (resetting)
			{
				// Once below rest, the body is stopped and pinned at rest, ready for the next
				// Kick.
				if (Position.Y < this.restPosition.Y)
				{
					physicsBody.SetLinearVelocity(Vector2.Zero);
					Position = new Vector2(Position.X, restPosition.Y);
					resetting = false;
				}
			}
		}

		private bool kicked;
		private bool resetting;
		private Vector2 restPosition;
		private float kickLength;
		private float velocity;
	}
}
