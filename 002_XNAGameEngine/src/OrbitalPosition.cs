/*
 * Supplies a position and a rotation that move around a circle about (0,0) at a constant angular
 * speed. Update advances the angle and recomputes the position, and GetWorldMatrix turns both into
 * a world transform. The Position and Rotation setters discard their values, so only Update
 * changes them.
 */
using System;
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
    public class OrbitalPosition : I2DPositionable
    {
        private float radius;
        public float Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        private float currentRotation;
        public float CurrentRotation
        {
            get { return currentRotation; }
            set { currentRotation = value; }
        }
        private float rotationalVelocity;
        public float RotationalVelocity
        {
            get { return rotationalVelocity; }
            set { rotationalVelocity = value; }
        }
        private Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { }
        }
        public float Rotation
        {
            // Because the position is (sin θ, cos θ) · r, the orbit angle grows clockwise from +Y.
            // Rolling by 2π − θ turns the object clockwise by the same amount, so it keeps the
            // same side toward the centre.
            get { return Util.TWOPI - currentRotation; }
            set {  }
        }

        public void Update(float msElapsed)
        {
            // Velocity is in radians per second: 0.01 over 16 ms adds 0.00016 radians.
            currentRotation = Util.ToPositiveAngle(currentRotation + rotationalVelocity * msElapsed / 1000);

            // An angle of 0 gives (0, radius).
            position.X = radius * (float)Math.Sin(currentRotation);
            position.Y = radius * (float)Math.Cos(currentRotation);

        }

        public Matrix GetWorldMatrix()
        {
            Matrix rotation = Matrix.CreateFromYawPitchRoll(0, 0, this.Rotation);

            // Row-vector order: the roll is applied first, then the translation to the orbit
            // position.
            return rotation * Matrix.CreateTranslation(new Vector3(position.X, position.Y, 0));
        }
    }
}
