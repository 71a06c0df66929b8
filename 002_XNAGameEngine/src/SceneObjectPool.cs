/*
 * Recycles scene objects of one type. ActivateObject takes a queued object or creates one, may
 * activate it, and tracks it as active, while DeactivateObject only flags it.
 * ProcessDeactivatedObjects later moves flagged objects from the active list back to the queue, so
 * removal can wait until nobody is iterating the active list. The ISceneObject overloads cast to
 * T, so an object of another type throws InvalidCastException.
 */
using System.Collections.Generic;

namespace XNAGameEngine
{
    public class SceneObjectPool<T> : ISceneObjectPool
        where T : ISceneObject, IPoolableObject, new()
    {
        private Queue<T> pooledObjects = new Queue<T>();
        private List<ISceneObject> activeObjects = new List<ISceneObject>();
        public List<ISceneObject> ActiveObjects
        {
            get { return activeObjects; }
        }
        private List<T> deactivatedObjects = new List<T>();

        public SceneObjectPool() { }

        /// <summary>
        /// Pre-fills the queue with startSize objects already tied to this pool; zero or a negative
        /// size leaves it empty.
        /// </summary>
        public SceneObjectPool(int startSize)
        {
            for (int i = 0; i < startSize; i++)
            {
                T newObject = new T();
                newObject.Pool = this;
                pooledObjects.Enqueue(newObject);
            }
        }

        public T ActivateObject()
        {
            return ActivateObject(true, true);
        }

        public T ActivateObject(bool activateObject, bool initObject)
        {
            T obj;
            // A queued object is reused only when initObject is true, so a reused object always
            // goes through Init; with initObject false a new object is created even if the queue
            // is not empty.
            if (initObject && pooledObjects.Count > 0)
            {
                obj = pooledObjects.Dequeue();
                obj.Init();
            }
            else
            {
                obj = CreateObject();
                if (initObject)
                {
                    obj.Init();
                }
                // Only new objects need their Pool set, because queued ones got it when they were
                // created.
                obj.Pool = this;
            }
            if (activateObject)
            {
                obj.Activate();
            }
            // The object is tracked as active even when activateObject is false.
            activeObjects.Add(obj);
            return obj;
        }

        protected virtual T CreateObject()
        {
            return new T();
        }

        public ISceneObject ActivateSceneObject()
        {
            return ActivateSceneObject(true, true);
        }

        public ISceneObject ActivateSceneObject(bool activateObject, bool initObject)
        {
            return ActivateObject(activateObject, initObject);
        }

        public void DeactivateObject(T obj)
        {
            obj.Deactivate();
            deactivatedObjects.Add(obj);
        }

        public void DeactivateSceneObject(ISceneObject obj)
        {
            DeactivateObject((T)obj);
        }

        public List<ISceneObject> GetActiveSceneObjects()
        {
            return activeObjects;
        }

        public void ProcessDeactivatedObjects()
        {
            // Each object flagged since the last call leaves the active list and rejoins the
            // queue; an object flagged twice is enqueued twice.
            foreach (T obj in deactivatedObjects)
            {
                activeObjects.Remove(obj);
                pooledObjects.Enqueue(obj);
            }
            deactivatedObjects.Clear();
        }

        public void AddObjectsToScene(Scene scene)
        {
            foreach (ISceneObject sceneObject in activeObjects)
            {
                ((T)sceneObject).AddDrawablesToScene(scene);
            }
        }

        public void DeactivateAll()
        {
            // Safe to iterate here because DeactivateObject only appends to deactivatedObjects;
            // the active list is changed afterwards, in ProcessDeactivatedObjects.
            foreach (ISceneObject sceneObject in ActiveObjects)
            {
                DeactivateObject((T)sceneObject);
            }
            ProcessDeactivatedObjects();
        }
    }
}
