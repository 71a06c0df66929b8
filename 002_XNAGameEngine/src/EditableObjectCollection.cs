/*
 * Pairs a name and a menu texture with an IObjectCollection so that a scene can find the
 * collection by name. Only the name and the collection take part in XML serialization.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace XNAGameEngine
{
    public class EditableObjectCollection
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private Texture2D menuTexture;
        /// <summary>
        /// XmlSerializer skips the texture, so after loading it is filled in again when GameScene
        /// re-registers the collection under its name.
        /// </summary>
        [XmlIgnore()]
        public Texture2D MenuTexture
        {
            get { return menuTexture; }
            set { menuTexture = value; }
        }
        private IObjectCollection objectCollection;
        public IObjectCollection ObjectCollection
        {
            get { return objectCollection; }
            set { objectCollection = value; }
        }
    }
}
