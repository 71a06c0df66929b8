/*
 * Builds a flap pinned to the static world by a Box2D revolute joint; the joint's limits let it
 * turn only one way from its resting angle, and its motor keeps pushing it back to rest.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using Box2D.XNA;

namespace Pinball
{
    #region OneWayGate Class

    /// <summary>
    /// A motorised gate that swings open in one direction only
    /// </summary>
    public class OneWayGate : DrawablePolygonBody
    {
        public OneWayGate(Vector2 center, float radius, float restAngle, float swingAngle)
        {
            CompositeModel compositeModel = new CompositeModel();

            // Shifted radius/2 along Y, both bars run from the pivot outwards; this visible one
            // has collision off.
            compositeModel.Components.Add(new PolygonVectorModel(Util.GenerateRectangleVertices(.5f, radius,
                new Vector2(0, radius / 2)), new SceneModelParameters()
                {
                    Color = new Color(.4f, .4f, .4f),
                    Extrusion = .5f,
                    HeightOffset = 1,
                    IsCollisionEnabled = false
                }));

            compositeModel.Components.Add(new PolygonVectorModel(Util.GenerateRectangleVertices(1.5f, radius,
                new Vector2(0, radius / 2)), new SceneModelParameters()
                {
                    Color = new Color(.4f, .4f, .4f),
                    Extrusion = .5f,
                    HeightOffset = 1,
                    IsVisible = false
                }));

            Init(compositeModel, 0, false);

            // Degrees are negated and turned into radians, so a swingAngle of 90 becomes about
            // -1.571.
            restAngle = -MathHelper.ToRadians(restAngle);
            swingAngle = -MathHelper.ToRadians(swingAngle);

            Position = center;
            // Rotation must be set before jointDef.Initialize, which takes the current relative
            // angle as the joint's zero, so the limits are measured from restAngle.
            Rotation = restAngle;
            SetCollisionGroup(1000);
            SetDensity(0.1f);

            // Create Motor
            RevoluteJointDef jointDef = new RevoluteJointDef();
            jointDef.Initialize(physicsBody, GameEngine.Engine.StaticWorldBody, center);

            if (swingAngle > 0)
            {
                jointDef.lowerAngle = 0;
                jointDef.upperAngle = swingAngle;
            }
            else
            {
                jointDef.lowerAngle = swingAngle;
                jointDef.upperAngle = 0;
            }

            jointDef.enableLimit = true;
            jointDef.enableMotor = true;
            // The motor turns opposite to the swing, toward 0: for -1.571 the limits are -1.571 to
            // 0 and the speed is +20.
            if (swingAngle > 0)
            {
                jointDef.motorSpeed = -20f;
            }
            else
            {
                jointDef.motorSpeed = 20f;
            }

            jointDef.maxMotorTorque = 1000f;

            GameEngine.Engine.PhysicsWorld.CreateJoint(jointDef);
        }
    }

    #endregion
}
