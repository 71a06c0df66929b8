/*
 * Base scene model holding render parameters; its vertex and physics-vertex methods return null,
 * meaning no geometry, until a subclass overrides them.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using XmlDB;

namespace XNAGameEngine
{
    public class SceneModel : IDNameObject
    {
        protected SceneModelParameters renderParameters = new SceneModelParameters();
        public SceneModelParameters RenderParameters
        {
            get { return renderParameters; }
            set { renderParameters = value; }
        }

        /// <summary>
        /// Built from GetVertices, so a subclass that only overrides GetVertices still gets a
        /// matching array; null stays null and does not become an empty array.
        /// </summary>
        public virtual Vector2[] GetVertexArray()
        {
            IEnumerable<Vector2> vertices = GetVertices();
            if (vertices == null)
            {
                return null;
            }
            return new List<Vector2>(vertices).ToArray();
        }

        public virtual IEnumerable<Vector2> GetVertices()
        {
            return null;
        }

        /// <summary>
        /// Unlike GetVertexArray, this does not derive from GetPhysicsVertices, so a subclass must
        /// override both.
        /// </summary>
        public virtual Vector2[] GetPhysicsVertexArray()
        {
            return null;
        }

        public virtual IEnumerable<Vector2> GetPhysicsVertices()
        {
            return null;
        }
    }
}
