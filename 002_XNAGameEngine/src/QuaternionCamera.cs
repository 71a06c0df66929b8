/*
 * Free camera kept as position, target and up vectors, with a cached view matrix. Rotate turns the
 * look direction and up vector by a quaternion built from the camera's own up, right and forward
 * axes, then recomputes Right and Up. Translate moves the camera along the view's forward, Right
 * and Up, and puts Target one unit ahead. Target, Up and Right are public fields, but the cached
 * matrix is rebuilt only by the CameraPosition setter, Rotate and Translate.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
    public class QuaternionCamera : Camera, ICamera
    {
        private Vector3 cameraPosition;
        public Vector3 CameraPosition
        {
            get { return cameraPosition; }
            set 
            { 
                cameraPosition = value;
                viewMatrix = Matrix.CreateLookAt(cameraPosition, Target, Up);
            }
        }

        public Vector3 Target;
        public Vector3 Up;
        public Vector3 Right;

        private Matrix viewMatrix;

        public QuaternionCamera()
            : this(new Vector3(0, 0, 50), new Vector3(0, 0, 0), new Vector3(0, 1, 0))
        {
        }

        /// <summary>
        /// The Up parameter hides the field here, so this.Up is the field. After the matrix is
        /// built, both Right and Up are read from its first two columns. These are the camera's
        /// unit right axis and the up axis made perpendicular to the view, so the stored Up may
        /// differ from the one passed in.
        /// </summary>
        public QuaternionCamera(Vector3 Pos, Vector3 Target, Vector3 Up)
        {
            this.cameraPosition = Pos;
            this.Target = Target;
            viewMatrix = Matrix.CreateLookAt(Pos, Target, Up);
            Right.X = viewMatrix.M11;
            Right.Y = viewMatrix.M21;
            Right.Z = viewMatrix.M31;
            this.Up.X = viewMatrix.M12;
            this.Up.Y = viewMatrix.M22;
            this.Up.Z = viewMatrix.M32;
        }

        public Matrix GetViewMatrix()
        {
            return viewMatrix;
        }

        public void Update(float msElapsed) { }

        public void Rotate(float pan, float tilt, float roll)
        {
            viewMatrix = GetViewMatrix(ref cameraPosition, ref Target, ref Up, pan, tilt, roll);
            // Right is forward × up, and Up is rebuilt as Right × forward, so both stay unit
            // length and at right angles to the look direction after a pitch or roll.
            Right = Vector3.Cross(Target - cameraPosition, Up);
            Right.Normalize();
            Up = Vector3.Cross(Right, Target - cameraPosition);
            Up.Normalize();

        }

        public void Translate(float forward, float right, float up)
        {
            // The negated third column of a look-at matrix is the unit forward direction, so
            // Target ends up exactly one unit ahead after the move.
            Vector3 forwardVector = new Vector3(-viewMatrix.M13, -viewMatrix.M23, -viewMatrix.M33);
            cameraPosition += forwardVector * forward;
            cameraPosition += Right * right;
            cameraPosition += Up * up;
            Target = cameraPosition + forwardVector;
            viewMatrix = Matrix.CreateLookAt(cameraPosition, Target, Up);
        }

        /// <summary>
        /// Yaw turns about up, pitch about right and roll about forward. Only the offset from
        /// position is rotated, so the target keeps its distance, and the position itself never
        /// moves.
        /// </summary>
        static Matrix GetViewMatrix(ref Vector3 position, ref Vector3 target, ref Vector3 up, float yaw, float pitch, float roll)
        {
           
            

            Vector3 forward = target - position;
            Vector3 right = Vector3.Cross(forward, up);

            
            Quaternion quaternion = CreateFromYawPitchRoll(up, yaw,
                                                           right, pitch,
                                                           forward, roll);

            target = position + Vector3.Transform(forward, quaternion);
            up = Vector3.Transform(up, quaternion);

            return Matrix.CreateLookAt(position, target, up);
        }
        static Quaternion CreateFromYawPitchRoll(Vector3 up, float yaw, Vector3 right, float pitch, Vector3 forward, float roll)
        {
            //This overload builds a quaternion from yaw, pitch and roll values.

            Quaternion q;

            Quaternion yawQuaternion = Quaternion.CreateFromAxisAngle(up, yaw);
            yawQuaternion.Normalize();

            Quaternion pitchQuaternion = Quaternion.CreateFromAxisAngle(right, pitch);
            pitchQuaternion.Normalize();

            Quaternion rollQuaternion = Quaternion.CreateFromAxisAngle(forward, roll);
            rollQuaternion.Normalize();

            q = yawQuaternion * pitchQuaternion * rollQuaternion;
            // Each factor is normalized and so is their product, so Transform receives a unit
            // quaternion.
            q.Normalize();

            return q;
        }
    }
}
