using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace XNAGameEngine
{
    /// <summary>
    /// A collection of ISceneObjects with a similar purpose
    /// and shared functionalities.
    /// </summary>
    public interface IObjectCollection
    {
        /// <summary>
        /// Whether or not individual objects can be moved after initialization.
        /// </summary>
        bool ObjectsAreMovable { get; set; }
        /// <summary>
        /// If the child objects are movable, they will be updated through
        /// Update() unless this switch is false. Setting it to false can be used
        /// for performance optimization.
        /// Should set this to false in Init() and set to true whenever manipulations occur.
        /// </summary>
        bool ObjectsNeedUpdate { get; set; }

        /// <summary>
        /// The live list of child objects; items queued through AddObject appear here only after
        /// the next Update.
        /// </summary>
        List<ISceneObject> Objects { get; }
        /// <summary>
        /// Enumerates scene objects which can be created by this object collection.
        /// </summary>
        IEnumerable<ISceneObjectInitializer> SceneObjectInitializers { get; }

        /// <summary>
        /// When activate is true the collection activates its objects as well as initializing them.
        /// </summary>
        void Init( bool activate );
        /// <summary>
        /// Releases what Init loaded; the collection should be initialized again before it is used.
        /// </summary>
        void Unload();

        /// <summary>
        /// Adds a map object from initialization data.
        /// Note: because of the way pooling is implemented, objects are not
        /// added to the map immediately; instead they are kept on a list and
        /// added to the collection during Update, to avoid concurrency problems.
        /// </summary>
        /// <param name="initObject">If true, will call Init() on the new object.</param>
        /// <param name="activateObject">If true, will call Activate() on the new object. If this is true, initObject will be treated as if it's true.</param>
        void AddObject( ISceneObjectInitializer initializer, bool initObject, bool activateObject );
        /// <summary>
        /// Adds a map object with the given parameters.
        /// Note: because of the way pooling is implemented, objects are not
        /// added to the map immediately; instead they are kept on a list and
        /// added to the collection during Update, to avoid concurrency problems.
        /// </summary>
        /// <param name="initObject">If true, will call Init() on the new object.</param>
        /// <param name="activateObject">If true, will call Activate() on the new object. If this is true, initObject will be treated as if it's true.</param>
        void AddObject( Vector2 position, float rotation, bool initObject, bool activateObject );
        /// <summary>
        /// Remove a map object which was created by this collection.
        /// </summary>
        void RemoveObject( ISceneObjectInitializer initializer );
        /// <summary>
        /// Reinitializes a map object created by this collection.
        /// Mostly to be used by map editors and the like.
        /// Will not add the object back into a scene.
        /// </summary>
        void ReInitialize( ISceneObjectInitializer initializer );
        /// <summary>
        /// Creates new initializer for objects, which are of the type this collection
        /// will produce, and which are initialized like this collection.
        /// </summary>
        ISceneObjectInitializer CreateInitializer();

        /// <summary>
        /// Finds the object closest to the given position.
        /// </summary>
        /// <param name="cutoffDistance">
        /// (in and out) Input it to give a cutoff distance. If an object is found,
        /// the cutoff distance is reduced to its distance and the object is returned.
        /// </param>
        /// <returns>If no object is found, null is returned.</returns>
        ISceneObjectInitializer FindClosestObject( Vector2 position, ref float cutoffDistance );

        /// <summary>
        /// Returns the child objects as an IList, the same element type that Objects holds.
        /// </summary>
        IList<ISceneObject> GetObjectList();

        /// <summary>
        /// Updates all map objects in this collection. The parameter is the time which has elapsed since the last call.
        /// </summary>
        void Update( float msElapsed );

        /// <summary>
        /// Adds objects in this collection to the given scene.
        /// </summary>
        void AddObjectsToScene( Scene scene );
    }
}
