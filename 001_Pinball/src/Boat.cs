/*
 * Moves a boat model carrying a dancing avatar around a closed loop of points built by Hermite
 * interpolation from five control points. Update advances the position at a fixed speed along the
 * current segment and switches to the next segment once that segment's length has been covered. It
 * also eases the heading toward the segment's direction. Draw places the hull from the current
 * position and heading, and draws the avatar only when no extra transform is given. The model and
 * its bone transforms are loaded once in a static constructor and shared by all boats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    public class Boat : IDrawableModel
    {
        #region Public Methods
        public Boat(Matrix worldTransform)
        {
            this.worldTransform = worldTransform;

            // The mesh is scaled to 0.075 after its root bone transform, then flipped 180 degrees
            // about X and turned half a turn about Z.
            Matrix modelOrientation = Matrix.CreateRotationX(MathHelper.ToRadians(180.0f)) * Matrix.CreateRotationZ(-MathHelper.Pi);

            worldMatrix = model.Root.Transform * Matrix.CreateScale(0.075f) * modelOrientation;

            avatar = new BoatAvatar();
            avatar.Avatar = new Avatar();
            avatar.Avatar.GenerateNewAvatar();
            avatar.TriggerAnimation(new StockAvatarAnimation(Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.DancingGentle), true);
            avatar.Scale = 20.0f;
            avatar.Z = -12.0f;

            // The path is the interpolated point list; the loop closes from its last point back to
            // the first.
            movePoints = new List<Vector2>(Util.HermiteInterpolate(controlPoints, 20));
            pointPos = 0;
            position = movePoints[pointPos];
            nextPointPos = 0;
        }

        public void Update(float msElapsed)
        {
            // Distance is measured from the start point of the current segment; position is never
            // snapped, so any overshoot past the segment end carries into the next one.
            float distance = Vector2.Distance(position, movePoints[pointPos]);

            // On the first call pointPos and nextPointPos are both 0, so this branch sets up the
            // segment from point 0 to point 1 and snaps the heading to it.
            if (firstTime || distance >= distanceToNext)
            {
                pointPos = nextPointPos;
                nextPointPos++;
                if (nextPointPos == movePoints.Count)
                    nextPointPos = 0;

                velocity = movePoints[nextPointPos] - movePoints[pointPos];
                velocity.Normalize();

                desiredDirection = Util.GetAngle(velocity);
                if (firstTime)
                {
                    direction = desiredDirection;
                    firstTime = false;
                }

                // Speed is 0.05 units per millisecond, that is 50 units per second.
                velocity *= 0.05f;

                distanceToNext = Vector2.Distance(movePoints[nextPointPos], movePoints[pointPos]);
            }

            float directionDifference = Util.AngularDifference(direction, desiredDirection);
            // The heading closes 1/50 of the remaining angular gap per Update call, independent of
            // msElapsed; a 90 degree gap becomes 88.2 degrees after one call.
            direction += directionDifference / 50.0f;

            position += velocity * msElapsed;

            avatar.Position = position;
            avatar.Rotation = direction + MathHelper.Pi;
            // The avatar animation advances by the engine's elapsed game time, not by msElapsed.
            avatar.Update((float)GameEngine.Engine.CurrentGameTime.ElapsedGameTime.TotalMilliseconds);
        }

        public void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Matrix otherWorldTransform)
        {
            // Order: base model orientation, heading rotation, translation to the path position,
            // the boat's world transform, then the caller's extra transform.
            Matrix transform = worldMatrix * Matrix.CreateRotationZ(direction) * Matrix.CreateTranslation(new Vector3(position, 0.0f)) * worldTransform * otherWorldTransform;
            avatarWorldMatrix = worldTransform;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = transforms[mesh.ParentBone.Index] * transform;
                    effect.View = viewMatrix;
                    effect.Projection = projectionMatrix;
                }
                mesh.Draw();
            }

            // The avatar uses only worldTransform plus its own position, so it is skipped whenever
            // the caller passes a non-identity transform.
            if (otherWorldTransform == Matrix.Identity)
                avatar.Draw(ref viewMatrix, ref projectionMatrix, ref avatarWorldMatrix);
        }
        #endregion

        #region Private Data
        private static Model model;
        private static Matrix[] transforms;

        static Boat()
        {
            model = GameEngine.Engine.Content.Load<Model>("Models\\Boat");

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    GameEngine.Engine.SetupDirectionalLighting(effect);
                }
            }

            // Absolute bone transforms are computed once here and reused by every Draw as each
            // mesh's parent-bone matrix.
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
        }

        private Vector2[] controlPoints = new Vector2[] { new Vector2(-950.0f, 1300.0f),
                                                          new Vector2(-150.0f, 350.0f),
                                                          new Vector2( 300.0f, 500.0f ),
                                                          new Vector2( 800.0f, 1500.0f ),
                                                          new Vector2( -1400.0f, 2200.0f ) };

        private Matrix worldMatrix;
        private Matrix avatarWorldMatrix;
        private Matrix worldTransform;
        private BoatAvatar avatar;

        private Vector2 position;
        private float direction;
        private float desiredDirection;
        private Vector2 velocity;
        private List<Vector2> movePoints;
        private int pointPos;
        private int nextPointPos;
        private bool firstTime = true;
        private float distanceToNext;
        #endregion
    }

    public class BoatAvatar : AvatarModel
    {
        public override void  Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Matrix worldTransform)
        {
 	        if (avatar != null)
            {
                // Scales the avatar, turns it 180 degrees about Y and 90 degrees about X, rotates
                // it by Rotation about Z, then moves it to Position at height z before the world
                // transform.
                Matrix transform = Matrix.CreateScale(scale) * Matrix.CreateRotationY(MathHelper.ToRadians(180.0f)) * Matrix.CreateRotationX(MathHelper.ToRadians(90.0f)) * Matrix.CreateRotationZ(Rotation) *
                                   Matrix.CreateTranslation(new Vector3(Position.X, Position.Y, z)) * worldTransform;

                // When a blend animation is active the blended bones are drawn; otherwise the
                // current animation's bone transforms are used.
                if (blendAnimation != null)
                    avatar.Draw(ref viewMatrix, ref projectionMatrix, ref transform, blendBones, avatarAnimation.Expression);
                else
                    avatar.Draw(ref viewMatrix, ref projectionMatrix, ref transform, avatarAnimation.BoneTransforms, avatarAnimation.Expression);
            }
        }
    }
}
