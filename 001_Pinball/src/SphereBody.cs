/*
 * Wraps an invisible circle physics body as a ragdoll part whose collision group depends on
 * isPlayer, and plays a "Tap" sound at its position on hard impacts.
 */
using Box2D.XNA;

namespace Pinball
{
    public class SphereBody : XNAGameEngine.PolygonBody, IRagdollBody
    {
        private Ragdoll ragdoll;

        public Ragdoll Ragdoll
        {
            get { return ragdoll; }
        }
        
        public bool IsBody
        {
            get { return true; }
        }
        
        public SphereBody(float radius, Ragdoll ragdoll, bool isPlayer)
            : base(new XNAGameEngine.CircleModel(radius, new XNAGameEngine.SceneModelParameters() { IsVisible = false }), false)
        {
            this.ragdoll = ragdoll;

            // Non-player spheres go in group 1002, while player spheres share group 1001 with
            // RagdollBody parts.
            if (!isPlayer)
            {
                SetCollisionGroup(1002);
            }
            else
            {
                SetCollisionGroup(1001);
            }
            // The body is frictionless, slightly bouncy and undamped, so it keeps its speed.
            SetDensity(4);
            SetFrictionCoefficient(0);
            SetRestitutionCoefficient(0.15f);

            physicsBody.SetLinearDamping(0);
            physicsBody.SetAngularDamping(0);
            physicsBody.SetBullet(true);
        }

        public override void HandleCollision(Contact contact, XNAGameEngine.PolygonBody otherBody, ref ContactImpulse impulse)
        {
            base.HandleCollision(contact, otherBody, ref impulse);

            // This threshold of 1000 is ten times the one RagdollBody uses for Whack.
            if (impulse.normalImpulses[0] > 1000)
            {
                XNAGameEngine.GameEngine.Engine.SoundManager.PlaySound("Tap", Position);
            }
        }

        #region IRagdollBody Members

        Box2D.XNA.Body IRagdollBody.PhysicsBody
        {
            get { return PhysicsBody; }
        }

        #endregion
    }
}
