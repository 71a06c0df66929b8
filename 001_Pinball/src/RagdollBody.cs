/*
 * Builds one oval part of a ragdoll from an invisible circle plus a visible oval polygon that has
 * collision turned off. The body is set up as a heavy bullet body that resists spinning. Strong
 * hits call the owning ragdoll's Whack, and the world matrix sizes and raises the part using the
 * ragdoll's MasterScale and Height.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using System.Collections.Generic;
using XNAGameEngine;

namespace Pinball
{
    public class RagdollBody : DrawablePolygonBody, IRagdollBody
    {
        private Ragdoll ragdoll;

        public Ragdoll Ragdoll
        {
            get { return ragdoll; }
        }
                
        /// <summary>
        /// True only for the part the ragdoll holds as its BodyBody.
        /// </summary>
        public bool IsBody
        {
            get { return this == ragdoll.BodyBody; }
        }
        public RagdollBody(float xRadius, float yRadius, Ragdoll ragdoll)
            : this(xRadius, yRadius, XNAGameEngine.Util.GetScaledColor(Color.Beige, 0.5f), "Concrete", 1, ragdoll)
        {

        }

        public RagdollBody(float xRadius, float yRadius, Color color, string textureName, float extrusion, Ragdoll ragdoll)
            : this(xRadius, yRadius, color, textureName, extrusion, ragdoll, null)
        {

        }

        public RagdollBody(float xRadius, float yRadius, Color color, string textureName, float extrusion, Ragdoll ragdoll, List<SceneModel> extraComponents)
        {
            this.ragdoll = ragdoll;

            CompositeModel model = new CompositeModel();
            // The circle takes the larger of the two radii and is hidden. The 20-point oval is
            // drawn 1.1 and 1.2 times the given radii.
            model.Components.Add(new CircleModel(Math.Max(xRadius, yRadius), new SceneModelParameters() { IsVisible = false }));

            model.Components.Add(new PolygonVectorModel(XNAGameEngine.Util.GenerateOvalVertices(xRadius * 1.1f, yRadius * 1.2f, 20), new SceneModelParameters()
            {
                Color = color,
                Extrusion = extrusion,
                IsCollisionEnabled = false,
                TextureName = textureName
            }));

            if (extraComponents != null)
            {
                foreach (SceneModel component in extraComponents)
                {
                    model.Components.Add(component);
                }
            }

            Init(model, 0, false);
            // Every RagdollBody joins collision group 1001, which player SphereBody instances also
            // use.
            SetCollisionGroup(1001);
            SetDensity(2.5f);

            PhysicsBody.SetLinearDamping(0f);
            // An angular damping of 10 keeps the part from spinning freely while linear motion
            // stays undamped. Bullet mode asks Box2D for continuous collision, so fast parts do
            // not pass through thin shapes.
            PhysicsBody.SetAngularDamping(10f);
            PhysicsBody.SetBullet(true);
        }

        public override void HandleCollision(Contact contact, PolygonBody otherBody, ref ContactImpulse impulse)
        {
            base.HandleCollision(contact, otherBody, ref impulse);

            // Only the first contact point's normal impulse is compared with 100.
            if (impulse.normalImpulses[0] > 100)
            {
                ragdoll.Whack();
            }
        }

        public override Matrix GetWorldMatrix()
        {
            // Scales first, then rotates about Z by the physics angle, then moves to the 2D
            // physics position raised to the ragdoll's Height on Z.
            return Matrix.CreateScale(ragdoll.MasterScale) * Matrix.CreateFromYawPitchRoll(0, 0, physicsBody.Rotation) * Matrix.CreateTranslation(new Vector3(physicsBody.Position, ragdoll.Height));
        }

        #region IRagdollBody Members

        Box2D.XNA.Body IRagdollBody.PhysicsBody
        {
            get { return PhysicsBody; }
        }

        #endregion
    }
}
