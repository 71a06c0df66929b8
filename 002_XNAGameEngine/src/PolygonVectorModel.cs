/*
 * Backs a vector model with a Polygon. The polygon serves as the control points for distance
 * queries, and its vertices are what GetVertices and GetVertexArray return.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace XNAGameEngine
{
    public class PolygonVectorModel : VectorModel
    {
        private Polygon polygon;
        public Polygon Polygon
        {
            get { return polygon; }
            set { polygon = value; }
        }

        public PolygonVectorModel()
        {
            polygon = new Polygon();
        }

        /// <summary>
        /// Replaces the render parameters set up by SceneModel with the passed ones.
        /// </summary>
        public PolygonVectorModel(IEnumerable<Vector2> points, SceneModelParameters renderParameters)
        {
            polygon = new Polygon(points);
            RenderParameters = renderParameters;
        }

        /// <summary>
        /// Writes colour and texture into the RenderParameters instance created by SceneModel's
        /// field initializer, rather than replacing that instance.
        /// </summary>
        public PolygonVectorModel(IEnumerable<Vector2> points, Color color, string textureName)
        {
            polygon = new Polygon(points);
            RenderParameters.Color = color;
            RenderParameters.TextureName = textureName;
        }

        /// <summary>
        /// Returns the polygon itself as the PointList, so VectorModel.GetDistance measures against
        /// this polygon's points.
        /// </summary>
        public override PointList GetControlPoints()
        {
            return polygon;
        }

        public override IEnumerable<Vector2> GetVertices()
        {
            return polygon.GetVertices();
        }

        public override Vector2[] GetVertexArray()
        {
            return polygon.GetVertexArray();
        }
    }
}
