using Microsoft.Xna.Framework;
using System.Linq;
using XmlDB;

namespace XNAGameEngine
{
    /// <summary>
    /// Initializer for an ISceneObject (an object which can be added to a scene).
    /// </summary>
    public interface ISceneObjectInitializer : I2DPositionable
    {
        /// <summary>
        /// For dynamically generated maps and other things, a name might be needed.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// The initializer must have an associated object to modify and read from.
        /// What this object is must be specified by the inheriting interface, not here.
        /// </summary>
        ISceneObject SceneObject { get; set; }
    }
}
