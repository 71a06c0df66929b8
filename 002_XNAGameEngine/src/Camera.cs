/*
 * Base camera settings used by the concrete cameras: a 45-degree field of view, near and far clip
 * planes, and two helpers that turn these into a perspective projection and into a viewing
 * distance.
 */
using System;
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
    public class Camera
    {
        protected float fieldOfView = MathHelper.ToRadians(45);
        public float FieldOfView
        {
            get { return fieldOfView; }
            set { fieldOfView = value; }
        }
        protected float nearPlane = 1.0f;
        public float NearPlane
        {
            get { return nearPlane; }
            set { nearPlane = value; }
        }
        protected float farPlane = 100f;
        public float FarPlane
        {
            get { return farPlane; }
            set { farPlane = value; }
        }

        public Matrix GetProjectionMatrix() 
        {
            // The aspect ratio is read from the engine's viewport on every call, and the cast to
            // float comes before the division, so 800 by 600 gives 1.333 rather than the integer
            // 1.
            return Matrix.CreatePerspectiveFieldOfView(fieldOfView, (float)GameEngine.Engine.GraphicsDevice.Viewport.Width / GameEngine.Engine.GraphicsDevice.Viewport.Height, nearPlane, farPlane);
        }

        public float GetDistanceForWidth(float width)
        {
            // This is the distance at which a span of the given size exactly fills the vertical
            // field of view; at 90 degrees tan(45°) is 1, so a width of 10 gives a distance of 5.
            return width / (2 * (float)Math.Tan(fieldOfView / 2));
        }
    }
}
