/*
 * Holds a ragdoll ball that enters a thin sensor strip, then throws it back out. BeginContact
 * captures the ball only when no capture is running and the cooldown is over. It zeroes the ball's
 * velocity, starts the light pulsing, and begins either a toss, which lifts the ragdoll up and
 * lets it fall, or a plain timed hold. Update runs the hold or toss, then fires releaseAction and
 * queues the eject impulse. After that, msSoFar counts down from resetMS as a cooldown before the
 * next capture, and inContact, holding, tossing and msSoFar are the state the two methods share.
 */
using System;
using XNAGameEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;

namespace Pinball
{
    public class BallCapture : DrawablePolygonBody
    {
        /// <summary>
        /// A plain hold lasts until more than 800 ms have passed; resetMS is both the cooldown
        /// length after release and the milliseconds-per-second unit in the toss math.
        /// </summary>
        const float holdMS = 800.0f;
        const float resetMS = 1000.0f;

        float angle;

        //store these class level so that I can access them at a later time if I have to
        IRagdollBody contactBody;

        bool inContact = false;
        /// <summary>
        /// Zero means idle and ready; during a plain hold it counts up, and after any release it is
        /// set to resetMS and counts down to zero.
        /// </summary>
        float msSoFar = 0;

        Vector2 ejectForce;

        TexturedLight light;

        TriggerAction captureAction;
        TriggerAction releaseAction;

        bool holding = false;

        bool tossMode = false;
        bool tossing = false;
        float tossVelocity;

        public bool TossMode
        {
            get { return tossMode; }
            set { tossMode = value; }
        }

        public BallCapture(Vector2 position, float radius, float angle, bool doFlare, TriggerAction captureAction, TriggerAction releaseAction)
        {
            this.angle = angle;
            this.captureAction = captureAction;
            this.releaseAction = releaseAction;

            // perpDirection is the angle's unit vector turned a quarter turn ((x, y) becomes (-y,
            // x)); the sensor is shifted half a radius along it and the eject force points the
            // opposite way.
            Vector2 perpDirection = Util.GetAngleUnitVector(angle);
            perpDirection = new Vector2(-perpDirection.Y, perpDirection.X);

            // The sensor is an invisible 0.1 by 2*radius rectangle, so it reports contacts without
            // pushing the ball.
            Init(new PolygonVectorModel(Util.GenerateRectangleVertices(0.1f, radius * 2),
                                        new SceneModelParameters() { IsVisible = false, Extrusion = 5.0f, IsSensor = true, IsCollisionEnabled = true}),
                 0.0f, true);
            PhysicsBody.Position = position + perpDirection * radius / 2.0f;
            PhysicsBody.Rotation = -angle;

            light = new TexturedLight(radius, Color.White, "BallCaptureTexture", PinballGame.Instance.CircleOutlineRed);
            light.LightMS = 150.0f;
            light.Position = position;

            if (doFlare)
            {
                LightFlare flare = new LightFlare(light, 1.0f, 3.0f, new Color(Util.GetColorScaledToWhite(Color.Red, 0.25f), 0.5f), light);
                LightFlare.AddFlare(flare);
            }

            ejectForce = -perpDirection * 2000f;
        }

        public override void  BeginContact(Contact contact, PolygonBody otherBody)
        {
            base.BeginContact(contact, otherBody);

            // All four conditions must hold: no ball held or awaiting clearance, cooldown finished
            // (msSoFar exactly 0), power on, and the other body a ragdoll part.
            if (!inContact && msSoFar == 0 && PinballGame.Instance.PowerEnabled && otherBody is IRagdollBody)
            {
                IRagdollBody ragdollBody = (IRagdollBody)otherBody;
                // Only the ragdoll part flagged IsBody starts a capture, so other ragdoll parts
                // touching the sensor are ignored.
                if (ragdollBody.IsBody)
                {
                    ragdollBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                    // Zeroed velocity plus a linear damping of 1000 keeps the captured ball nearly
                    // still until the release step sets damping back to 0.
                    ragdollBody.PhysicsBody.SetLinearDamping(resetMS);
                    contactBody = ragdollBody;
                    inContact = true;

                    holding = true;

                    light.Pulsing = true;
                    light.Trigger(false);

                    if (tossMode)
                    {
                        tossing = true;
                        tossVelocity = 100.0f;
                        // In toss mode the ragdoll gets a spin and an upward height speed of 100
                        // per second, which Update turns into the arc.
                        contactBody.Ragdoll.BodyBody.PhysicsBody.ApplyAngularImpulse(8000.0f);

                        GameEngine.Engine.SoundManager.PlaySound("Rocket", Position);
                        GameEngine.Engine.SoundManager.PlaySound("PopCrackle", Position);

                        PinballGame.Instance.ParticleSystem.AddRadialParticles(new Vector3(Position, 0.0f), new Vector3(0, 0, 15), 40.0f, 10.0f, Color.Orange, 0.3f, 100);
                    }
                    else
                    {
                        tossing = false;

                        GameEngine.Engine.SoundManager.PlaySound("CongaRiff", Position);
                    }

                    if (captureAction != null)
                        captureAction((PolygonBody)contactBody);
                }
            }
        }

        public override void Activate()
        {
            base.Activate();

            light.Activate();
        }

        public override void Deactivate()
        {
            base.Deactivate();

            light.Deactivate();
        }

        public override void AddDrawablesToScene(Scene scene)
        {
            base.AddDrawablesToScene(scene);

            light.AddDrawablesToScene(scene);
        }

        public override void Update(float msElapsed)
        {
            base.Update(msElapsed);

            light.Update(msElapsed);

            if (holding)
            {
                if (tossing)
                {
                    // Height speed falls by 160 per second and height changes by that speed per
                    // second, so the ragdoll rises for 100 / 160 = 0.625 s, then drops until
                    // clamped at 2, which ends the toss.
                    tossVelocity -= 160.0f * msElapsed / resetMS;
                    contactBody.Ragdoll.Height += tossVelocity * msElapsed / resetMS;

                    if (contactBody.Ragdoll.Height <= 2.0f)
                    {
                        contactBody.Ragdoll.Height = 2.0f;

                        // After a toss inContact stays true; it clears only when the cooldown
                        // below reaches zero.
                        msSoFar = resetMS;
                        holding = false;
                    }
                }
                else
                {
                    msSoFar += msElapsed;
                    // Example at 16 ms frames: msSoFar passes 800 on the 51st frame (816 ms), then
                    // jumps to 1000 to start the cooldown.
                    if (msSoFar > holdMS)
                    {
                        msSoFar = resetMS;

                        holding = false;

                        inContact = false;
                    }
                }

                if (!holding)
                {
                    if (releaseAction != null)
                        releaseAction((PolygonBody)contactBody);

                    // The eject impulse of 2000 along -perpDirection, the damping reset and the
                    // light reset are queued on PhysicsDispatcher instead of being applied in this
                    // call.
                    PinballGame.Instance.PhysicsDispatcher.Dispatch(
                        new Action(
                        delegate
                        {
                            contactBody.PhysicsBody.SetLinearDamping(0.0f);
                            contactBody.PhysicsBody.ApplyLinearImpulse(ejectForce, contactBody.PhysicsBody.GetWorldCenter());
                            light.Pulsing = false;
                            light.DeTrigger();
                        }));
                }
            }
            else
            {
                // Cooldown: BeginContact refuses new captures until this reaches 0, about resetMS
                // (1 s) after release.
                msSoFar -= msElapsed;
                if (msSoFar <= 0)
                {
                    msSoFar = 0;

                    inContact = false;
                }
            }
        }
    }
}
