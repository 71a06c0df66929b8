/*
 * Holds the VectorModel used to set up a DrawablePolygonBody, and pairs the two types in a
 * collection. Only Model is serialized. Name, Position and Rotation are fixed placeholders whose
 * setters discard the value, and GetWorldMatrix returns the identity to match the zero position
 * and rotation.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
    public class VectorModelInitializer : ISceneObjectInitializer, I2DPositionable
    {
        private DrawablePolygonBody sceneObject;
        protected VectorModel model;

        [XmlIgnore]
        public ISceneObject SceneObject
        {
            get
            {
                return sceneObject;
            }
            set
            {
                // The cast throws InvalidCastException for any ISceneObject that is not a
                // DrawablePolygonBody. A null value passes through.
                sceneObject = (DrawablePolygonBody)value;
            }
        }

        [XmlIgnore]
        public string Name
        {
            get { return null; }
            set { }
        }

        [XmlIgnore]
        public Vector2 Position
        {
            get
            {
                return Vector2.Zero;
            }
            set
            { }
        }

        [XmlIgnore]
        public float Rotation
        {
            get
            {
                return 0;
            }
            set { }
        }

        public VectorModel Model
        {
            get
            {
                return this.model;
            }
            set
            {
                this.model = value;
            }
        }

        /// <summary>
        /// A parameterless constructor lets XmlSerializer create the object before it sets Model.
        /// </summary>
        public VectorModelInitializer()
        {

        }

        public VectorModelInitializer(VectorModel model)
        {
            this.model = model;
        }

        public Matrix GetWorldMatrix()
        {
            return Matrix.Identity;
        }
    }

    /// <summary>
    /// Binds ObjectCollection to DrawablePolygonBody objects, each set up by a
    /// VectorModelInitializer.
    /// </summary>
    public class VectorModelCollection : ObjectCollection<DrawablePolygonBody, VectorModelInitializer>
    {
        public VectorModelCollection()
            : base()
        {
        }
    }
}
