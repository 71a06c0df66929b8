/*
 * Collects position/normal vertices and 16-bit indices in lists. It uploads them once to GPU
 * vertex and index buffers and draws them as a lit triangle list with a BasicEffect.
 * InitializePrimitive must run before Draw, because Draw uses the device, buffers and effect that
 * it creates. The lists stay filled after the upload, and Draw takes its vertex and triangle
 * counts from them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    /// <summary>
    /// Base for shapes built from position/normal vertices and 16-bit triangle list indices. A
    /// subclass adds its vertices and indices, then calls InitializePrimitive once to upload them.
    /// </summary>
    public class GeometricPrimitive
    {
        List<VertexPositionNormal> vertices = new List<VertexPositionNormal>();
        List<short> indices = new List<short>();

        VertexDeclaration vertexDeclaration;
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;
        BasicEffect basicEffect;
        GraphicsDevice device;

        protected void AddVertex(Vector3 position, Vector3 normal)
        {
            vertices.Add(new VertexPositionNormal(position, normal));
        }

        protected void AddIndex(int index)
        {
            // Values above 32767 would wrap to negative in the 16-bit cast below, so they are
            // rejected.
            if (index > short.MaxValue)
                throw new ArgumentOutOfRangeException("index");

            indices.Add((short)index);
        }

        /// <summary>
        /// The index the next added vertex will get.
        /// </summary>
        protected int CurrentVertex
        {
            get { return vertices.Count; }
        }

        protected void InitializePrimitive(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice;
            vertexDeclaration = new VertexDeclaration(graphicsDevice, VertexPositionNormal.VertexElements);

            // Sizes are in bytes: 24 vertices need 24 times the per-vertex size.
            vertexBuffer = new VertexBuffer(graphicsDevice, vertices.Count * VertexPositionNormal.SizeInBytes, BufferUsage.None);
            vertexBuffer.SetData(vertices.ToArray());

            // Each index takes two bytes, so 36 indices give a 72-byte buffer.
            indexBuffer = new IndexBuffer(graphicsDevice, indices.Count * sizeof(short), BufferUsage.None, IndexElementSize.SixteenBits);
            indexBuffer.SetData(indices.ToArray());

            basicEffect = new BasicEffect(graphicsDevice, null);
            basicEffect.LightingEnabled = true;
            basicEffect.PreferPerPixelLighting = true;
        }

        public void Draw(Matrix world, Matrix view, Matrix projection, Color color)
        {
            basicEffect.World = world;
            basicEffect.View = view;
            basicEffect.Projection = projection;
            basicEffect.DiffuseColor = color.ToVector3();
            // A byte alpha of 128 gives about 0.5.
            basicEffect.Alpha = color.A / 255.0f;

            // The device is shared, so each Draw sets its own declaration, stream and indices
            // rather than relying on earlier state.
            device.VertexDeclaration = vertexDeclaration;
            device.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormal.SizeInBytes);
            device.Indices = indexBuffer;

            basicEffect.Begin();
            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // Every three indices form one triangle, so 36 indices draw 12 triangles over
                // vertices 0 to Count-1.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices.Count, 0, indices.Count / 3);
                pass.End();
            }
            basicEffect.End();
        }
    }
}
