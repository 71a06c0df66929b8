/*
 * Builds a flipper's shape by joining circles with their outer tangent lines, and drives the
 * flipper as a kinematic physics body that swings between a rest angle and a raised angle. A
 * static constructor fills two shared models, one for each facing, and each Flipper takes one of
 * them. Each model has a collidable green shell over a thinner, taller white core. The caller sets
 * Flipped from input and then calls UpdatePhysics, which picks the angular velocity from the
 * current rotation and the limits.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using Microsoft.Xna.Framework;
using Box2D.XNA;

namespace Pinball
{
    /// <summary>
    /// A centre and radius pair; GetTangentPolygon joins each circle in an array to the next one,
    /// so array order matters.
    /// </summary>
    public struct Circle
    {
        public Vector2 Center;
        public float Radius;

        public Circle(Vector2 center, float radius)
        {
            Center = center;
            Radius = radius;
        }
    }

    public class Flipper : DrawablePolygonBody
    {
        #region Generic Flipper Model

        /// <summary>
        /// Shared by every non-reversed flipper: a pivot circle of radius 3 at the origin and a tip
        /// circle of radius 1 at (15,0).
        /// </summary>
        static private CirclePolygonModel model;

        static Flipper()
        {
            float extrusion = .5f;
            float flipperRadius = 3;
            float sideRadius = 1;

            model = new CirclePolygonModel();
            model.AddCircles(new Circle[]
                {
                    new Circle(new Vector2(15,0), sideRadius),
                    new Circle(new Vector2(0,0), flipperRadius)
                },
                new SceneModelParameters
                {
                    Color = Util.GetScaledColor(Color.Green, .7f),
                    HeightOffset = 1.5f,
                    Extrusion = extrusion,
                    IsCollisionEnabled = true,
                });
            // The core shrinks both radii by 0.5 so it sits inside the shell, and it has no
            // collision, so the ball only meets the green layer.
            model.AddCircles(new Circle[]
                {
                    new Circle(new Vector2(15,0), sideRadius - .5f),
                    new Circle(new Vector2(0,0), flipperRadius - .5f)
                },
                new SceneModelParameters
                {
                    Color = Util.GetScaledColor(Color.White, .7f),
                    HeightOffset = 0,
                    Extrusion = extrusion+3,
                    IsCollisionEnabled = false,
                });



            // The mirror image of model, with the tip at (-15,0) and the same two layers.
            reversedModel = new CirclePolygonModel();
            reversedModel.AddCircles(new Circle[]
                {
                    new Circle(new Vector2(0,0), flipperRadius),
                    new Circle(new Vector2(-15,0), sideRadius),
                },
                new SceneModelParameters
                {
                    Color = Util.GetScaledColor(Color.Green, .7f),
                    HeightOffset = 1.5f,
                    Extrusion = extrusion,
                    IsCollisionEnabled = true,
                });
            reversedModel.AddCircles(new Circle[]
                {
                    new Circle(new Vector2(0,0), flipperRadius - .5f),
                    new Circle(new Vector2(-15,0), sideRadius - .5f),
                },
                new SceneModelParameters
                {
                    Color = Util.GetScaledColor(Color.White, .7f),
                    HeightOffset = 0,
                    Extrusion = extrusion+3,
                    IsCollisionEnabled = false,
                });
        }

        #endregion

        static private CirclePolygonModel reversedModel;

        /// <summary>
        /// Angular speed handed to Box2D, which takes radians per second; the constructor negates
        /// it for a reversed flipper.
        /// </summary>
        private float velocity = 12;
        /// <summary>
        /// Both angles start as magnitudes, and the constructor turns them into signed limits.
        /// </summary>
        private float restAngle = MathHelper.ToRadians(26);
        private float maxAngle = MathHelper.ToRadians(50);
        private bool flipped = false;
        private bool reversed = false;

        public bool Flipped
        {
            get { return flipped; }
            set 
            {
                // The sound plays only on the change from released to pressed, so setting true on
                // every frame while the button is held does not repeat it.
                if (value && !flipped)
                    GameEngine.Engine.SoundManager.PlaySound("Flipper", this.Position);
                flipped = value; 
            }
        }

        public Flipper(Vector2 position, bool reversed)
            : base(reversed ? reversedModel : model, 0f, false)
        {
            this.reversed = reversed;
            // A kinematic body moves only by the velocity set on it and is not pushed by the ball,
            // so UpdatePhysics alone controls the swing.
            physicsBody.SetType(BodyType.Kinematic);

            // Get the tangent line to where the little head of the flipper meets the big part
            Vector2 pt1, pt2;
            GetTangentLineSegment(
                new Vector2(0, 0),
                2,
                new Vector2(10, 0),
                1, 
                out pt1,
                out pt2);

            Position = position;
            // A normal flipper rests at -26 degrees and rises at +12 to 24 degrees; a reversed one
            // rests at +26 degrees and rises at -12 to -24 degrees.
            if (reversed)
            {
                velocity = -velocity;
                maxAngle = -maxAngle + restAngle;
            }
            else
            {
                restAngle = -restAngle;
                maxAngle = maxAngle + restAngle;
            }
            Rotation = restAngle;
            
            SetCollisionGroup(1000);
        }

        public override void Update(float msElapsed)
        {
            base.Update(msElapsed);
        }

        /// <summary>
        /// Handles kinematic and sensor-based updates
        /// </summary>
        /// <param name="secondsElapsed"></param>
        public void UpdatePhysics(float secondsElapsed)
        {
            // Each branch moves the flipper toward its target and sets zero once the rotation is
            // at or past it; the comparisons flip for a reversed flipper because its angles and
            // velocity are negated.
            if (flipped)
            {
                if (reversed)
                {                    
                    if (Rotation <= maxAngle)
                        physicsBody.SetAngularVelocity(0);
                    else
                        physicsBody.SetAngularVelocity(velocity);
                }
                else
                {                    
                    if (Rotation >= maxAngle)                    
                        physicsBody.SetAngularVelocity(0);
                    else        
                        physicsBody.SetAngularVelocity(velocity);
                }         
            }
            else
            {
                if (reversed)
                {                                        
                    if (Rotation >= restAngle)
                        physicsBody.SetAngularVelocity(0);
                    else
                        physicsBody.SetAngularVelocity(-velocity);
                }
                else
                {                    
                    if (Rotation <= restAngle)
                        physicsBody.SetAngularVelocity(0);
                    else
                        physicsBody.SetAngularVelocity(-velocity);
                }
            }
        }                       
        
        /// <summary>
        /// Find the line segment (p1, p2) that represents the tangent between two circles represented
        /// by (c1, r1) and (c2, r2). Assumes that c1 and c2 are on the same side as the tangent line.
        /// Note that (p1, p2) may be the same if r1==r2.
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="r1"></param>
        /// <param name="c2"></param>
        /// <param name="r2"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        static public void GetTangentLineSegment(
            Vector2 c1, 
            float r1, 
            Vector2 c2, 
            float r2, 
            out Vector2 p1, 
            out Vector2 p2)
        {
            float angle = 0;
            Vector2 diff = c1 - c2;
            // diff turned a quarter turn gives a unit normal to the line between the centres;
            // swapping c1 and c2 negates it, which moves the tangent to the other side.
            Vector2 centerLine = new Vector2(-diff.Y, diff.X);
            centerLine.Normalize();
            if (r1==r2)
            {
                // Although in the limit it is representable, just set the 
                // points to be parallel 
                p1 = c1 + centerLine * r1;
                p2 = c2 + centerLine * r2;
                return;
            }

            float dist = diff.Length();
            // The tilt is 0 for equal radii and grows as the radii differ. For the model's first
            // pair, c1 (15,0) with r1 1 and c2 (0,0) with r2 3, the ratio is -2/15, acos gives
            // about 1.705, and the tilt is about -0.134 radians. If the radius difference exceeds
            // the centre distance, the acos argument leaves [-1, 1] and the result is NaN.
            angle = (float)(Math.PI / 2 - Math.Acos((r1 - r2) / dist));
            float totalAngle = Util.GetAngle(centerLine) + angle;

            // One direction is scaled by each radius, so the two touch points sit on parallel
            // radii, as an outer tangent needs.
            p1 = c1 + Util.GetAngleUnitVector(totalAngle) * r1;
            p2 = c2 + Util.GetAngleUnitVector(totalAngle) * r2;
        }

        static public Vector2[] GetTangentPolygon(Circle[] circles)
        {
            // N circles give N segments and 2N points; an empty array fails on the closing call's
            // index of -1.
            Vector2[] result = new Vector2[circles.Length * 2];
            int i=0;
            // Arguments are evaluated left to right, so each call fills result[i] and then
            // result[i+1].
            for (int q = 0; q < circles.Length - 1; q++)
                GetTangentLineSegment(
                    circles[q].Center,
                    circles[q].Radius,
                    circles[q + 1].Center,
                    circles[q + 1].Radius,
                    out result[i++],
                    out result[i++]);
            // The closing segment runs from the last circle back to the first; its reversed order
            // puts it on the other side, so two circles give one flank out and the other flank
            // back.
            GetTangentLineSegment(
                circles[circles.Length - 1].Center,
                circles[circles.Length - 1].Radius,
                circles[0].Center,
                circles[0].Radius,
                out result[i++],
                out result[i++]);

            return result;
        }

    }

    public class CirclePolygonModel : CompositeModel
    {
        public void AddCircles(Circle[] circles, SceneModelParameters renderParameters)
        {
            AddCircles(circles, renderParameters, renderParameters);
        }

        public void AddCircles(Circle[] circles, SceneModelParameters renderParameters, SceneModelParameters circleRenderParameters)
        {
            // The hull polygon covers the straight sides, and the circle models added next round
            // off each end.
            this.Components.Add(new PolygonVectorModel(
                    Flipper.GetTangentPolygon(circles),
                    renderParameters));

            for (int i = 0; i < circles.Length; i++)
            {
                Components.Add(
                    new CircleModel(
                        circles[i].Radius,
                        circles[i].Center,
                        circleRenderParameters));
            }
        }
    }
}
