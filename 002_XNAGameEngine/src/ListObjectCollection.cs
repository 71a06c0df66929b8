/*
 * Keeps created scene objects in a plain list on top of the ObjectCollection base. AddObject
 * constructs and lists a new T without using the initializer. RemoveObject finds the object
 * through the initializer's SceneObject back-link, deactivates it and drops the initializer.
 * Unload deactivates every listed object and empties the list.
 */
namespace XNAGameEngine
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Storage;
    using XmlDB;

    public class ListObjectCollection<T,U> : ObjectCollection<T,U> where T : ISceneObject, IInitializableFrom<U>, new() where U : ISceneObjectInitializer, new()
    {

        private List<ISceneObject> objectList = new List<ISceneObject>();

        public override List<ISceneObject> Objects
        {
            get { return this.objectList; }
        }

        protected override T AddObject(U initializer)
        {
            T obj;
            obj = new T();
            objectList.Add(obj);
            return obj;
        }

        public override void RemoveObject(ISceneObjectInitializer initializer)
        {
            // Relies on initializer.SceneObject having been set, as
            // DrawablePolygonBody.InitializeFrom does; if it is null, the Deactivate call that
            // follows throws.
            objectList.Remove((T)initializer.SceneObject);
            initializer.SceneObject.Deactivate();
            objectInitializers.Remove((U)initializer);
        }

        public override void Unload()
        {
            T obj;
            foreach (ISceneObject o in objectList)
            {
                obj = (T)o;

                obj.Deactivate();
            }
            // Initializers are left in place, so only the created objects are discarded.
            objectList.Clear();
        }
    }
}
