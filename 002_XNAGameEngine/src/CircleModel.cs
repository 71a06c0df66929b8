/*
 * Describes a circle shape by its radius and an optional offset, and turns it into an outline of
 * vertices on demand. GetVertices rebuilds the outline on every call, so changes to Radius or
 * Offset show up on the next call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
namespace XNAGameEngine
{
    public class CircleModel : SceneModel
    {
        private float radius = 0.0f;
        private Vector2 offset = Vector2.Zero;

        public float Radius
        {
            get
            {
                return this.radius;
            }
            set
            {
                this.radius = value;
            }
        }

        public Vector2 Offset
        {
            get
            {
                return this.offset;
            }
            set
            {
                this.offset = value;
            }
        }

        public CircleModel(float radius, SceneModelParameters renderParameters)
            : base()
        {
            this.radius = radius;
            this.renderParameters = renderParameters;
        }

        public CircleModel(float radius, Vector2 offset, SceneModelParameters renderParameters)
            : base()
        {
            this.radius = radius;
            this.offset = offset;
            this.renderParameters = renderParameters;
        }

        public override IEnumerable<Vector2> GetVertices()
        {
            // The outline always has 100 vertices, whatever the radius.
            Vector2[] circle = Util.GenerateCircleVertices(radius, 100);

            // A zero offset skips the loop, and the generated vertices are returned as they are.
            // Any other offset moves every vertex by that vector.
            if (offset != Vector2.Zero)
            {
                for (int i = 0; i < circle.Length; i++)
                {
                    circle[i] = circle[i] + offset;
                }
            }

            return circle;
        }
    }
}
