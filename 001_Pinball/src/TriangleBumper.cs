/*
 * Triangular slingshot that kicks a ragdoll along a fixed direction when the ragdoll strikes its
 * long edge. One shared model is built for each orientation. Each instance adds an invisible
 * BumperSensor strip along the long edge, a pulse light and three corner flares. HandleCollision
 * adds up impulse from ragdoll contacts. UpdatePhysics fires only when the sensor is touched, the
 * cooldown has passed and the impulse is large enough. Update then plays the light, sound and
 * score. Activate and Deactivate switch the sensor together with the bumper.
 */
using System;
using Microsoft.Xna.Framework;
using XNAGameEngine;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;

namespace Pinball
{
    public class TriangleBumper : DrawablePolygonBody
    {
        /// <summary>
        /// Radii of the top rings, of the colliding inner circles and of the support posts.
        /// </summary>
        private const float outR = 2;
        private const float inR = 1.5f;
        private const float supportR = 1;
        private static CirclePolygonModel model;
        private static CirclePolygonModel reversedModel;

        /// <summary>
        /// Corner centres of the triangle in body space; rCircles is their mirror image in X.
        /// </summary>
        private static Vector2[] circles;
        private static Vector2[] rCircles;
        private float collisionImpulse;
        private float secondsSinceLastBump = float.MaxValue;
        private Ragdoll collisionRagdoll;
        private bool bumped;
        private Vector2 bumpDirection;
        private LightBase light;
        private BumperSensor sensor;

        static TriangleBumper()
        {
            // The long edge runs from (0,0) to (7,-20), about 21.2 units; the other corner sits at
            // (0,-15).
            circles = new Vector2[]
            {
                new Vector2(0,0),
                new Vector2(0, -15),
                new Vector2(7, -20)
            };
            // Mirror of circles in X, with the last two entries in swapped order; the corner
            // flares follow this order.
            rCircles = new Vector2[]
            {
                new Vector2(0,0),
                new Vector2(-7,-20),
                new Vector2(0, -15),
            };
            // Set before the models below read it; the field itself is declared further down
            // without an initializer.
            mainColor = new Color(Util.GetScaledColor(Color.Green, 0.7f), 0.9f);

            model = new CirclePolygonModel();
            // Outer rings of radius 2, drawn with two parameter sets at heights 4 and 4.2; neither
            // collides.
            model.AddCircles(new Circle[] { new Circle(circles[0], outR), new Circle(circles[1], outR), new Circle(circles[2], outR) },
                    new SceneModelParameters()
                    {
                        Color = mainColor,
                        HeightOffset = 4,
                        Extrusion = 0.2f,
                        IsCollisionEnabled = false
                    },
                    new SceneModelParameters()
                    {
                        Color = mainColor,
                        HeightOffset = 4.2f,
                        Extrusion = 0.1f,
                        IsCollisionEnabled = false
                    });
            // Only these radius 1.5 circles have collision enabled, so the physics shape comes
            // from them.
            model.AddCircles(new Circle[] { new Circle(circles[0], inR), new Circle(circles[1], inR), new Circle(circles[2], inR) },
                    new SceneModelParameters()
                    {
                        Color = Util.GetScaledColor(Color.White, 0.7f),
                        HeightOffset = inR,
                        Extrusion = 0.5f,
                        IsCollisionEnabled = true
                    });

            // Yellow posts of radius 1 and 4 units high stand under each corner.
            model.Components.Add(new CircleModel(supportR, circles[0],
                                                new SceneModelParameters()
                                                {
                                                    Color = new Color(Util.GetScaledColor(Color.Yellow, 0.7f), 0.8f),
                                                    HeightOffset = 0,
                                                    Extrusion = 4,
                                                    IsCollisionEnabled = false
                                                }));
            model.Components.Add(new CircleModel(supportR, circles[1],
                                                new SceneModelParameters()
                                                {
                                                    Color = new Color(Util.GetScaledColor(Color.Yellow, 0.7f), 0.8f),
                                                    HeightOffset = 0,
                                                    Extrusion = 4,
                                                    IsCollisionEnabled = false
                                                }));
            model.Components.Add(new CircleModel(supportR, circles[2],
                                                new SceneModelParameters()
                                                {
                                                    Color = new Color(Util.GetScaledColor(Color.Yellow, 0.7f), 0.8f),
                                                    HeightOffset = 0,
                                                    Extrusion = 4,
                                                    IsCollisionEnabled = false
                                                }));


            // Same construction, using the mirrored corners.
            reversedModel = new CirclePolygonModel();
            reversedModel.AddCircles(new Circle[] { new Circle(rCircles[0], outR), new Circle(rCircles[1], outR), new Circle(rCircles[2], outR) },
                    new SceneModelParameters()
                    {
                        Color = mainColor,
                        HeightOffset = 4,
                        Extrusion = 0.2f,
                        IsCollisionEnabled = false
                    },
                    new SceneModelParameters()
                    {
                        Color = mainColor,
                        HeightOffset = 4.2f,
                        Extrusion = 0.1f,
                        IsCollisionEnabled = false
                    });
            reversedModel.AddCircles(new Circle[] { new Circle(rCircles[0], inR), new Circle(rCircles[1], inR), new Circle(rCircles[2], inR) },
                    new SceneModelParameters()
                    {
                        Color = Util.GetScaledColor(Color.White, 0.7f),
                        HeightOffset = inR,
                        Extrusion = 0.5f,
                        IsCollisionEnabled = true
                    });
            reversedModel.Components.Add(new CircleModel(supportR, rCircles[0],
                                                new SceneModelParameters()
                                                {
                                                    Color = new Color(Util.GetScaledColor(Color.Yellow, 0.7f), 0.8f),
                                                    HeightOffset = 0,
                                                    Extrusion = 4,
                                                    IsCollisionEnabled = false
                                                }));
            reversedModel.Components.Add(new CircleModel(supportR, rCircles[1],
                                                new SceneModelParameters()
                                                {
                                                    Color = new Color(Util.GetScaledColor(Color.Yellow, 0.7f), 0.8f),
                                                    HeightOffset = 0,
                                                    Extrusion = 4,
                                                    IsCollisionEnabled = false
                                                }));
            reversedModel.Components.Add(new CircleModel(supportR, rCircles[2],
                                                new SceneModelParameters()
                                                {
                                                    Color = new Color(Util.GetScaledColor(Color.Yellow, 0.7f), 0.8f),
                                                    HeightOffset = 0,
                                                    Extrusion = 4,
                                                    IsCollisionEnabled = false
                                                }));
        }

        /// <summary>
        /// The static model is chosen by orientation, so all bumpers of one orientation share one
        /// model.
        /// </summary>
        public TriangleBumper(Vector2 position, bool reversed)
            : base(reversed ? reversedModel : model, 0, true)
        {
            Position = position;
            // left and right are the two ends of the long, kicking edge.
            Vector2 left = new Vector2(7, -20);
            Vector2 right = new Vector2(0, 0);
            // (-20,7) normalised is about (-0.944, 0.330); negating X gives (0.944, 0.330), the
            // unit normal of the edge (7,-20), since (7,-20)·(20,7) = 0.
            bumpDirection = new Vector2(-20, 7);
            bumpDirection.Normalize();
            bumpDirection = new Vector2(-bumpDirection.X, bumpDirection.Y);

            if (reversed)
            {
                left = new Vector2(0, 0);
                right = new Vector2(-7, -20);
                // The mirrored edge (0,0)–(-7,-20) gets the mirrored normal (-0.944, 0.330).
                bumpDirection.X = -bumpDirection.X;
            }
            Vector2 tl, tr;
            // Two segments along the edge are produced: tl–tr for radius 1.515, and left–right for
            // inR, which overwrites the endpoints. The sensor quad is built from both segments.
            Flipper.GetTangentLineSegment(left, 1.515f, right, 1.515f, out tl, out tr);
            Flipper.GetTangentLineSegment(left, inR, right, inR, out left, out right);

            // Each end of both segments is pulled 10% toward the other end, so the strip stops
            // short of the corner circles.
            float inset = 0.1f;
            sensor = new BumperSensor(new Vector2[] {
                Vector2.Lerp(right, left, inset),
                Vector2.Lerp(left,right,inset),
                Vector2.Lerp(tl, tr, inset),
                Vector2.Lerp(tr, tl, inset)
            });
            // The sensor is a separate body, placed once at the bumper's position with the same
            // body-space offsets.
            sensor.Position = position;
            // The light levels are left at the LightBase defaults, unlike in Bumper.
            light = new LightBase();
            light.PositionSource = this;
            light.Pulsing = true;
            light.OneShotPulse = true;
            // Flares sit at the world position of each corner for this orientation.
            Vector2[] corners = circles;
            if (reversed)
            {
                corners = rCircles;
            }
            for (int i = 0; i < 3; i++)
            {
                LightFlare flare = new LightFlare(new ObjectPosition2D(corners[i] + position, 0), 4.5f, 5, new Color(Util.GetColorScaledToWhite(Color.Green, 0.25f), 0.5f), light);
                LightFlare.AddFlare(flare);
            }
        }

        /// <summary>
        /// Consumes the bumped flag set by UpdatePhysics, giving one light pulse, one low conga
        /// sound and one score per bump.
        /// </summary>
        public override void Update(float msElapsed)
        {
            base.Update(msElapsed);
            if (this.bumped)
            {
                light.Trigger();
                GameEngine.Engine.SoundManager.PlaySound("CongaBumperLow", Position);
                PinballGame.Instance.AddScore(PinballScore.BumperBumped);
                bumped = false;
            }
            light.Update(msElapsed);
        }

        public override void HandleCollision(Box2D.XNA.Contact contact, PolygonBody otherBody, ref ContactImpulse impulse)
        {
            // Non-ragdoll contacts are skipped, and nothing accumulates while power is off.
            if (PinballGame.Instance.PowerEnabled && otherBody is IRagdollBody)
            {
                collisionImpulse += impulse.normalImpulses[0];
                collisionRagdoll = ((IRagdollBody)otherBody).Ragdoll;
            }
        }

        /// <summary>
        /// Runs once per physics step. The cooldown counter starts at float.MaxValue, so the first
        /// hit is not held back.
        /// </summary>
        public virtual void UpdatePhysics(float secondsElapsed)
        {
            secondsSinceLastBump += secondsElapsed;
            // All three conditions must hold: something is touching the edge sensor, the cooldown
            // has passed, and the summed impulse exceeds 20. Impulse from any contact counts
            // toward the total once the sensor is touched.
            if (sensor.CollisionCount > 0 && secondsSinceLastBump > 0.25f && collisionImpulse > 20)
            {
                bumped = true;
                this.secondsSinceLastBump = 0;
                // The kick is three times the impulse, clamped to 200..300. For example, impulse
                // 50 gives 150, raised to 200; 80 gives 240; 120 gives 360, cut to 300.
                float bump = collisionImpulse * 3;
                if (bump < 200)
                {
                    bump = 200;
                }
                if (bump > 300)
                {
                    bump = 300;
                }
                // This is integer division by the body count: two bodies give 5, so a kick of 240
                // becomes 1200 per body.
                bump *= 10 / collisionRagdoll.Bodies.Length;
                foreach (IRagdollBody body in collisionRagdoll.Bodies)
                {
                    // Unlike the round bumper, every body is pushed along the same fixed normal,
                    // applied at its centre of mass.
                    body.PhysicsBody.ApplyLinearImpulse(bumpDirection * bump, body.PhysicsBody.GetWorldCenter());
                }

                // Same local-player rumble as the round bumper.
                if (collisionRagdoll == PinballGame.Instance.Player.Body)
                {
                    PinballGame.Instance.Player.GamePadManager.ForceFeedback.AddVibration(0.25f, 0.25f, 150);
                }

            }
            // Cleared every step, so only impulse gathered since the previous step counts.
            collisionImpulse = 0;
        }

        static Color mainColor;
        public override void AddDrawablesToScene(Scene scene)
        {
            base.AddDrawablesToScene(scene);
        }

        /// <summary>
        /// The sensor's activation follows the bumper's, so the sensor gate in UpdatePhysics
        /// matches what is on the table.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            sensor.Activate();
        }
        public override void Deactivate()
        {
            base.Deactivate();
            sensor.Deactivate();
        }
    }
}
