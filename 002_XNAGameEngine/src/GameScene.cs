/*
 * A game scene that owns a list of named object collections, each with a menu texture. It passes
 * engine calls on to each collection: adding drawables to the per-frame Scene, updating and
 * unloading. Registering a name that already exists keeps the stored collection and only replaces
 * its texture, so callers must use the collection that is returned. The static constructor sets up
 * IDLookup<GameScene> to look scenes up by name and to save them individually.
 */
using System.Collections.Generic;
using System.Linq;
using XmlDB;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace XNAGameEngine
{
    public class GameScene : IDNameObject
    {
        #region EditableObjectCollections
        private List<EditableObjectCollection> editableObjectCollections =
            new List<EditableObjectCollection>();
        public List<EditableObjectCollection> EditableObjectCollections
        {
            get { return editableObjectCollections; }
            set { editableObjectCollections = value; }
        }
        #endregion

        #region camera
        private const float cameraMoveSpeed = 0.2f;
        #endregion

        #region editing
        private bool editing = false;
        #endregion

        static GameScene()
        {
            IDLookup<GameScene>.Lookup.DoNameLookup = true;
            IDLookup<GameScene>.Lookup.SaveIndividually = true;
        }

        /// <summary>
        /// A linear search on the exact name that returns the first match. It returns null when
        /// nothing matches, which the register method below takes as a new name.
        /// </summary>
        public EditableObjectCollection GetObjectCollection(string name)
        {
            foreach (EditableObjectCollection editableObjectCollection in editableObjectCollections)
            {
                if (editableObjectCollection.Name == name)
                {
                    return editableObjectCollection;
                }
            }
            return null;
        }

        public IObjectCollection RegisterEditableObjectCollection(string name,
            string menuTextureName, IObjectCollection objectCollection)
        {
            // Loads the texture through the engine's content manager under the Textures folder, so
            // "Button" is loaded as "Textures\Button".
            return RegisterEditableObjectCollection(name,
                GameEngine.Engine.Content.Load<Texture2D>("Textures\\" + menuTextureName),
                objectCollection);
        }

        /// <returns>
        /// The object collection already defined for this scene
        /// </returns>
        public IObjectCollection RegisterEditableObjectCollection(string name,
            Texture2D menuTexture, IObjectCollection objectCollection)
        {
            // When the name is already registered, the passed collection is dropped and the stored
            // one is used and returned instead.
            EditableObjectCollection existingCollection = GetObjectCollection(name);
            if (existingCollection != null)
            {
                existingCollection.MenuTexture = menuTexture;
                objectCollection = existingCollection.ObjectCollection;
            }
            else
            {
                editableObjectCollections.Add(
                    new EditableObjectCollection()
                    {
                        Name = name,
                        MenuTexture = menuTexture,
                        ObjectCollection = objectCollection
                    }
                );
            }
            // Init runs on both paths, so a collection that is registered again is initialized
            // again. The argument is the inverse of the editing flag.
            objectCollection.Init(!editing);

            return objectCollection;
        }

        public override void Save()
        {
            base.Save();
        }

        public virtual void Initialize()
        {
        }

        public void ShutDown()
        {
            foreach (EditableObjectCollection editableObjectCollection in editableObjectCollections)
            {
                // Unloads every collection but keeps them all in the list.
                editableObjectCollection.ObjectCollection.Unload();
            }
        }

        /// <summary>
        /// Adds all drawable objects to the given scene for drawing
        /// </summary>
        public void AddDrawablesToScene(Scene scene)
        {
            foreach (EditableObjectCollection editableObjectCollection in editableObjectCollections)
            {
                // Each collection adds its own objects to the Scene passed in.
                editableObjectCollection.ObjectCollection.AddObjectsToScene(scene);
            }
        }

        public void DrawSprites(SpriteBatch spriteBatch)
        {
        }

        public void Update(float msElapsed)
        {
            foreach (EditableObjectCollection editableObjectCollection in editableObjectCollections)
            {
                // Collections that report no need for updates are skipped.
                if (editableObjectCollection.ObjectCollection.ObjectsNeedUpdate)
                {
                    editableObjectCollection.ObjectCollection.Update(msElapsed);
                }
            }
        }
    }
}
