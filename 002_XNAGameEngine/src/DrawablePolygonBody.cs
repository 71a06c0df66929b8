/*
 * Couples a physics polygon body with the list of drawable polygons that render it, building both
 * from raw vertex arrays or scene models. Each Init overload first builds the physics body through
 * the base class, then appends textured, animated or outline drawables that get this body as their
 * owner. InitializeFrom lets a collection create the object with the parameterless constructor and
 * configure it afterwards from an initializer. AddDrawablesToScene and RemoveDrawablesFromScene
 * move the whole drawable list into or out of a Scene at once.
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

    public class DrawablePolygonBody : PolygonBody, ISceneObject, I2DPositionable, IInitializableFrom<ObjectPosition2D>, IInitializableFrom<VectorModelInitializer>, IPoolableObject
    {
        protected ISceneObjectPool pool;

        public bool IsVisible
        {
            get { return this.isVisible; }
            set { this.isVisible = value;}
        }

        /// <summary>
        /// Filled by the Init overloads and cleared only by InitializeFrom(VectorModelInitializer);
        /// any other repeated Init appends to what is already here.
        /// </summary>
        private List<IDrawableObject> drawables = new List<IDrawableObject>();

        public List<IDrawableObject> Drawables
        {
            get { return this.drawables; }
        }

        public ISceneObjectPool Pool
        {
            get { return pool; }
            set { pool = value; }
        }


        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        protected bool isVisible = true;

        public DrawablePolygonBody()
        {
        }

        public DrawablePolygonBody(CompositeModel model, float height, bool isStatic)
        {
            Init(model, height, isStatic);
        }

        public DrawablePolygonBody(VectorModel model, float height, bool isStatic)
        {
            Init(model, height, isStatic);
        }

        /// <summary>
        /// Outline-only body: no texture is built, and the same vertices serve for both collision
        /// and display.
        /// </summary>
        public DrawablePolygonBody(Vector2[] vertices, float height, Color outlineColor, bool isCollisionEnabled, bool isStatic)
        {
            Init(vertices, vertices, height, false, Color.White, null, 0, true, outlineColor, isCollisionEnabled, isStatic);
        }

        /// <summary>
        /// Textured body without an outline; collision and display share the vertices.
        /// </summary>
        public DrawablePolygonBody(Vector2[] vertices, float height, Color textureColor, string textureName, float textureScaleFactor, bool isCollisionEnabled, bool isStatic)
        {
            Init(vertices, vertices, height, true, textureColor, textureName, textureScaleFactor, false, Color.White, isCollisionEnabled, isStatic);
        }

        public DrawablePolygonBody(Vector2[] vertices, float height, Color textureColor, string textureName, float textureScaleFactor, bool isOutlined, Color outlineColor, bool isCollisionEnabled, bool isStatic)
        {
            Init(vertices, vertices, height, true, textureColor, textureName, textureScaleFactor, isOutlined, outlineColor, isCollisionEnabled, isStatic);
        }

        public DrawablePolygonBody(Vector2[] collisionVertices, Vector2[] displayVertices, float height, bool isTextured, Color textureColor, string textureName, float textureScaleFactor, bool isOutlined, Color outlineColor, bool isCollisionEnabled, bool isStatic)
        {
            Init(collisionVertices, displayVertices, height, isTextured, textureColor, textureName, textureScaleFactor, isOutlined, outlineColor, isCollisionEnabled, isStatic);
        }

        /// <summary>
        /// Hook run at the start of InitializeFrom(ObjectPosition2D). It is empty here, so
        /// physicsBody must already exist, from construction or an override, before the position is
        /// applied.
        /// </summary>
        public virtual void Init(){}

        public void Init(Vector2[] collisionVertices, Vector2[] displayVertices, float height, bool isTextured, Color textureColor, string textureName, float textureScaleFactor, bool isOutlined, Color outlineColor, bool isCollisionEnabled, bool isStatic)
        {
            // The base Init creates the physics body and optional collision shape before any
            // drawable is attached to this owner.
            Init(collisionVertices, isCollisionEnabled, isStatic);

            if (isTextured)
                this.drawables.Add(new TexturedPolygon(displayVertices, height, textureColor, textureName, textureScaleFactor, this));

            if (isOutlined)
                this.drawables.Add(new OutlinedPolygon(displayVertices, height + 0.01f, outlineColor, this));
        }

        public void Init(CompositeModel model, float height, bool isStatic)
        {
            // Physics fixtures are added for every collision-enabled component first; components
            // with IsVisible false still collide but get no drawable.
            Init(model, isStatic);

            foreach (SceneModel m in model.Components)
            {
                if (m.RenderParameters.IsVisible)
                {
                    // Animated components get a polygon that takes its texture per draw; the
                    // others get a plain textured polygon.
                    if (m.RenderParameters.IsAnimated)
                        drawables.Add(new AnimatedTexturedPolygon(m, height,this));
                    else
                        drawables.Add(new TexturedPolygon(m, height, this));
                }
            }
        }

        public void Init(SceneModel model, float height, bool isStatic)
        {
            Init(model, isStatic);

            if (model.RenderParameters.IsVisible)
            {
                if (model.RenderParameters.IsAnimated)
                    drawables.Add(new AnimatedTexturedPolygon(model, height, this));
                else
                    drawables.Add(new TexturedPolygon(model, height,this));
            }
        }

        public virtual void InitializeFrom(ObjectPosition2D pos)
        {
            // The hook runs first so the body exists before its position and rotation are written.
            Init();
            
            this.name = pos.Name;
            
            physicsBody.Position = pos.Position;

            physicsBody.Rotation = pos.Rotation;

            // Links the initializer back to this object, which is how
            // ListObjectCollection.RemoveObject later finds it.
            pos.SceneObject = this;
        }

        public virtual void InitializeFrom(VectorModelInitializer modelInitializer)
        {
            this.name = modelInitializer.Model.Name;

            // Clearing first keeps a reused object from accumulating the drawables of an earlier
            // initialization.
            this.drawables.Clear();

            // Always builds a static body, with its height taken from the model's HeightOffset.
            Init(modelInitializer.Model, modelInitializer.Model.RenderParameters.HeightOffset, true);
        }

        /// <summary>
        /// Each drawable registers itself with the scene; the body itself is not added.
        /// </summary>
        public virtual void AddDrawablesToScene(Scene scene)
        {
            foreach (IDrawableObject o in drawables)
            {
                o.AddToScene(scene);
            }
        }

        public virtual void RemoveDrawablesFromScene(Scene scene)
        {
            foreach (IDrawableObject o in drawables)
            {
                o.RemoveFromScene(scene);
            }
        }
    }
}
