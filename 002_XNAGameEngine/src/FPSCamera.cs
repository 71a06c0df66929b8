/*
 * Free-flying camera driven by a gamepad, kept as a position plus two angles: pitch (updownRot,
 * about X) and yaw (leftrightRot, about Z). Unrotated, it looks along +Y with +Z up. The
 * constructor builds a fixed projection and a first view matrix. The four-argument Update reads
 * the sticks and triggers, changes the angles, moves the position in the rotated frame and
 * rebuilds the view matrix. The direction properties recompute the rotation from the angles on
 * every read. Setting UpDownRot, LeftRightRot or CameraPosition leaves the cached view matrix
 * unchanged until the next Update or Position set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNAGameEngine
{
    public class FPSCamera : Camera, ICamera
    {
        #region Fields

        /// <summary>
        /// Radians per millisecond before stick deflection and the extra factor of 5; a full stick
        /// over 16 ms turns 0.0001 * 16 * 5 = 0.008 radians.
        /// </summary>
        const float rotationSpeed = 0.0001f;
        /// <summary>
        /// Distance per millisecond at full deflection: 16 ms moves 0.48 units, or 2.4 with A held.
        /// </summary>
        const float movementSpeed = 0.03f;


        Matrix viewMatrix;
        Matrix projectionMatrix;
        Viewport viewPort;
        float leftrightRot;
        float updownRot;
        Vector3 cameraPosition;
        MouseState originalMouseState;
        #endregion

        #region Properties
        public Vector3 CameraPosition
        {
            get { return cameraPosition; }
            set { cameraPosition = value; }
        }

        #endregion
        #region Constructors & Initialization
        public FPSCamera(Viewport viewPort)
            : this(viewPort, new Vector3(0, 1, 15), 0f, 0f)
        { }

        public FPSCamera(Viewport viewPort, Vector3 startingPos, float lrRot, float udRot)
        {
            this.viewPort = viewPort;
            SetPosition(startingPos, lrRot, udRot);
        }

        public void SetPosition(Vector3 startingPos, float lrRot, float udRot)
        {
            leftrightRot = lrRot;
            updownRot = udRot;
            cameraPosition = startingPos;
            // These clip and field-of-view values are local, so the base class FieldOfView,
            // NearPlane and FarPlane properties have no effect on ProjectionMatrix. The aspect
            // ratio comes from the viewport given at construction.
            float fieldOfView = MathHelper.PiOver4;
            float nearClipPlane = 0.5f;
            float farClipPlane = 1000;

            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                fieldOfView, viewPort.AspectRatio, nearClipPlane, farClipPlane);

            UpdateViewMatrix();
        }
        #endregion
        #region Public Methods

        public Matrix GetViewMatrix()
        {
            return viewMatrix;
        }

        public void Update(float msElapsed)
        {

        }

        public void Update(MouseState currentMouseState, KeyboardState keyState, GamePadState gamePadState, float msElapsed)
        {
            float timeDifference = (movementSpeed * msElapsed);
            if (gamePadState.IsButtonDown(Buttons.A))
                timeDifference = timeDifference * 5;
            // The stick value is subtracted, so pushing the right stick right (positive X) lowers
            // leftrightRot, and pushing it up lowers updownRot.
            leftrightRot -= rotationSpeed * msElapsed * gamePadState.ThumbSticks.Right.X * 5;
            updownRot -= rotationSpeed * msElapsed * gamePadState.ThumbSticks.Right.Y * 5;

            // Right trigger minus left trigger gives the net move along local Z; both fully
            // pressed cancel out to 0.
            float moveAmount = gamePadState.Triggers.Right - gamePadState.Triggers.Left;
            // Left stick X moves sideways along local X, left stick Y moves forward along local Y,
            // and the triggers move along local Z, before rotation into world space.
            Vector3 moveVector = new Vector3(gamePadState.ThumbSticks.Left.X, gamePadState.ThumbSticks.Left.Y, moveAmount);

            AddToCameraPosition(moveVector * timeDifference);

            UpdateViewMatrix();
        }

        void AddToCameraPosition(Vector3 vectorToAdd)
        {
            // This is the same pitch-then-yaw composition that UpdateViewMatrix uses, so movement
            // follows the look direction.
            Matrix cameraRotation = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationZ(leftrightRot);
            Vector3 rotatedVector = Vector3.Transform(vectorToAdd, cameraRotation);
            cameraPosition += rotatedVector;
            UpdateViewMatrix();
        }

        #endregion

        #region Private Methods
        void UpdateViewMatrix()
        {
            Matrix cameraRotation = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationZ(leftrightRot);

            Vector3 cameraOriginalTarget = new Vector3(0, 1, 0);
            Vector3 cameraOriginalUpVector = new Vector3(0, 0, 1);

            Vector3 cameraRotatedTarget = Vector3.Transform(cameraOriginalTarget, cameraRotation);
            Vector3 cameraFinalTarget = cameraPosition + cameraRotatedTarget;

            Vector3 cameraRotatedUpVector = Vector3.Transform(cameraOriginalUpVector, cameraRotation);
            Vector3 cameraFinalUpVector = cameraPosition + cameraRotatedUpVector;

            // CreateLookAt takes the up argument as a direction, so the rotated up vector is
            // passed without adding the position.
            viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraFinalTarget, cameraRotatedUpVector);
        }

        #endregion
        #region Additional Properties
        public float UpDownRot
        {
            get { return updownRot; }
            set { updownRot = value; }
        }

        public float LeftRightRot
        {
            get { return leftrightRot; }
            set { leftrightRot = value; }
        }


        public Matrix ProjectionMatrix
        {
            get
            {
                return projectionMatrix;
            }
        }

        public Matrix ViewMatrix
        {
            get
            {
                return viewMatrix;
            }
        }

        public Vector3 Position
        {
            get
            {
                return cameraPosition;
            }
            set
            {
                cameraPosition = value;
                // Unlike the CameraPosition setter, this setter rebuilds the view matrix at once.
                UpdateViewMatrix();
            }
        }

        /// <summary>
        /// One unit ahead of the position along the look direction, the same point the view matrix
        /// looks at.
        /// </summary>
        public Vector3 TargetPosition
        {
            get
            {
                Matrix cameraRotation = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationZ(leftrightRot);
                Vector3 cameraOriginalTarget = new Vector3(0, 1, 0);
                Vector3 cameraRotatedTarget = Vector3.Transform(cameraOriginalTarget, cameraRotation);
                Vector3 cameraFinalTarget = cameraPosition + cameraRotatedTarget;
                return cameraFinalTarget;
            }
        }

        public Vector3 Forward
        {
            get
            {
                // Forward, SideVector and UpVector are the rotated unit axes Y, X and Z,
                // recomputed from the current angles on each read.
                Matrix cameraRotation = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationZ(leftrightRot);
                Vector3 cameraOriginalForward = new Vector3(0, 1, 0);
                Vector3 cameraRotatedForward = Vector3.Transform(cameraOriginalForward, cameraRotation);
                return cameraRotatedForward;
            }
        }

        public Vector3 SideVector
        {
            get
            {
                Matrix cameraRotation = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationZ(leftrightRot);
                Vector3 cameraOriginalSide = new Vector3(1, 0, 0);
                Vector3 cameraRotatedSide = Vector3.Transform(cameraOriginalSide, cameraRotation);
                return cameraRotatedSide;
            }
        }

        public Vector3 UpVector
        {
            get
            {
                Matrix cameraRotation = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationZ(leftrightRot);
                Vector3 cameraOriginalUpVector = new Vector3(0, 0, 1);
                Vector3 cameraRotatedUpVector = Vector3.Transform(cameraOriginalUpVector, cameraRotation);
                return cameraRotatedUpVector;
            }
        }
        #endregion
    }
}
