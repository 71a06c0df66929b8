/*
 * Decorative palm model drawn with a slow sway. One shared Model is loaded and lit once in the
 * static constructor. Each instance stores only its placement matrix and a sway phase. Draw
 * rewrites the shared effects and then draws every mesh.
 */
using System;
using XNAGameEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    public class PalmTree : IDrawableModel
    {
        private static Model model;
        private Matrix worldMatrix;
        private float swayOffset;

        static PalmTree()
        {
            model = GameEngine.Engine.Content.Load<Model>("Models\\Palm2\\palm2");
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    GameEngine.Engine.SetupDirectionalLighting(effect);
                }
            }
        }

        public PalmTree(Vector2 position, float angle)
            : this(position, angle, 1, Matrix.Identity)
        {
            // A random phase in [0, 2π) keeps neighbouring trees out of step; the four-argument
            // constructor leaves the phase at 0.
            swayOffset = (float)GameEngine.Engine.Random.NextDouble() * (2 * MathHelper.Pi);
        }

        public PalmTree(Vector2 position, float angle, float scale, Matrix worldTransform)
        { 
            // Tilts the model by 180 minus the table's X rotation, in degrees, then turns it about
            // Z by angle.
            Matrix arrangementMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(180 - PinballGame.TableXRotation));
            arrangementMatrix *= Matrix.CreateRotationZ(MathHelper.ToRadians(angle));

            // Applied in this order: scale (half size times scale), tilt and turn, move to
            // position at height 0, then the caller's transform.
            worldMatrix = Matrix.CreateScale(0.5f * scale) * arrangementMatrix * Matrix.CreateTranslation(new Vector3(position, 0))
                * worldTransform;
        }
        
        #region IDrawableModel Members

        public void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Matrix worldTransform)
        {
            // The sway is at most ±0.02 radians and repeats every 2π seconds of game time.
            float swayFactor = (float)Math.Sin(GameEngine.Engine.CurrentGameTime.TotalGameTime.TotalSeconds + swayOffset) * 0.02f;
            // Depth writes are off while the tree draws and are turned back on afterwards, so the
            // tree does not hide geometry drawn after it.
            GameEngine.Engine.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            Matrix curWorldMatrix = (Matrix.CreateRotationY(swayFactor) * worldMatrix) * worldTransform;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // These effects belong to the shared static model, so each tree must set World
                    // here before its own draw.
                    effect.World = curWorldMatrix;
                    effect.View = viewMatrix;
                    effect.Projection = projectionMatrix;
                }
                mesh.Draw();
            }
            GameEngine.Engine.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }

        #endregion
    }
}
