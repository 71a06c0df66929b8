/*
 * Puts pooled physics bodies into circular orbits around a named scene body. Init looks up the
 * orbited body by OrbitBodyName. For each band and slot, it activates a body and places it at a
 * random angle and jittered radius from that body. It then gives the body a random spin and a
 * tangential velocity equal to circular-orbit speed. The orbit direction alternates from band to
 * band. The constructor marks objects as movable and not in need of per-object updates.
 */
using System;
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
    public class OrbitalObjectCollection<T, U> : PooledObjectCollection<T, U>
        where T : ISceneObject, IInitializableFrom<U>, IPoolableObject, new()
        where U : ISceneObjectInitializer, new()
    {
        private string orbitBodyName;
        public string OrbitBodyName
        {
            get { return orbitBodyName; }
            set { orbitBodyName = value; }
        }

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



        public OrbitalObjectCollection()
            : base()
        {
            this.objectsAreMovable = true;
            this.objectsNeedUpdate = false;
        }

        public override void Init(bool activate)
        {
            // The band spacing and radius jitter work as in the fake orbital collection: the
            // defaults give bands 15 units apart, starting at 115.
            float radiusBandLength = radiusWidth / numBands;
            float radius = startRadius;
            bool posRotation = false;

            // OrbitBodyName must be set before Init, and the cast throws if the named entry is not
            // a DrawablePolygonBody.
            DrawablePolygonBody orbitBody = (DrawablePolygonBody)(GameEngine.Engine.Scene.NamedObjects[orbitBodyName]);

            for (int i = 0; i < numBands; i++)
            {
                for (int j = 0; j < objectsPerBand; j++)
                {
                    DrawablePolygonBody obj = (DrawablePolygonBody)objectPool.ActivateSceneObject(activate, true);
                    float rotation = ((float)Math.PI * 2) * (float)GameEngine.Engine.Random.NextDouble();
                    float rad = radius - radiusBandLength / 4 + (float)(GameEngine.Engine.Random.NextDouble() * (radiusBandLength / 2));
                    // The angle is measured from +Y, with sine on X and cosine on Y, so an angle
                    // of 0 puts the body straight along +Y from the orbited body.
                    obj.PhysicsBody.Position = orbitBody.Position + new Vector2(rad * (float)Math.Sin(rotation), rad * (float)Math.Cos(rotation));
                    // Spin torque is uniform in [-20, 20).
                    obj.PhysicsBody.ApplyTorque((-2f + (float)(GameEngine.Engine.Random.NextDouble() * 4d)) * 10f);
                    // The direction is taken from the orbited body, so the speed points tangentially
                    // wherever the orbited body sits.
                    Vector2 forceNormal = obj.PhysicsBody.Position - orbitBody.Position;
                    forceNormal.Normalize();
                    // For a circular orbit with G = 1, acceleration is M / r² and speed is sqrt(a
                    // * r) = sqrt(M / r); for example, M = 10000 and r = 100 give a = 1 and speed
                    // 10.
                    float centripetalA = orbitBody.PhysicsBody.GetMass() / (rad * rad); // G = 1
                    forceNormal *= (float)Math.Sqrt(centripetalA * rad);
                    if (posRotation)
                    {
                        // (-y, x) turns the radial direction 90° counterclockwise, and (y, -x)
                        // turns it clockwise: radial (1,0) becomes (0,1) or (0,-1). Band 0 uses
                        // the second form because posRotation starts false.
                        obj.PhysicsBody.SetLinearVelocity(new Vector2(-forceNormal.Y, forceNormal.X));
                    }
                    else
                    {
                        obj.PhysicsBody.SetLinearVelocity(new Vector2(forceNormal.Y, -forceNormal.X));
                    }
                }
                radius += radiusBandLength;
                posRotation = !posRotation;
            }
        }
    }
}
