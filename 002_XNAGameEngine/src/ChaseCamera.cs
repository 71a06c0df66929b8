/*
 * Looks at a target point from a set distance behind it, along a forward direction. The camera
 * position is worked out on each read rather than stored, and GetViewMatrix builds a fresh look-at
 * matrix on every call. Update does nothing, so the camera follows something only when a caller
 * sets TargetPosition or ForwardVector.
 */
using Microsoft.Xna.Framework;


namespace XNAGameEngine
{
    public class ChaseCamera : Camera, ICamera
    {
        private Vector3 targetPosition;
        private Vector3 upVector;
        private Vector3 forwardVector;
        private float distance;
        private Matrix viewMatrix;

        public Vector3 CameraPosition
        {
            // With target (0,0,0), forward (0,0,-1) and distance 10, the camera sits at (0,0,10);
            // forward is not normalized here, so its length also scales the distance.
            get { return targetPosition - (forwardVector * distance); }
        }

        public Vector3 UpVector
        {
            get { return upVector; }
            set { upVector = value; }
        }

        public Vector3 ForwardVector
        {
            get { return forwardVector; }
            set { forwardVector = value; }
        }
        public Vector3 TargetPosition
        {
            get { return targetPosition; }
            set { targetPosition = value; }
        }

        public float Distance
        {
            get { return distance; }
            set { distance = value; }
        }

        public ChaseCamera() { }

        public Matrix GetViewMatrix()
        {
            return Matrix.CreateLookAt(CameraPosition, targetPosition, upVector);
        }

        public void Update(float msElapsed) { }
    }
}
