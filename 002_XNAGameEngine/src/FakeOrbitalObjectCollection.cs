/*
 * Places pooled textured polygons in concentric rings, moved without physics. Each object gets an
 * OrbitalPosition as its position source, and each Update advances those positions along their
 * circles. Init fills NumBands rings of ObjectsPerBand objects. Ring radii start at StartRadius
 * and grow by RadiusWidth / NumBands per ring. Each object gets a random start angle, a jittered
 * radius and a random angular speed.
 */
using System;
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
    public class FakeOrbitalObjectCollection<T, U> : PooledObjectCollection<T, U>
        where T : ISceneObject, IInitializableFrom<U>, IPoolableObject, new()
        where U : ISceneObjectInitializer, new()
    {
        private int numBands = 5;
        public int NumBands
        {
            get { return numBands; }
            set { numBands = value; }
        }
        private int objectsPerBand = 4;
        public int ObjectsPerBand
        {
            get { return objectsPerBand; }
            set { objectsPerBand = value; }
        }
        private Vector2 centerPoint = Vector2.Zero;
        public Vector2 CenterPoint
        {
            get { return centerPoint; }
            set { centerPoint = value; }
        }
        private float startRadius = 115;
        public float StartRadius
        {
            get { return startRadius; }
            set { startRadius = value; }
        }
        private float radiusWidth = 75;
        public float RadiusWidth
        {
            get { return radiusWidth; }
            set { radiusWidth = value; }
        }

        public FakeOrbitalObjectCollection()
            : base()
        {
            this.objectsAreMovable = false;
            // Update advances orbits only while objectsNeedUpdate is true, so this flag enables
            // the motion.
            this.objectsNeedUpdate = true;
        }

        public override void Init(bool activate)
        {
            // With the defaults, 75 / 5 gives 15 per band, so the ring centres are 115, 130, 145,
            // 160 and 175.
            float radiusBandLength = radiusWidth / numBands;
            float radius = startRadius;
            bool posRotation = false;


            for (int i = 0; i < numBands; i++)
            {
                for (int j = 0; j < objectsPerBand; j++)
                {
                    // The pooled object must actually be a TexturedPolygon, whatever T is;
                    // otherwise the cast throws.
                    TexturedPolygon obj = (TexturedPolygon)objectPool.ActivateSceneObject(activate, true);
                    OrbitalPosition orbital = new OrbitalPosition();
                    orbital.CurrentRotation = ((float)Math.PI * 2) * (float)GameEngine.Engine.Random.NextDouble();
                    // The radius is jittered within half a band around the ring: 115 - 3.75 plus a
                    // value in [0, 7.5) gives [111.25, 118.75), so neighbouring bands do not
                    // overlap.
                    orbital.Radius = radius - radiusBandLength / 4 + (float)(GameEngine.Engine.Random.NextDouble() * (radiusBandLength / 2));
                    // Between 0.005 and 0.015 radians per second, since OrbitalPosition divides
                    // elapsed milliseconds by 1000.
                    orbital.RotationalVelocity = .005f + (float)(GameEngine.Engine.Random.NextDouble() * 0.01f);
                    
                    obj.PositionSource = orbital;
                }
                radius += radiusBandLength;
                posRotation = !posRotation;
            }
        }
        public override void Update(float msElapsed)
        {
            // Deactivated objects are handled before the loop, so only the remaining active
            // objects are advanced.
            objectPool.ProcessDeactivatedObjects();
            if (this.objectsNeedUpdate)
            {
                // Casting PositionSource to OrbitalPosition relies on Init having given every
                // active object one.
                foreach (TexturedPolygon poly in this.objectPool.GetActiveSceneObjects())
                {
                    ((OrbitalPosition)poly.PositionSource).Update(msElapsed);
                }
            }
        }
    }
}
