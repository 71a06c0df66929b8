/*
 * Smoothed camera in which position, focus and roll each have a current and a desired value.
 * Setting the plain property snaps both values; setting the Desired one lets Update ease toward
 * it. Position and focus move by the fraction Lerp per call, and roll by 1% of the shortest
 * angular difference, with no scaling by elapsed time. Shake adds a random focus offset that
 * shrinks linearly to zero over its duration. GetViewMatrix builds a look-at matrix from the
 * current values, with the up vector tilted by the roll.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
    public class SimpleCamera : Camera,ICamera
    {
        private Vector3 cameraFocus = Vector3.Zero;
        public Vector3 CameraFocus
        {
            get { return cameraFocus; }
            set { desiredCameraFocus = cameraFocus = value; }
        }
        private Vector3 desiredCameraFocus = Vector3.Zero;
        public Vector3 DesiredCameraFocus
        {
            get { return desiredCameraFocus; }
            set { desiredCameraFocus = value; }
        }


        private float cameraRotation = 0f;
        public float CameraRotation
        {
            get { return cameraRotation; }
            set { desiredCameraRotation = cameraRotation = value; }
        }

        private float desiredCameraRotation = 0f;
        public float DesiredCameraRotation
        {
            get { return desiredCameraRotation; }
            set { desiredCameraRotation = value; }
        }

        private Vector3 cameraPosition = Vector3.Zero;
        public Vector3 CameraPosition
        {
            get { return cameraPosition; }
            set { desiredCameraPosition = cameraPosition = value;}
        }
        private Vector3 desiredCameraPosition = Vector3.Zero;
        public Vector3 DesiredCameraPosition
        {
            get { return desiredCameraPosition; }
            set { desiredCameraPosition = value; }
        }

        private float lerp = .02f;
        public float Lerp
        {
            get { return lerp; }
            set { lerp = value; }
        }

        public Matrix GetViewMatrix()
        {
            // The up vector is (sin(-r), cos(-r), 0): a roll of 0 gives (0,1,0), and π/2 gives
            // (-1,0,0).
            return Matrix.CreateLookAt(cameraPosition, cameraFocus, 
                new Vector3((float)Math.Sin(-cameraRotation), (float)Math.Cos(-cameraRotation), 0));
        }

        public void Update(float msElapsed)
        {
            // With current 0, desired 100 and lerp 0.02, one call gives 2 and the next 3.96; the
            // value closes in on the target but never quite reaches it.
            Vector3.Lerp(ref cameraPosition, ref desiredCameraPosition, lerp, out cameraPosition);
            Vector3.Lerp(ref cameraFocus, ref desiredCameraFocus, lerp, out cameraFocus);

            if (shakeMS > 0)
            {
                shakeMS -= msElapsed;
                // The offset size is maxShakeRadius * remaining / total in a random XY direction:
                // a radius of 10 with 250 of 500 ms left gives 5. It is added after the lerp, so
                // the next call pulls the focus back toward the desired focus.
                cameraFocus += new Vector3(Util.GetAngleUnitVector((float)GameEngine.Engine.Random.NextDouble() * Util.TWOPI) * maxShakeRadius * shakeMS / totShakeMS, 0);
            }
            
            // Figure out how for away desired camera rotation is from the actual camera rotation, shortest route
            float orientationDelta = Util.AngularDifference(cameraRotation, desiredCameraRotation);
            // Rotation moves a fixed 1% of the remaining angle per call, whatever the elapsed
            // time.
            cameraRotation += orientationDelta * .01f;
        }

        private float maxShakeRadius;
        private float shakeMS = 0;
        private float totShakeMS = 1;

        /// <summary>
        /// Calling Shake again restarts the shake, resetting both the remaining and the total time,
        /// so the fade starts over from full radius.
        /// </summary>
        public void Shake(float maxShakeRadius, float shakeMS)
        {
            this.maxShakeRadius = maxShakeRadius;
            this.shakeMS = totShakeMS = shakeMS;
        }
    }
}
