/*
 * Manages a group of scene objects of one type T, each built from an initializer of type U. The
 * initializer list is the stored description of the group. Init walks it to create each object,
 * initialize it, optionally activate it and register it by name, while AddObject and RemoveObject
 * keep the list and the objects in step. The base class holds no objects itself: Objects returns
 * null and the object-creating AddObject and RemoveObject throw, so a subclass supplies them.
 * PooledObjectCollection does this with a SceneObjectPool whose active objects form the Objects
 * list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;


namespace XNAGameEngine
{
    public class ObjectCollection<T, U> : IObjectCollection where T : ISceneObject, IInitializableFrom<U>, new()
                                                            where U : ISceneObjectInitializer, new()
    {
        public virtual List<ISceneObject> Objects
        {
            get { return null; }
        }
        public IEnumerable<ISceneObjectInitializer> SceneObjectInitializers
        {
            get
            {
                foreach (U initializer in objectInitializers)
                {
                    yield return initializer;
                }
            }
        }

        public bool ObjectsAreMovable
        {
            get { return objectsAreMovable; }
            set { objectsAreMovable = value; }
        }
        public bool ObjectsNeedUpdate
        {
            get { return objectsNeedUpdate; }
            set { objectsNeedUpdate = value; }
        }
        public List<U> ObjectInitializers
        {
            get { return objectInitializers; }
            set { objectInitializers = value; }
        }
        
        protected string name;
        protected List<U> objectInitializers = new List<U>();
        
        protected bool objectsAreMovable;
        protected bool objectsNeedUpdate;
        
        /// <summary>
        /// Each initializer gets a back-reference to its object before InitializeObject runs, so
        /// ReInitialize and RemoveObject can later reach the object from the initializer alone.
        /// Null or empty names are not registered in the scene.
        /// </summary>
        public virtual void Init(bool activate)
        {
            // Create the objects and add them to the manager
            T newObject;
            foreach (U objInitializer in objectInitializers)
            {
                newObject = AddObject(objInitializer);

                objInitializer.SceneObject = newObject;
                InitializeObject(objInitializer, newObject);

                if (activate)
                {
                    newObject.Activate();
                }
                
                if (!String.IsNullOrEmpty(objInitializer.Name))
                {
                    GameEngine.Engine.Scene.NamedObjects.Add(objInitializer.Name, newObject);
                }
            }
        }
        protected virtual T AddObject(U initializer)
        {
            throw new Exception("AddObject must be overriden in base clase");
        }

        public virtual void Unload()
        {
        }

        protected virtual void InitializeObject(U initializer, T obj)
        {
            obj.InitializeFrom(initializer);
        }
        /// <summary>
        /// Re-applies an edited initializer to the object it created. The casts throw
        /// InvalidCastException if the initializer or its object is not of this collection's U and
        /// T.
        /// </summary>
        public virtual void ReInitialize(ISceneObjectInitializer initializer)
        {
            ((T)initializer.SceneObject).InitializeFrom((U)initializer);
        }

        /// <summary>
        /// Unlike Init, this first appends the initializer to the stored list. Without initObject
        /// the object is neither initialized nor activated, even when activateObject is true.
        /// </summary>
        public void AddObject(ISceneObjectInitializer initializer, bool initObject, bool activateObject)
        {
            objectInitializers.Add((U)initializer);
            T newObj = AddObject((U)initializer);

            initializer.SceneObject = newObj;

            if (initObject)
            {
                InitializeObject((U)initializer, newObj);

                if (activateObject)
                {
                    newObj.Activate();
                }
            }
        }

        public void AddObject(Vector2 position, float rotation, bool initObject, bool activateObject)
        {
            // Builds a blank U, the same as new U(), at the given position and rotation, then goes
            // through the overload above.
            U newInitializer = (U)System.Activator.CreateInstance(typeof(U));
            newInitializer.Position = position;
            newInitializer.Rotation = rotation;

            AddObject(newInitializer, initObject, activateObject);
        }

        public virtual void RemoveObject(ISceneObjectInitializer initializer)
        {
            throw new Exception("RemoveObject must be overriden in base clase");
        }

        public virtual ISceneObjectInitializer CreateInitializer()
        {
            return new U();
        }

        /// <summary>
        /// Linear scan for the initializer nearest to position that is strictly closer than
        /// cutoffDistance. The ref argument is lowered to each better distance, so on return it
        /// holds the winning distance. With cutoff 10 and initializers at 12, 7 and 4, the result
        /// is the one at 4 and cutoff becomes 4. If none beats the cutoff, the result is default(U)
        /// and cutoff is unchanged.
        /// </summary>
        public ISceneObjectInitializer FindClosestObject(Vector2 position, ref float cutoffDistance)
        {
            U closestObject = default(U);
            foreach (U objInitializer in objectInitializers)
            {
                float distance = Vector2.Distance(objInitializer.Position, position);
                if (distance < cutoffDistance)
                {
                    cutoffDistance = distance;
                    closestObject = objInitializer;
                }
            }
            return closestObject;
        }

        public virtual IList<ISceneObject> GetObjectList()
        {
            return Objects;
        }

        /// <summary>
        /// Objects are updated only while ObjectsNeedUpdate is set, and nothing here changes that
        /// flag.
        /// </summary>
        public virtual void Update(float msElapsed)
        {
            if (objectsNeedUpdate)
            {
                foreach (ISceneObject obj in Objects)
                {
                    obj.Update(msElapsed);
                }
            }
        }

        public virtual void AddObjectsToScene(Scene scene)
        {
            foreach (ISceneObject obj in Objects)
            {
                obj.AddDrawablesToScene(scene);
            }
        }
    }

    /// <summary>
    /// Objects come from the pool. AddObject activates a pooled instance without looking at the
    /// initializer, and Objects returns the pool's current list of active objects.
    /// </summary>
    public class PooledObjectCollection<T, U> : ObjectCollection<T, U> where T : ISceneObject, IInitializableFrom<U>, IPoolableObject, new()
                                                                        where U : ISceneObjectInitializer, new()
    {
        public override List<ISceneObject> Objects
        {
            get { return objectPool.GetActiveSceneObjects(); }
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public ISceneObjectPool ObjectPool
        {
            get { return objectPool; }
            set { objectPool = value; }
        }
        
        protected ISceneObjectPool objectPool = new SceneObjectPool<T>();
        
        protected override T AddObject(U initializer)
        {
            return (T)objectPool.ActivateSceneObject(false, false);
        }
        
        /// <summary>
        /// Deactivates every pooled object and processes the change at once. The initializer list
        /// is kept, so a later Init can rebuild the objects from it.
        /// </summary>
        public override void Unload()
        {
            objectPool.DeactivateAll();
            objectPool.ProcessDeactivatedObjects();
        }

        /// <summary>
        /// Deactivation is processed immediately rather than at the next Update, and only then is
        /// the initializer dropped from the stored list.
        /// </summary>
        public override void RemoveObject(ISceneObjectInitializer initializer)
        {
            // Deactivate the object in the pool 
            objectPool.DeactivateSceneObject(initializer.SceneObject);
            objectPool.ProcessDeactivatedObjects();

            objectInitializers.Remove((U)initializer);
        }
        
        public override void Update(float msElapsed)
        {
            // Pending deactivations are processed before the base loop walks Objects.
            objectPool.ProcessDeactivatedObjects();
            base.Update(msElapsed);
        }
    }
}
