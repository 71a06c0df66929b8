/*
 * Serializable record of a named object's 2D position and rotation, used as the initializer from
 * which a scene object is placed. The back-link to the created object is kept out of XML, and
 * GetWorldMatrix turns the stored pose into a transform.
 */
namespace XNAGameEngine
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Storage;
    using System.Xml.Serialization;

    public class ObjectPosition2D : ISceneObjectInitializer, I2DPositionable
    {
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public Vector2 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public float Rotation
        {
            get { return this.rotation; }
            set { this.rotation = value; }
        }

        private string name;
        private Vector2 position;
        private float rotation;
        private ISceneObject sceneObject;

        /// <summary>
        /// Set by the scene object during InitializeFrom. XmlIgnore keeps this runtime link out of
        /// saved data.
        /// </summary>
        [XmlIgnore]
        public ISceneObject SceneObject
        {
            get { return this.sceneObject; }
            set { this.sceneObject = value; }
        }

        public ObjectPosition2D()
        {
        }

        public ObjectPosition2D(Vector2 position, float rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        /// <summary>
        /// Rotates about Z by rotation, then translates to (X, Y, 0). For rotation π/2 and position
        /// (3, 4), the local point (1, 0) maps to about (3, 5).
        /// </summary>
        public virtual Matrix GetWorldMatrix()
        {
            return Matrix.CreateFromYawPitchRoll(0, 0, this.rotation) * Matrix.CreateTranslation(new Vector3(this.position.X,this.position.Y, 0));
        }
    }
}
