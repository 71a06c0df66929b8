using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    /// <summary>
    /// Vertex structure with position and normal information.
    /// </summary>
    public struct VertexPositionNormal
    {
        #region Fields

        public Vector3 Position;
        public Vector3 Normal;

        /// <summary>
        /// Two Vector3 values of three 4-byte floats each give 24 bytes; Normal's offset of 12
        /// follows Position. Both must match the field layout.
        /// </summary>
        public const int SizeInBytes = 24;

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, 
                VertexElementFormat.Vector3,
                VertexElementMethod.Default, 
                VertexElementUsage.Position, 0),

            new VertexElement(0, 12, 
                VertexElementFormat.Vector3,
                VertexElementMethod.Default, 
                VertexElementUsage.Normal, 0),
        };

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new VertexPositionNormal.
        /// </summary>
        public VertexPositionNormal(Vector3 position, Vector3 normal)
        {
            Position = position;
            Normal = normal;
        }

        
        #endregion
    }


    /// <summary>
    /// Geometric primitive class for drawing spheres.
    /// </summary>
    public class SpherePrimitive : GeometricPrimitive
    {
        #region Initialization


        /// <summary>
        /// Constructs a new sphere primitive, using default settings.
        /// </summary>
        public SpherePrimitive(GraphicsDevice graphicsDevice) :
            this(graphicsDevice, 1, 16)
        { }


        /// <summary>
        /// Constructs a new sphere primitive,
        /// with the specified size and tessellation level.
        /// </summary>
        public SpherePrimitive(GraphicsDevice graphicsDevice,
                               float diameter, int tessellation)
        {
            // At least 3 is required, which gives one latitude ring or more.
            if (tessellation < 3)
            {
                throw new ArgumentOutOfRangeException("tessellation");
            }

            // Vertices are 2 + (tessellation - 1) * 2 * tessellation: for the default 16 that is 2
            // + 15 * 32 = 482. Triangles are 2 * 32 * 15 = 960.
            int verticalSegments = tessellation;
            int horizontalSegments = tessellation * 2;

            float radius = diameter / 2;

            // Start with a single vertex at the bottom of the sphere.
            AddVertex(Vector3.Down * radius, Vector3.Down);

            // Create rings of vertices at progressively higher latitudes.
            for (int i = 0; i < verticalSegments - 1; i++)
            {
                // Latitudes run from -π/2 + π/v to π/2 - π/v. The poles are left out because each
                // is a single vertex.
                float latitude = ((i + 1) * MathHelper.Pi /
                                            verticalSegments) - MathHelper.PiOver2;

                float dy = (float)Math.Sin(latitude);
                float dxz = (float)Math.Cos(latitude);

                // Create a single ring of vertices at this latitude.
                for (int j = 0; j < horizontalSegments; j++)
                {
                    float longitude = j * MathHelper.TwoPi / horizontalSegments;

                    float dx = (float)Math.Cos(longitude) * dxz;
                    float dz = (float)Math.Sin(longitude) * dxz;

                    // A point on the unit sphere doubles as its own normal; only the position is
                    // scaled by radius.
                    Vector3 normal = new Vector3(dx, dy, dz);

                    AddVertex(normal * radius, normal);
                }
            }

            // Finish with a single vertex at the top of the sphere.
            AddVertex(Vector3.Up * radius, Vector3.Up);

            // Create a fan connecting the bottom vertex to the bottom latitude ring.
            for (int i = 0; i < horizontalSegments; i++)
            {
                // Vertex 0 is the bottom pole and ring i starts at index 1 + i *
                // horizontalSegments. The modulo closes each ring back to its first vertex.
                AddIndex(0);
                AddIndex(1 + (i + 1) % horizontalSegments);
                AddIndex(1 + i);
            }

            // Fill the sphere body with triangles joining each pair of latitude rings.
            for (int i = 0; i < verticalSegments - 2; i++)
            {
                for (int j = 0; j < horizontalSegments; j++)
                {
                    int nextI = i + 1;
                    int nextJ = (j + 1) % horizontalSegments;

                    AddIndex(1 + i * horizontalSegments + j);
                    AddIndex(1 + i * horizontalSegments + nextJ);
                    AddIndex(1 + nextI * horizontalSegments + j);

                    AddIndex(1 + i * horizontalSegments + nextJ);
                    AddIndex(1 + nextI * horizontalSegments + nextJ);
                    AddIndex(1 + nextI * horizontalSegments + j);
                }
            }

            // Create a fan connecting the top vertex to the top latitude ring.
            for (int i = 0; i < horizontalSegments; i++)
            {
                // CurrentVertex - 1 is the top pole and the top ring occupies the indices just
                // before it, so no vertex may be added after the top pole.
                AddIndex(CurrentVertex - 1);
                AddIndex(CurrentVertex - 2 - (i + 1) % horizontalSegments);
                AddIndex(CurrentVertex - 2 - i);
            }

            InitializePrimitive(graphicsDevice);
        }


        #endregion
    }

}
