/*
 * Runs a fixed-size point-sprite particle system. Add methods write particles into a ring of slots
 * stamped with a running clock, Update advances that clock, and Draw uploads the array to a vertex
 * buffer when it has changed and renders every slot with the Particle effect. When more particles
 * are added than there are slots, the oldest slot is overwritten.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    public class ParticleSystem
    {
        /// <summary>
        /// Capacity of the ring. It is fixed at construction and used both as the size of each
        /// vertex buffer and as the draw count.
        /// </summary>
        private int numParticles;
        /// <summary>
        /// With two buffers, Draw writes new data into one while the other may still be in use. The
        /// buffer field holds the index of the one drawn from.
        /// </summary>
        private DynamicVertexBuffer[] vertexBuffer = new DynamicVertexBuffer[2];
        private ParticleVertex[] particles;
        private int particlePos;
        private int buffer;
        /// <summary>
        /// Set whenever the particle array changes, so Draw uploads only when there is something
        /// new.
        /// </summary>
        private bool dirty;
        private int startDirty, endDirty;
        private VertexDeclaration vertexDeclaration;
        /// <summary>
        /// Clock in seconds, advanced by Update. Each new particle takes it as its StartTime, and
        /// Draw passes it to the effect as CurrentTime.
        /// </summary>
        private float currentTime;
        private Effect particleEffect;

        public ParticleSystem(int numParticles)
        {
            this.numParticles = numParticles;

            particleEffect = GameEngine.Engine.Content.Load<Effect>(@"Shaders\Particle");
            particleEffect.Parameters["ParticleDuration"].SetValue(2);
            particleEffect.Parameters["ParticleTexture"].SetValue(GameEngine.Engine.Content.Load<Texture2D>(@"Textures\Particle"));

            particles = new ParticleVertex[numParticles];
            for (int i = 0; i < numParticles; i++)
            {
                // don't draw until we have data here
                particles[i].StartTime = float.MinValue;
            }

            vertexDeclaration = new VertexDeclaration(GameEngine.Engine.GraphicsDevice, ParticleVertex.VertexElements);

            // Each buffer holds one 32-byte ParticleVertex per slot, so 1000 particles need 32000
            // bytes per buffer.
            int sizeInBytes = ParticleVertex.SizeInBytes * numParticles;
            vertexBuffer[0] = new DynamicVertexBuffer(
                GameEngine.Engine.GraphicsDevice,
                sizeInBytes, 
                BufferUsage.WriteOnly | BufferUsage.Points);
            vertexBuffer[1] = new DynamicVertexBuffer(
                GameEngine.Engine.GraphicsDevice,
                sizeInBytes, 
                BufferUsage.WriteOnly | BufferUsage.Points);

            // Both buffers start out holding the idle particles, so whichever one Draw picks first
            // has valid data.
            vertexBuffer[0].SetData(particles, 0, numParticles, SetDataOptions.NoOverwrite);
            vertexBuffer[1].SetData(particles, 0, numParticles, SetDataOptions.NoOverwrite);
        }

        public void Clear()
        {
            for (int i = 0; i < numParticles; i++)
            {
                // don't draw until we have data here
                particles[i].StartTime = float.MinValue;
            }

            dirty = true;
        }

        /// <summary>
        /// Emits a burst from one point. Each particle moves along the base direction at the base
        /// speed plus a random extra of up to velocityDeviation, plus a random push of up to
        /// maxRadialImpulse in the X-Y plane. The numParticles parameter is the burst size and
        /// hides the field of the same name, and baseVelocity is a struct copy, so normalizing it
        /// leaves the caller's vector unchanged.
        /// </summary>
        public void AddRadialParticles(Vector3 startPosition, Vector3 baseVelocity, float velocityDeviation, float maxRadialImpulse, Color color, float colorDeviation, int numParticles)
        {
            Vector3 initialColor = color.ToVector3();
            float velocity = baseVelocity.Length();
            baseVelocity.Normalize();
            
            for (int particleIndex = 0; particleIndex < numParticles; particleIndex++)
            {
                // Each channel is drawn uniformly within colorDeviation around the base value, so
                // a base of 0.8 with a deviation of 0.2 gives values from 0.7 to 0.9.
                color = new Color(initialColor.X - colorDeviation / 2 + (float)GameEngine.Engine.Random.NextDouble() * colorDeviation,
                    initialColor.Y - colorDeviation / 2 + (float)GameEngine.Engine.Random.NextDouble() * colorDeviation,
                    initialColor.Z - colorDeviation / 2 + (float)GameEngine.Engine.Random.NextDouble() * colorDeviation);
                AddParticle(startPosition, baseVelocity * (velocity + (float)GameEngine.Engine.Random.NextDouble() * velocityDeviation) + new Vector3(Util.GetAngleUnitVector((float)GameEngine.Engine.Random.NextDouble() * MathHelper.TwoPi) * (float)GameEngine.Engine.Random.NextDouble() * maxRadialImpulse, 0),
                    color);
            }
        }

        /// <summary>
        /// Works like AddRadialParticles but with no base velocity, and the random push lies in the
        /// X-Z plane with Y kept at 0.
        /// </summary>
        public void AddVerticalRadialParticles(Vector3 startPosition, float maxRadialImpulse, Color color, float colorDeviation, int numParticles)
        {
            Vector3 initialColor = color.ToVector3();
            for (int particleIndex = 0; particleIndex < numParticles; particleIndex++)
            {
                color = new Color(initialColor.X - colorDeviation / 2 + (float)GameEngine.Engine.Random.NextDouble() * colorDeviation,
                    initialColor.Y - colorDeviation / 2 + (float)GameEngine.Engine.Random.NextDouble() * colorDeviation,
                    initialColor.Z - colorDeviation / 2 + (float)GameEngine.Engine.Random.NextDouble() * colorDeviation);

                Vector2 impulse = Util.GetAngleUnitVector((float)GameEngine.Engine.Random.NextDouble() * MathHelper.TwoPi) * (float)GameEngine.Engine.Random.NextDouble() * maxRadialImpulse;
                AddParticle(startPosition,
                    new Vector3(impulse.X, 0, impulse.Y),
                    color);
            }
        }

        /// <summary>
        /// Writes into the next ring slot, replacing whatever was there. With 100 slots, the 101st
        /// particle replaces slot 0.
        /// </summary>
        public void AddParticle(Vector3 startPosition, Vector3 velocity, Color color)
        {
            particles[particlePos].StartPosition = startPosition;
            particles[particlePos].Velocity = velocity;
            particles[particlePos].StartTime = currentTime;
            particles[particlePos].Color = color;

            // startDirty and endDirty record the span of slots changed since the last upload.
            endDirty = particlePos;
            if (!dirty)
            {
                startDirty = particlePos;
                dirty = true;
            }

            particlePos = (particlePos + 1) % numParticles;
        }

        public void Update(float msElapsed)
        {
            // Converts the frame time from milliseconds to seconds, so 16 ms adds 0.016.
            currentTime += msElapsed / 1000;
        }

        public void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix)
        {
            if (dirty)
            {
                // Flips to the other buffer before uploading, so the buffer drawn last frame is
                // not written while it may still be read.
                buffer = 1 - buffer;
                vertexBuffer[buffer].SetData(particles, 0, numParticles, SetDataOptions.NoOverwrite);
                dirty = false;
            }

            GameEngine.Engine.GraphicsDevice.VertexDeclaration = vertexDeclaration;
            // Point sprites are switched on only for this draw and switched off again at the end.
            GameEngine.Engine.GraphicsDevice.RenderState.PointSpriteEnable = true;

            particleEffect.Parameters["View"].SetValue(viewMatrix);
            particleEffect.Parameters["Projection"].SetValue(projectionMatrix);

            particleEffect.Parameters["CurrentTime"].SetValue(currentTime);

            GameEngine.Engine.GraphicsDevice.Vertices[0].SetSource(vertexBuffer[buffer], 0, ParticleVertex.SizeInBytes);

            particleEffect.Begin();
            particleEffect.CurrentTechnique.Passes[0].Begin();
            // Every slot is drawn each time, including idle ones.
            GameEngine.Engine.GraphicsDevice.DrawPrimitives(PrimitiveType.PointList, 0, numParticles);
            particleEffect.CurrentTechnique.Passes[0].End();
            particleEffect.End();

            GameEngine.Engine.GraphicsDevice.RenderState.PointSpriteEnable = false;
        }
    }

    /// <summary>
    /// Per-particle vertex layout read by the Particle effect. The field order and sizes must match
    /// VertexElements and SizeInBytes.
    /// </summary>
    internal struct ParticleVertex
    {
        public Vector3 StartPosition;
        public Vector3 Velocity;
        public Color Color;
        public float StartTime;

        /// <summary>
        /// Two Vector3 fields of 12 bytes each, a packed 4-byte Color and a 4-byte float give 12 +
        /// 12 + 4 + 4 = 32.
        /// </summary>
        public const int SizeInBytes = 32;

        /// <summary>
        /// Velocity travels in the Normal slot and StartTime in the Fog slot, at offsets 0, 12, 24
        /// and 28, following the field order.
        /// </summary>
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, 24, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement(0, 28, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.Fog, 0)
        };
    }
}
