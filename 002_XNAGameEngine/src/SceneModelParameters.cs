/*
 * Holds the settings a scene model is rendered and simulated with: visibility, color, texture,
 * collision, sensor state, and the vertical placement of the model's mesh. The fields are plain
 * values with public accessors, so XML serialization can round-trip them. The Texture object is
 * the exception and is excluded from XML.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace XNAGameEngine
{
    /// <summary>
    /// Holds all the parameters related to rendering a 3d object. SceneModel refers to this class when
    /// declaring its own rendering parameters.
    /// </summary>
    public class SceneModelParameters
    {
        /// <summary>
        /// Defaults apply: visible, gray and collision-enabled. Everything else starts at false,
        /// zero or null.
        /// </summary>
        private bool isVisible = true;
        private Color color = Color.Gray;
        private string textureName;
        private Texture2D texture;
        /// <summary>
        /// The same value reaches PolygonMesh, where -1 and -2 select special wall texture
        /// mappings.
        /// </summary>
        private float textureScaleFactor;
        private bool isAnimated;
        private bool isCollisionEnabled = true;
        private bool isSensor;
        private float heightOffset;
        private float extrusion;
        private bool drawBottom;

        public SceneModelParameters()
        {
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public string TextureName
        {
            get { return textureName; }
            set { textureName = value; }
        }
        
        /// <summary>
        /// XmlSerializer skips this field, so a deserialized instance has only TextureName and a
        /// null Texture.
        /// </summary>
        [XmlIgnore]
        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public float TextureScaleFactor
        {
            get { return textureScaleFactor; }
            set { textureScaleFactor = value; }
        }

        public bool IsAnimated
        {
            get { return isAnimated; }
            set { isAnimated = value; }
        }

        public bool IsCollisionEnabled
        {
            get { return isCollisionEnabled; }
            set { isCollisionEnabled = value; }
        }

        public bool IsSensor
        {
            get { return isSensor; }
            set { isSensor = value; }
        }

        public float HeightOffset
        {
            get { return heightOffset; }
            set { heightOffset = value; }
        }

        public float Extrusion
        {
            get { return extrusion; }
            set { extrusion = value; }
        }

        public bool DrawBottom
        {
            get { return drawBottom; }
            set { drawBottom = value; }
        }

        public float TopHeight
        {
            // This is the offset plus the extrusion. For example, offset 2 and extrusion 3 give 5.
            get { return heightOffset + extrusion; }
        }
    }
}
