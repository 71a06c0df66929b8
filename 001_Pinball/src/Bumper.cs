/*
 * Physics-driven kicker that pushes a ragdoll away from its centre when hit hard enough, then
 * lights up, plays a sound and runs an optional callback. HandleCollision adds up contact impulse
 * and records the ragdoll. UpdatePhysics decides on the physics step whether a bump happens and
 * applies the kick, setting the bumped flag. Update then consumes that flag on the frame tick.
 * Impulse reported after UpdatePhysics has run counts toward the next step.
 */
using System;
using Microsoft.Xna.Framework;
using XNAGameEngine;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;

namespace Pinball
{
    public class Bumper : DrawablePolygonBody
    {
        private float collisionImpulse;
        private float secondsSinceLastBump = float.MaxValue;
        private bool bumped;
        public System.Action BumpAction { get { return bumpAction; } set { bumpAction = value; } }
        private System.Action bumpAction;
        private LightBase light;
        private LightFlare lightFlare;
        private Ragdoll collisionRagdoll;

        public Bumper()
        {
            // Configured as a one-shot pulse between levels 0 and 0.75 with a LightMS of 150;
            // Trigger starts it and Update advances it each frame.
            light = new LightBase();
            light.PositionSource = this;
            light.LightOffLevel = 0;
            light.LightOnLevel = 0.75f;
            light.LightMS = 150;
            light.Pulsing = true;
            light.OneShotPulse = true;
            // The flare is registered globally, follows this bumper's position and is tied to the
            // light.
            lightFlare = new LightFlare(this, 5, 10, Util.GetColorScaledToWhite(Color.Yellow, 0.5f), light);
            LightFlare.AddFlare(lightFlare);
        }

        public Bumper(CompositeModel model, float height)
            : this()
        {
            Init(model, height, true);
        }

        public Bumper(VectorModel model, float height)
            : this()
        {
            Init(model, height, true);
        }

        #region ICollidable Members

        /// <summary>
        /// Only gathers data; the kick happens in UpdatePhysics. The cast requires otherBody to be
        /// an IRagdollBody.
        /// </summary>
        public override void HandleCollision(Box2D.XNA.Contact contact, PolygonBody otherBody, ref ContactImpulse impulse)
        {
            if (PinballGame.Instance.PowerEnabled)
            {
                // Impulses from several contacts in one step add up toward the threshold of 30.
                collisionImpulse += impulse.normalImpulses[0];
                collisionRagdoll = ((IRagdollBody)otherBody).Ragdoll;
            }
        }

        #endregion

        public override void Update(float msElapsed)
        {
            base.Update(msElapsed);
            if (this.bumped)
            {
                light.Trigger();
                GameEngine.Engine.SoundManager.PlaySound("CongaBumper", Position);
                if (bumpAction != null)
                {
                    bumpAction();
                }
                bumped = false;
            }
            light.Update(msElapsed);
        }


        #region IPhysical Members

        /// <summary>
        /// Runs once per physics step. secondsSinceLastBump starts at float.MaxValue, so the 0.25 s
        /// cooldown never holds back the first qualifying hit.
        /// </summary>
        public virtual void UpdatePhysics(float secondsElapsed)
        {
            secondsSinceLastBump += secondsElapsed;
            if (collisionImpulse > 30 && secondsSinceLastBump > 0.25f)
            {
                bumped = true;
                this.secondsSinceLastBump = 0;
                // This is integer division: 1 body gives 10, 3 bodies give 3 and 4 give 2, so the
                // kick is shared out roughly by body count.
                float numBallsFactor = 10 / collisionRagdoll.Bodies.Length;
                foreach (IRagdollBody body in collisionRagdoll.Bodies)
                {
                    Vector2 dirVector = body.PhysicsBody.Position - Position;
                    dirVector.Normalize();
                    // Each body gets a random impulse of 100 to 275 times the factor, pointing
                    // from the bumper centre to that body.
                    float bump = 100 + (float)GameEngine.Engine.Random.NextDouble() * 175;
                    bump *= numBallsFactor;
                    body.PhysicsBody.ApplyLinearImpulse(dirVector * bump, body.PhysicsBody.Position);
                }

                // Rumble only when the kicked ragdoll is the local
                // player's.
                if (collisionRagdoll == PinballGame.Instance.Player.Body)
                {
                    PinballGame.Instance.Player.GamePadManager.ForceFeedback.AddVibration(0.25f, 0.25f, 150);
                }
            }
            // Cleared every step, bump or not, so only impulse gathered since the last step
            // counts.
            collisionImpulse = 0;
        }

        #endregion
        public override void AddDrawablesToScene(Scene scene)
        {
            base.AddDrawablesToScene(scene);
        }
    }
}
