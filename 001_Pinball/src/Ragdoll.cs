/*
 * Builds a jointed physics puppet of ten Box2D bodies tied together by nine revolute joints, and
 * draws a 3D avatar posed from those joint angles. In the OldSkool game type a single sphere body
 * stands in for the whole puppet: BodyBody, Bodies, SetPosition, SetAwake, ClearActivity,
 * Activate, Deactivate and DrawAvatar all branch on PinballGame.Instance.GameType to pick the
 * sphere or the ten parts. The constructor must create every body and the sphere before
 * SetPosition and the joints. Update counts down two timers, one for a temporary modification and
 * one for a whacked facial expression. UpdatePhysics applies game-pad forces, and DrawAvatar turns
 * joint angles into bone transforms each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Box2D.XNA;
using XNAGameEngine;

namespace Pinball
{

    /// <summary>
    /// A simple puppet-like object built from joined movable parts with an avatar head.
    /// </summary>
    public class Ragdoll
    {
        //--------------------------------------------
        // Settings
        //--------------------------------------------

        const float sphereRadius = 1.5f;

        /// <summary>
        /// Two scale factors; the code shown here does not read them.
        /// </summary>
        const float scale = 1f / 24f;
        const float offset = scale * 2;

        /// <summary>
        /// Half-extents in world units: the torso is 1 wide and 2 tall. SetPosition and the joint
        /// anchors in the constructor use these values, so changing one moves both the layout and
        /// the attachment points.
        /// </summary>
        const float bodyYRadius = 1f;
        const float bodyXRadius = 0.5f;

        const float headYRadius = 0.8333333f;
        const float headXRadius = 0.6666666f;

        const float leftUpperArmYRadius = 0.25f;
        const float leftUpperArmXRadius = 0.41666666f;

        const float rightUpperArmYRadius = 0.25f;
        const float rightUpperArmXRadius = 0.41666666f;

        const float leftArmYRadius = 0.25f;
        const float leftArmXRadius = 0.5f;

        const float rightArmYRadius = 0.25f;
        const float rightArmXRadius = 0.5f;

        const float leftThighYRadius = 0.5f;
        const float leftThighXRadius = 0.25f;

        const float rightThighYRadius = 0.5f;
        const float rightThighXRadius = 0.25f;

        const float leftCalfYRadius = 0.5f;
        const float leftCalfXRadius = 0.25f;

        const float rightCalfYRadius = 0.5f;
        const float rightCalfXRadius = 0.25f;

        //--------------------------------------------
        // Private members
        //--------------------------------------------
        
        private Avatar avatar;
        /// <summary>
        /// Only SetRandomAvatar and SetAvatar set this. ResetAvatar regenerates from it, so a
        /// temporary random avatar is undone by returning to this description.
        /// </summary>
        private AvatarDescription avatarDescription;
        /// <summary>
        /// The face passed to avatar.Draw. Whack sets it to shocked, and Update turns it back to
        /// happy once whackMS runs out.
        /// </summary>
        private AvatarExpression expression;
        /// <summary>
        /// Milliseconds left of the shocked face. Whack sets it to 1000, and Update counts it down.
        /// </summary>
        private float whackMS;

        private bool isPlayer;

        /// <summary>
        /// The active temporary effect. TriggerModification sets it, and CancelModification undoes
        /// its side effects and sets it back to None.
        /// </summary>
        private ERagdollModification modification;

        /// <summary>
        /// Milliseconds until the active modification expires. TriggerModification sets it to
        /// 15000, and Update calls CancelModification when it reaches zero or below.
        /// </summary>
        private float modificationMS;

        private bool showDrained;

        /// <summary>
        /// One rotation per avatar bone. DrawAvatar overwrites only the indices tied to joints, so
        /// every other bone keeps the identity set in the constructor.
        /// </summary>
        private Matrix[] boneTransformations = new Matrix[71];
        /// <summary>
        /// Z coordinate of the avatar in DrawAvatar. It also lifts the OldSkool sphere, whose z is
        /// sphereRadius + height - 2: with the default 2 the sphere centre sits at 1.5, its own
        /// radius.
        /// </summary>
        private float height = 2f;
        private float masterScale = 1f;
        private float avatarScale = 5f;

        /// <summary>
        /// Starts true, so DrawAvatar draws nothing until Drained is cleared or ShowDrained is set.
        /// </summary>
        private bool drained = true;

        // Bodies
        private RagdollBody headBody;
        private RagdollBody bodyBody;
        private RagdollBody leftUpperArmBody;
        private RagdollBody leftArmBody;
        private RagdollBody rightUpperArmBody;
        private RagdollBody rightArmBody;
        private RagdollBody leftThighBody;
        private RagdollBody rightThighBody;
        private RagdollBody rightCalfBody;
        private RagdollBody leftCalfBody;

        /// <summary>
        /// The ten parts in a fixed order: torso, head, upper arms, forearms, thighs, calves.
        /// DoMoveRotate iterates it, and the Bodies property hands it out outside OldSkool mode.
        /// </summary>
        private IRagdollBody[] bodies = new IRagdollBody[10];

        // Joints
        private RevoluteJoint neckJoint;
        private RevoluteJoint leftShoulderJoint;
        private RevoluteJoint rightShoulderJoint;
        private RevoluteJoint leftElbowJoint;
        private RevoluteJoint rightElbowJoint;
        private RevoluteJoint leftHipJoint;
        private RevoluteJoint rightHipJoint;
        private RevoluteJoint leftKneeJoint;
        private RevoluteJoint rightKneeJoint;

        // Old skool version

        private SphereBody sphereBody;
        private SpherePrimitive sphereMesh;
        private Texture2D sphereTexture;

        /// <summary>
        /// One-element array so that Bodies can return the same array type in OldSkool mode.
        /// </summary>
        private IRagdollBody[] sphereBodies = new IRagdollBody[1];

        private Vector2 position;

        //--------------------------------------------
        // Public methods
        //--------------------------------------------

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="position">The position of the puppet center in world space.</param>
        public Ragdoll(Vector2 position, bool isPlayer)
        {
            this.position = position;
            this.isPlayer = isPlayer;

            // Create the avatar
            avatar = new Avatar();

            // Generated without a description, so avatarDescription stays unset until
            // SetRandomAvatar or SetAvatar is called.
            avatar.GenerateNewAvatar();

            for (int i = 0; i < 71; i++)
            {
                // Identity means no rotation, so bones DrawAvatar never touches keep their rest
                // pose.
                boneTransformations[i] = Matrix.Identity;
            }

            // Create body parts
            var color = Util.GetScaledColor(Color.Beige, 0.7f);

            // The torso uses the short constructor. The head, forearms and calves below are given
            // a colour, a name and a size value as well.
            bodyBody = new RagdollBody(bodyXRadius, bodyYRadius, this);

            // The head carries two extra circles of radius 0.5, placed at x = ±headXRadius and y =
            // 1/3 and extruded by 0.5. Their collision is turned off, so they are drawn but do not
            // push the ball or the table.
            headBody = new RagdollBody(headXRadius, headYRadius, Color.White,
                                "PuppetHead", sphereRadius, this, 
                                new List<SceneModel>{ 
                                    new PolygonVectorModel(Util.OffsetVertices(Util.GenerateCircleVertices(0.5f, 20), new Vector2(-headXRadius, 0.5f * 2f / 3f)),
                                        new SceneModelParameters{
                                            Color = Util.GetScaledColor(Color.Beige, 0.5f),
                                            Extrusion = 0.5f,
                                            HeightOffset = 0.5f,
                                            IsCollisionEnabled = false
                                        }),
                                    new PolygonVectorModel(Util.OffsetVertices(Util.GenerateCircleVertices(0.5f, 20), new Vector2(headXRadius, 0.5f * 2f / 3f)),
                                        new SceneModelParameters{
                                            Color = Util.GetScaledColor(Color.Beige, 0.5f),
                                            Extrusion = 0.5f,
                                            HeightOffset = 0.5f,
                                            IsCollisionEnabled = false
                                        })
                                });
            // The upper arms are wider than tall (0.83 by 0.5), while thighs and calves are taller
            // than wide (0.5 by 1).
            leftUpperArmBody = new RagdollBody(leftUpperArmXRadius, leftUpperArmYRadius, this);
            rightUpperArmBody = new RagdollBody(rightUpperArmXRadius, rightUpperArmYRadius, this);
            leftArmBody = new RagdollBody(leftArmXRadius, leftArmYRadius, color, "Concrete", 1.2f, this);
            rightArmBody = new RagdollBody(rightArmXRadius, rightArmYRadius, color, "Concrete", 1.2f, this);
            leftThighBody = new RagdollBody(leftThighXRadius, leftThighYRadius, this);
            rightThighBody = new RagdollBody(rightThighXRadius, rightThighYRadius, this);
            leftCalfBody = new RagdollBody(leftCalfXRadius, leftCalfYRadius, color, "Concrete", 1.2f, this);
            rightCalfBody = new RagdollBody(rightCalfXRadius, rightCalfYRadius, color, "Concrete", 1.2f, this);

            // Create bodies array for iteration
            
            bodies[0] = bodyBody;
            // The order must match the comment on the bodies field, since callers of Bodies may
            // rely on index positions.
            bodies[1] = headBody;
            bodies[2] = leftUpperArmBody;
            bodies[3] = rightUpperArmBody;
            bodies[4] = leftArmBody;
            bodies[5] = rightArmBody;
            bodies[6] = leftThighBody;
            bodies[7] = rightThighBody;
            bodies[8] = leftCalfBody;
            bodies[9] = rightCalfBody;

            // The old skool sphere is made first, since SetPosition moves it in that mode.
            sphereBody = new SphereBody(sphereRadius, this, isPlayer);

            // Position bodies in world space
            SetPosition(position);

            // Create joints
            neckJoint = CreateJoint(headBody.PhysicsBody, new Vector2(0f, -headYRadius),
                bodyBody.PhysicsBody, new Vector2(0f, bodyYRadius));

            // Each joint pairs a point on a limb with a point on its parent in body-local
            // coordinates. For example, the left shoulder joins the upper arm's right edge
            // (0.4167, 0) to the torso at (-0.25, 0.75).
            leftShoulderJoint = CreateJoint(leftUpperArmBody.PhysicsBody, new Vector2(leftUpperArmXRadius, 0f),
                bodyBody.PhysicsBody, new Vector2(-bodyXRadius / 2, 3f / 4f * bodyYRadius));
            rightShoulderJoint = CreateJoint(rightUpperArmBody.PhysicsBody, new Vector2(-rightUpperArmXRadius, 0f),
                bodyBody.PhysicsBody, new Vector2(bodyXRadius / 2, 3f / 4f * bodyYRadius));

            // The elbows join each forearm's inner edge to its upper arm's outer edge. Left and
            // right use mirrored X signs.
            leftElbowJoint = CreateJoint(leftArmBody.PhysicsBody, new Vector2(leftArmXRadius, 0f),
                leftUpperArmBody.PhysicsBody, new Vector2(-leftUpperArmXRadius, 0));
            rightElbowJoint = CreateJoint(rightArmBody.PhysicsBody, new Vector2(-rightArmXRadius, 0f),
                rightUpperArmBody.PhysicsBody, new Vector2(rightUpperArmXRadius, 0));

            // The hips join each thigh's top (0, 0.5) to the torso at x = ±0.25, y = -0.75. The
            // knees join each calf's top to its thigh's bottom.
            leftHipJoint = CreateJoint(leftThighBody.PhysicsBody, new Vector2(0f, leftThighYRadius),
                bodyBody.PhysicsBody, new Vector2(bodyXRadius / 2, -3f / 4f * bodyYRadius));
            rightHipJoint = CreateJoint(rightThighBody.PhysicsBody, new Vector2(0f, rightThighYRadius),
                bodyBody.PhysicsBody, new Vector2(-bodyXRadius / 2, -3f / 4f * bodyYRadius));

            leftKneeJoint = CreateJoint(leftCalfBody.PhysicsBody, new Vector2(0f, leftCalfYRadius),
                leftThighBody.PhysicsBody, new Vector2(0f, -leftThighYRadius));
            rightKneeJoint = CreateJoint(rightCalfBody.PhysicsBody, new Vector2(0f, rightCalfYRadius),
                rightThighBody.PhysicsBody, new Vector2(0, -rightThighYRadius));

            // Create old skool objects

            sphereMesh = new SpherePrimitive(GameEngine.Engine.GraphicsDevice, sphereRadius * 2, 20);
            // The sphere is drawn with a single white pixel texture; the colour comes from the
            // tint passed in DrawAvatar.
            sphereTexture = GameEngine.Engine.SingleWhitePixelTexture;
            // Filled last, after SetPosition has already moved sphereBody. Only the Bodies
            // property reads this array.
            sphereBodies[0] = sphereBody;
        }

        /// <summary>
        /// Vertical placement of the avatar and of the OldSkool sphere; see the height field.
        /// </summary>
        public float Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Multiplies avatarScale when drawing. TriggerModification sets it to 1.75 for Large, and
        /// CancelModification restores 1.
        /// </summary>
        public float MasterScale
        {
            get { return masterScale; }
            set { masterScale = value; }
        }

        /// <summary>
        /// When true, DrawAvatar returns at once unless ShowDrained is also true.
        /// </summary>
        public bool Drained
        {
            get { return drained; }
            set { drained = value; }
        }

        /// <summary>
        /// Lets a drained puppet still be drawn. Reset clears it.
        /// </summary>
        public bool ShowDrained
        {
            get { return showDrained; }
            set { showDrained = value; }
        }

        //--------------------------------------------
        // Body and joint properties
        //--------------------------------------------

        public RevoluteJoint NeckJoint
        {
            // The joints are created once in the constructor and never replaced, so these getters
            // always return the same instances.
            get { return neckJoint; }
        }

        public RevoluteJoint LeftShoulderJoint
        {
            get { return leftShoulderJoint; }
        }

        public RevoluteJoint RightShoulderJoint
        {
            get { return rightShoulderJoint; }
        }

        public RevoluteJoint LeftElbowJoint
        {
            get { return leftElbowJoint; }
        }

        public RevoluteJoint RightElbowJoint
        {
            get { return rightElbowJoint; }
        }

        public RevoluteJoint LeftHipJoint
        {
            get { return leftHipJoint; }
        }

        public RevoluteJoint RightHipJoint
        {
            get { return rightHipJoint; }
        }

        public RevoluteJoint LeftKneeJoint
        {
            get { return leftKneeJoint; }
        }

        public RevoluteJoint RightKneeJoint
        {
            get { return rightKneeJoint; }
        }

        public DrawablePolygonBody HeadBody
        {
            get { return headBody; }
        }

        /// <summary>
        /// Returns the sphere in OldSkool mode. Update uses this property for the sound and
        /// particle position when a modification expires, so the effect follows whichever body is
        /// active.
        /// </summary>
        public PolygonBody BodyBody
        {
            get
            {
                // The game type is read on every call, not cached, so the returned body follows
                // the current mode.
                if (PinballGame.Instance.GameType == EGameType.OldSkool)
                {
                    return sphereBody;
                }

                return bodyBody;
            }
        }

        public DrawablePolygonBody LeftUpperArmBody
        {
            get { return leftUpperArmBody; }
        }

        public DrawablePolygonBody LeftArmBody
        {
            get { return leftArmBody; }
        }

        public DrawablePolygonBody RightUpperArmBody
        {
            get { return rightUpperArmBody; }
        }

        public DrawablePolygonBody RightArmBody
        {
            get { return rightArmBody; }
        }

        public DrawablePolygonBody LeftThighBody
        {
            get { return leftThighBody; }
        }

        public DrawablePolygonBody RightThighBody
        {
            get { return rightThighBody; }
        }

        public DrawablePolygonBody RightCalfBody
        {
            get { return rightCalfBody; }
        }

        public DrawablePolygonBody LeftCalfBody
        {
            get { return leftCalfBody; }
        }

        /// <summary>
        /// OldSkool gets the one-element sphere array and every other mode gets the ten-part array.
        /// Callers should not assume a length.
        /// </summary>
        public IRagdollBody[] Bodies
        {
            get 
            {
                if (PinballGame.Instance.GameType == EGameType.OldSkool)
                {
                    return sphereBodies;
                }

                return bodies; 
            }
        }

        /// <summary>
        /// Updates position and animations.
        /// </summary>
        /// <param name="msElapsed">Time elapsed since the last call to Update.</param>
        public void Update(float msElapsed)
        {
            // The modification timer only runs while positive. When it crosses zero, a sound and
            // 20 yellow radial particles play at the active body before the modification is
            // undone.
            if (modificationMS > 0f)
            {
                modificationMS -= msElapsed;
                if (modificationMS <= 0)
                {
                    GameEngine.Engine.SoundManager.PlaySound("PopCrackle", BodyBody.Position);
                    PinballGame.Instance.ParticleSystem.AddRadialParticles(new Vector3(BodyBody.Position, 0), new Vector3(0, 0, 5), 20, 20, Color.Yellow, 0.3f, 100);
                    CancelModification();
                }
            }

            // Once whackMS drops to zero or below, the face goes back to happy eyes, neutral brows
            // and a laughing mouth. In CoverArtMode the reset is skipped and the timer stays at
            // its negative value, so this block does not run again until the next Whack.
            if (whackMS > 0)
            {
                whackMS -= msElapsed;

                if (whackMS <= 0 && !PinballGame.CoverArtMode)
                {
                    whackMS = 0;
                    expression.LeftEye = AvatarEye.Happy;
                    expression.LeftEyebrow = AvatarEyebrow.Neutral;
                    expression.RightEye = AvatarEye.Happy;
                    expression.RightEyebrow = AvatarEyebrow.Neutral;
                    expression.Mouth = AvatarMouth.Laughing;
                }
            }
        }

        /// <summary>
        /// Called with seconds, unlike Update, which takes milliseconds. Only the torso's sleep
        /// state is checked, even in OldSkool mode.
        /// </summary>
        public void UpdatePhysics(float secondsElapsed)
        {
            // Nudge the body with a random impulse when it has fallen asleep
            if (!bodyBody.PhysicsBody.IsAwake())
            {
                // Each axis gets 100 + 150·r with r in [0,1), so the impulse lies between 100 and
                // 250 on both X and Y. For example, r = 0.5 gives 175. This keeps the puppet from
                // staying at rest.
                bodyBody.PhysicsBody.ApplyLinearImpulse(new Vector2(100 + 150 * (float)GameEngine.Engine.Random.NextDouble(), 100 + 150 * (float)GameEngine.Engine.Random.NextDouble()), bodyBody.Position);
            }

            if (PinballGame.Instance.GameType == EGameType.SockPuppetPinball)
            {
                // Game-pad steering applies only in SockPuppetPinball; other modes leave the parts
                // to collisions.
                DoMoveRotate();
            }
        }

        /// <summary>
        /// Applies the left stick X times 200 as a horizontal force at the centre of each of the
        /// ten parts, then the right stick X times -2000 as torque on the torso. For example, full
        /// right on the right stick gives -2000 torque. Forces go to every body so the puppet moves
        /// as a whole instead of dragging limbs.
        /// </summary>
        public void DoMoveRotate()
        {
            foreach (var body in bodies)
            {
                body.PhysicsBody.ApplyForce(new Vector2(PinballGame.Instance.Player.GamePadManager.CurrentState.ThumbSticks.Left.X * 200, 0), body.PhysicsBody.Position);
            }

            bodyBody.PhysicsBody.ApplyTorque(PinballGame.Instance.Player.GamePadManager.CurrentState.ThumbSticks.Right.X * -2000);
        }

        private void DoArmWave()
        {
            // A stick counts as active above a length of 0.1. Below that, the shoulder motor is
            // released and both shoulder and elbow go back to the ±85° range set in CreateJoint.
            if (PinballGame.Instance.Player.GamePadManager.CurrentState.ThumbSticks.Left.Length() > 0.1f)
            {
                leftShoulderJoint.EnableMotor(true);
                leftShoulderJoint.SetMaxMotorTorque(100000);

                var leftAngle = PinballGame.Instance.Player.GamePadManager.CurrentState.ThumbSticks.Left.Y;
                // Stick Y is multiplied by sphereRadius (1.5) and clamped to [-1,1]. For example,
                // Y = 0.5 gives 0.75, and the upper limit becomes 0.75·π/2 ≈ 1.18 rad. The motor
                // at speed 20 then drives the arm against that limit.
                leftAngle = MathUtil.Clamp(leftAngle * sphereRadius, -1, 1);

                if (leftAngle > 0)
                {
                    leftShoulderJoint.SetMotorSpeed(20);
                    // For a raised stick the lower limit stays at -85° and only the upper limit
                    // follows the stick. The negative branch mirrors this with motor speed -20.
                    leftShoulderJoint.SetLimits(MathHelper.ToRadians(-85), leftAngle * ((float)Math.PI / 2));
                }
                else
                {
                    leftShoulderJoint.SetMotorSpeed(-20);
                    leftShoulderJoint.SetLimits(leftAngle * ((float)Math.PI / 2), MathHelper.ToRadians(85));
                }

                // Locks the elbow to ±0.01 rad while the shoulder is driven, so the whole arm
                // swings stiffly.
                leftElbowJoint.SetLimits(-0.01f, 0.01f);
            }
            else
            {
                leftShoulderJoint.EnableMotor(false);
                leftShoulderJoint.SetLimits(MathHelper.ToRadians(-85), MathHelper.ToRadians(85));
                leftElbowJoint.SetLimits(MathHelper.ToRadians(-85), MathHelper.ToRadians(85));
            }

            if (PinballGame.Instance.Player.GamePadManager.CurrentState.ThumbSticks.Right.Length() > 0.1f)
            {
                rightShoulderJoint.EnableMotor(true);
                rightShoulderJoint.SetMaxMotorTorque(100000);

                // The right stick Y is negated, so pushing both sticks the same way turns the
                // mirrored shoulders in opposite directions.
                var rightAngle = -PinballGame.Instance.Player.GamePadManager.CurrentState.ThumbSticks.Right.Y;
                rightAngle = MathUtil.Clamp(rightAngle * sphereRadius, -1, 1);

                if (rightAngle > 0)
                {
                    rightShoulderJoint.SetMotorSpeed(20);
                    rightShoulderJoint.SetLimits(MathHelper.ToRadians(-85), rightAngle * ((float)Math.PI / 2));
                }
                else
                {
                    rightShoulderJoint.SetMotorSpeed(-20);
                    rightShoulderJoint.SetLimits(rightAngle * ((float)Math.PI / 2), MathHelper.ToRadians(85));
                }

                rightElbowJoint.SetLimits(-0.01f, 0.01f);
            }
            else
            {
                rightShoulderJoint.EnableMotor(false);
                rightShoulderJoint.SetLimits(MathHelper.ToRadians(-85), MathHelper.ToRadians(85));
                rightElbowJoint.SetLimits(MathHelper.ToRadians(-85), MathHelper.ToRadians(85));
            }
        }

        public void TriggerModification(ERagdollModification modification)
        {
            // Any running modification is undone first, so effects do not stack. For example,
            // Large followed by Large resets masterScale to 1 and then sets 1.75 again.
            CancelModification();

            // Stored before the switch, because AddDrawablesToScene checks for SockPuppet and
            // would otherwise do nothing outside SockPuppetPinball.
            this.modification = modification;

            switch (modification)
            {
                case ERagdollModification.RandomAvatar:
                    SetTemporaryRandomAvatar();
                    break;
                case ERagdollModification.Large:
                    // ResetAvatar regenerates the avatar from the stored description after the
                    // scale change.
                    masterScale = 1.75f;
                    ResetAvatar();
                    break;
                case ERagdollModification.SockPuppet:
                    AddDrawablesToScene(GameEngine.Engine.Scene);
                    break;
            }

            // Every modification, None included, starts a 15-second countdown, which Update
            // checks.
            modificationMS = 15000.0f;
        }

        /// <summary>
        /// Undoes whichever modification is stored. With None stored it only zeroes the timer. The
        /// timer is zeroed first so Update does not expire the modification a second time.
        /// </summary>
        public void CancelModification()
        {
            modificationMS = 0f;

            switch (modification)
            {
                case ERagdollModification.RandomAvatar:
                    ResetAvatar();
                    break;
                case ERagdollModification.Large:
                    masterScale = 1f;
                    ResetAvatar();
                    break;
                case ERagdollModification.SockPuppet:
                    RemoveDrawablesFromScene(GameEngine.Engine.Scene);
                    break;
            }

            // Cleared last, so the switch above still sees which effect to undo.
            modification = ERagdollModification.None;
        }

        /// <summary>
        /// Keeps the random description, so later ResetAvatar calls restore this same look.
        /// </summary>
        public void SetRandomAvatar()
        {
            avatarDescription = AvatarDescription.CreateRandom();
            avatar.GenerateNewAvatar(avatarDescription);
        }

        /// <summary>
        /// Leaves avatarDescription alone, so ResetAvatar, called by CancelModification for
        /// RandomAvatar, brings back the stored avatar.
        /// </summary>
        public void SetTemporaryRandomAvatar()
        {
            avatar.GenerateNewAvatar();
        }

        public void SetAvatar(AvatarDescription description)
        {
            avatarDescription = description;
            avatar.GenerateNewAvatar(description);
        }

        /// <summary>
        /// Draws the 3D avatar.
        /// </summary>
        /// <param name="viewMatrix">The view matrix to use for rendering the avatar.</param>
        /// <param name="projectionMatrix">The projection matrix to use for rendering the avatar.</param>
        public void DrawAvatar(ref Matrix viewMatrix, ref Matrix projectionMatrix)
        {
            // Drawing is skipped while drained unless ShowDrained forces it.
            if (drained && !showDrained)
            {
                return;
            }

            if (PinballGame.Instance.GameType == EGameType.OldSkool)
            {
                // OldSkool draws a 3-unit-wide sphere tinted white at 0.65, rolled by the sphere
                // body's rotation and placed at its position.
                sphereMesh.Draw(Matrix.CreateFromYawPitchRoll(0, 0, sphereBody.Rotation) * Matrix.CreateTranslation(new Vector3(sphereBody.Position, sphereRadius + height - 2)), viewMatrix, projectionMatrix, Util.GetScaledColor(Color.White, 0.65f));
                return;
            }

            // Sock-puppet drawing is done by the scene drawables added in AddDrawablesToScene, so
            // the avatar is not drawn then.
            if (PinballGame.Instance.GameType == EGameType.SockPuppetPinball || modification == ERagdollModification.SockPuppet)
            {
                return;
            }

            // Set the bone angles based on the physics bodies' angles
            boneTransformations[0] = Matrix.CreateRotationZ(bodyBody.PhysicsBody.Rotation);
            // Each mapped bone gets the negated angle of its joint around Z, while the root bone
            // uses the torso's rotation unchanged. Indices not set here keep the identity from the
            // constructor.
            boneTransformations[19] = Matrix.CreateRotationZ(-neckJoint.GetJointAngle());

            boneTransformations[20] = Matrix.CreateRotationZ(-rightShoulderJoint.GetJointAngle());
            boneTransformations[22] = Matrix.CreateRotationZ(-leftShoulderJoint.GetJointAngle());

            boneTransformations[25] = Matrix.CreateRotationZ(-rightElbowJoint.GetJointAngle());
            boneTransformations[28] = Matrix.CreateRotationZ(-leftElbowJoint.GetJointAngle());

            boneTransformations[2] = Matrix.CreateRotationZ(-rightHipJoint.GetJointAngle());
            boneTransformations[3] = Matrix.CreateRotationZ(-leftHipJoint.GetJointAngle());

            boneTransformations[6] = Matrix.CreateRotationZ(-rightKneeJoint.GetJointAngle());
            boneTransformations[8] = Matrix.CreateRotationZ(-leftKneeJoint.GetJointAngle());

            // Render the avatar using the position of the torso physics body.
            var avatarWorldMatrix = Matrix.CreateScale(avatarScale * masterScale) *
                                    Matrix.CreateRotationY(MathHelper.ToRadians(180)) * 
                                    Matrix.CreateTranslation(new Vector3(bodyBody.PhysicsBody.GetWorldCenter() +
                                       new Vector2(0, -avatar.AvatarDescription.Height * avatarScale / 2),
                                       height));
            // The avatar is scaled by 5·masterScale (8.75 under Large), turned 180° about Y, and
            // moved to the torso's world centre. It is shifted down by half its description height
            // times avatarScale, at z = height.
            avatar.Draw(ref viewMatrix, ref projectionMatrix, ref avatarWorldMatrix, boneTransformations, expression);
        }

        /// <summary>
        /// Used while paused; the avatar is drawn whole, hair and equipment included.
        /// </summary>
        public void DrawHairAndEquipment(ref Matrix viewMatrix, ref Matrix projectionMatrix)
        {
            // Runs the full DrawAvatar path, so the drained and game-type checks apply here too.
            DrawAvatar(ref viewMatrix, ref projectionMatrix);
        }

        //--------------------------------------------
        // Private methods
        //--------------------------------------------

        /// <summary>
        /// Creates a revolute joint (suitable for joining bodies' side by side).
        /// </summary>
        /// <param name="bodyA">The first body.</param>
        /// <param name="localAnchorA">The local position on the first body.</param>
        /// <param name="bodyB">The second body.</param>
        /// <param name="localAnchorB">The local position on the second body.</param>
        private RevoluteJoint CreateJoint(Body bodyA, Vector2 localAnchorA, Body bodyB, Vector2 localAnchorB)
        {
            // Every joint gets the same ±85° limit; DoArmWave changes shoulder and elbow limits
            // later.
            RevoluteJointDef def = new RevoluteJointDef();
            def.bodyA = bodyA;
            def.localAnchorA = localAnchorA;
            def.bodyB = bodyB;
            def.localAnchorB = localAnchorB;

            def.enableLimit = true;
            def.lowerAngle = MathHelper.ToRadians(-85);
            def.upperAngle = MathHelper.ToRadians(85);

            // Joined parts do not collide with each other, so overlapping anchors do not push them
            // apart.
            def.collideConnected = false;

            // The joint is created in the engine's shared physics world, so both bodies must
            // already exist there.
            return (RevoluteJoint)GameEngine.Engine.PhysicsWorld.CreateJoint(def);
        }

        /// <summary>
        /// Rebuilds from avatarDescription, which SetRandomAvatar or SetAvatar stored.
        /// </summary>
        public void ResetAvatar()
        {
            avatar.GenerateNewAvatar(avatarDescription);
        }

        /// <summary>
        /// Order matters: the modification is undone first so masterScale and scene drawables are
        /// restored. Motion is then cleared before the parts move to the start position and are
        /// activated.
        /// </summary>
        public void Reset()
        {
            CancelModification();
            ResetAvatar();
            ClearActivity();
            SetPosition(PinballGame.StartPosition);
            Activate();
            showDrained = false;
        }

        public void SetPosition(Vector2 position)
        {
            // OldSkool moves only the sphere; the ten parts keep their positions.
            if (PinballGame.Instance.GameType == EGameType.OldSkool)
            {
                sphereBody.Position = position;
            }
            else
            {
                bodyBody.Position = position;
                // Subtracting a negative offset puts the head centre headYRadius + bodyYRadius
                // (1.83) above the torso centre.
                headBody.Position = position - new Vector2(0, -headYRadius - bodyYRadius);

                // Upper arms sit 0.92 to either side and 0.5 above the torso centre. Forearms
                // continue another 0.92 outward, ending at x = ±1.83.
                leftUpperArmBody.Position = bodyBody.Position + new Vector2(-bodyXRadius - leftUpperArmXRadius, bodyYRadius / 2);
                rightUpperArmBody.Position = bodyBody.Position + new Vector2(bodyXRadius + rightUpperArmXRadius, bodyYRadius / 2);

                leftArmBody.Position = leftUpperArmBody.Position + new Vector2(-leftUpperArmXRadius - leftArmXRadius, 0);
                rightArmBody.Position = rightUpperArmBody.Position + new Vector2(rightUpperArmXRadius + rightArmXRadius, 0);

                // Thighs sit at x = ±0.5 and 1.5 below the torso centre, and calves another 1
                // below that.
                leftThighBody.Position = bodyBody.Position + new Vector2(bodyXRadius, -bodyYRadius - leftThighYRadius);
                rightThighBody.Position = bodyBody.Position + new Vector2(-bodyXRadius, -bodyYRadius - rightThighYRadius);

                leftCalfBody.Position = leftThighBody.Position + new Vector2(0, -leftThighYRadius - leftCalfYRadius);
                rightCalfBody.Position = rightThighBody.Position + new Vector2(0, -rightThighYRadius - rightCalfYRadius);
            }

            // Wakes the moved bodies so the physics step picks up the new positions at once.
            SetAwake(true);
        }

        /// <summary>
        /// OldSkool touches only the sphere; other modes set all ten parts.
        /// </summary>
        public void SetAwake(bool awake)
        {
            if (PinballGame.Instance.GameType == EGameType.OldSkool)
            {
                sphereBody.PhysicsBody.SetAwake(awake);
            }
            else
            {
                bodyBody.PhysicsBody.SetAwake(awake);
                headBody.PhysicsBody.SetAwake(awake);

                leftUpperArmBody.PhysicsBody.SetAwake(awake);
                rightUpperArmBody.PhysicsBody.SetAwake(awake);

                leftArmBody.PhysicsBody.SetAwake(awake);
                rightArmBody.PhysicsBody.SetAwake(awake);

                leftThighBody.PhysicsBody.SetAwake(awake);
                rightThighBody.PhysicsBody.SetAwake(awake);

                leftCalfBody.PhysicsBody.SetAwake(awake);
                rightCalfBody.PhysicsBody.SetAwake(awake);
            }
        }

        /// <summary>
        /// Zeros linear velocity, angular velocity and rotation on the sphere or on every part. It
        /// does not move anything.
        /// </summary>
        public void ClearActivity()
        {
            if (PinballGame.Instance.GameType == EGameType.OldSkool)
            {
                sphereBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                sphereBody.PhysicsBody.SetAngularVelocity(0);
                sphereBody.PhysicsBody.Rotation = 0;
            }
            else
            {
                bodyBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                headBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                leftUpperArmBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                rightUpperArmBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                leftArmBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                rightArmBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                leftThighBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                rightThighBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                leftCalfBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);
                rightCalfBody.PhysicsBody.SetLinearVelocity(Vector2.Zero);

                bodyBody.PhysicsBody.SetAngularVelocity(0);
                headBody.PhysicsBody.SetAngularVelocity(0);
                leftUpperArmBody.PhysicsBody.SetAngularVelocity(0);
                rightUpperArmBody.PhysicsBody.SetAngularVelocity(0);
                leftArmBody.PhysicsBody.SetAngularVelocity(0);
                rightArmBody.PhysicsBody.SetAngularVelocity(0);
                leftThighBody.PhysicsBody.SetAngularVelocity(0);
                rightThighBody.PhysicsBody.SetAngularVelocity(0);
                leftCalfBody.PhysicsBody.SetAngularVelocity(0);
                rightCalfBody.PhysicsBody.SetAngularVelocity(0);

                bodyBody.PhysicsBody.Rotation = 0;
                headBody.PhysicsBody.Rotation = 0;
                leftUpperArmBody.PhysicsBody.Rotation = 0;
                rightUpperArmBody.PhysicsBody.Rotation = 0;
                leftArmBody.PhysicsBody.Rotation = 0;
                rightArmBody.PhysicsBody.Rotation = 0;
                leftThighBody.PhysicsBody.Rotation = 0;
                rightThighBody.PhysicsBody.Rotation = 0;
                leftCalfBody.PhysicsBody.Rotation = 0;
                rightCalfBody.PhysicsBody.Rotation = 0;
            }
        }

        public void Activate()
        {
            if (PinballGame.Instance.GameType == EGameType.OldSkool)
            {
                sphereBody.Activate();
            }
            else
            {
                // Rebalancing is suppressed while the first nine parts activate and turned back on
                // before the right calf, the last one.
                World.SuppressRebalance = true;
                headBody.Activate();
                bodyBody.Activate();
                leftUpperArmBody.Activate();
                rightUpperArmBody.Activate();
                leftArmBody.Activate();
                rightArmBody.Activate();
                leftThighBody.Activate();
                rightThighBody.Activate();
                leftCalfBody.Activate();
                World.SuppressRebalance = false;
                rightCalfBody.Activate();
            }
        }

        /// <summary>
        /// Deactivates the sphere or all ten parts, in the same order Activate uses.
        /// </summary>
        public void Deactivate()
        {
            if (PinballGame.Instance.GameType == EGameType.OldSkool)
            {
                sphereBody.Deactivate();
            }
            else
            {
                headBody.Deactivate();
                bodyBody.Deactivate();
                leftUpperArmBody.Deactivate();
                rightUpperArmBody.Deactivate();
                leftArmBody.Deactivate();
                rightArmBody.Deactivate();
                leftThighBody.Deactivate();
                rightThighBody.Deactivate();
                leftCalfBody.Deactivate();
                rightCalfBody.Deactivate();
            }
        }

        /// <summary>
        /// Nothing is added in OldSkool mode, and in other modes only when SockPuppet is stored or
        /// the game type is SockPuppetPinball.
        /// </summary>
        public void AddDrawablesToScene(Scene scene)
        {
            if (PinballGame.Instance.GameType == EGameType.OldSkool)
            {
                return;
            }

            if (modification == ERagdollModification.SockPuppet || PinballGame.Instance.GameType == EGameType.SockPuppetPinball)
            {
                headBody.AddDrawablesToScene(scene);
                bodyBody.AddDrawablesToScene(scene);
                leftUpperArmBody.AddDrawablesToScene(scene);
                rightUpperArmBody.AddDrawablesToScene(scene);
                leftArmBody.AddDrawablesToScene(scene);
                rightArmBody.AddDrawablesToScene(scene);
                leftThighBody.AddDrawablesToScene(scene);
                rightThighBody.AddDrawablesToScene(scene);
                leftCalfBody.AddDrawablesToScene(scene);
                rightCalfBody.AddDrawablesToScene(scene);
            }
        }

        /// <summary>
        /// Unlike AddDrawablesToScene this does not check the modification, so it removes all ten
        /// parts' drawables in any mode except OldSkool.
        /// </summary>
        public void RemoveDrawablesFromScene(Scene scene)
        {
            if (PinballGame.Instance.GameType == EGameType.OldSkool)
            {
                return;
            }

            headBody.RemoveDrawablesFromScene(scene);
            bodyBody.RemoveDrawablesFromScene(scene);
            leftUpperArmBody.RemoveDrawablesFromScene(scene);
            rightUpperArmBody.RemoveDrawablesFromScene(scene);
            leftArmBody.RemoveDrawablesFromScene(scene);
            rightArmBody.RemoveDrawablesFromScene(scene);
            leftThighBody.RemoveDrawablesFromScene(scene);
            rightThighBody.RemoveDrawablesFromScene(scene);
            leftCalfBody.RemoveDrawablesFromScene(scene);
            rightCalfBody.RemoveDrawablesFromScene(scene);
        }

        /// <summary>
        /// Sets a shocked face with raised brows for 1000 ms. Update restores the happy face once
        /// the timer runs out, so repeated whacks restart the full second.
        /// </summary>
        public void Whack()
        {
            expression.LeftEye = AvatarEye.Shocked;
            expression.LeftEyebrow = AvatarEyebrow.Raised;
            expression.RightEye = AvatarEye.Shocked;
            expression.RightEyebrow = AvatarEyebrow.Raised;
            expression.Mouth = AvatarMouth.Shocked;
            whackMS = 1000.0f;
        }
    }
}
