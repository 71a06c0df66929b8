/*
 * Contract for a pool of scene objects. ActivateSceneObject hands out an object and
 * DeactivateSceneObject gives one back, while ProcessDeactivatedObjects is a separate call. The
 * active objects can be listed, added to a scene, or all deactivated at once.
 */
using System.Collections.Generic;

namespace XNAGameEngine
{
    public interface ISceneObjectPool
    {
        ISceneObject ActivateSceneObject();
        /// <summary>
        /// The parameters here come in the order activate, then init, which is the reverse of
        /// IObjectCollection.AddObject.
        /// </summary>
        ISceneObject ActivateSceneObject( bool activateObject, bool initObject );
        void DeactivateSceneObject( ISceneObject obj );
        void ProcessDeactivatedObjects();

        void AddObjectsToScene( Scene scene );
        List<ISceneObject> GetActiveSceneObjects();
        void DeactivateAll();
    }
}
