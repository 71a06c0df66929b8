/*
 * Draws a polygon as a line outline at a fixed height and hands it to the engine scene. Placement
 * comes from an I2DPositionable, which can be shared or created here, so Position, Rotation and
 * GetWorldMatrix all read or write that source. The constructor builds the line strip and declares
 * a drawing style. The scene registration methods file the object under that style, and Draw
 * forwards to the line strip.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
    /// <summary>
    /// An outlined polygon.
    /// </summary>
    public class OutlinedPolygon : IDrawableObject
    {
        private bool isActive;
        private LineStrip2D lineMesh;
        private I2DPositionable positionSource;
        private DrawingStyle drawingStyle;
        private float height;

        public OutlinedPolygon(Vector2[] vertices, float height, Color color)
            : this(vertices, height, color, null)
        {
        }

        /// <summary>
        /// The outline height is baseHeight plus the model's height offset and extrusion, which
        /// puts it at the top of an extruded model. For example, base 1, offset 0.5 and extrusion 2
        /// give 3.5. The color is always white on this path.
        /// </summary>
        public OutlinedPolygon(VectorModel model, float baseHeight, I2DPositionable positionSource)
            : this(model.GetVertexArray(), baseHeight + model.RenderParameters.HeightOffset + model.RenderParameters.Extrusion, Color.White, positionSource)
        {
        }

        public OutlinedPolygon(Vector2[] vertices, float height, Color color, I2DPositionable positionSource)
        {
            this.height = height;
            lineMesh = new LineStrip2D(vertices, height, color);
            // With no external source the polygon owns a fresh ObjectPosition2D, so the position
            // members and GetWorldMatrix always have a target.
            if (positionSource == null)
            {
                this.positionSource = new ObjectPosition2D();
            }
            else
            {
                this.positionSource = positionSource;
            }
            // The style is declared with the construction height and no texture name. AddToScene
            // and RemoveFromScene must use this same style to find the object.
            drawingStyle = GameEngine.Engine.Scene.DeclareDrawingStyle(EVertexType.VertexPositionColor, null, height);
        }

        #region IDrawableObject Members

        public bool IsActive
        {
            get { return isActive; }
        }

        public DrawingStyle DrawingStyle 
        { 
            get{return drawingStyle;}
            set{drawingStyle = value;}
        }

        public Vector2 Position 
        { 
            get{return positionSource.Position;}
            set{positionSource.Position = value;}
        }

        public float Rotation 
        {
            get { return positionSource.Rotation; }
            set { positionSource.Rotation = value; }
        }

        public float Height
        {
            get { return height; }
            // Only the stored field changes here. lineMesh and drawingStyle keep the height given
            // at construction.
            set { height = value; }
        }

        public virtual void Init()
        {
        }

        public Matrix GetWorldMatrix()
        {
            return positionSource.GetWorldMatrix();
        }

        public void Activate()
        {
            // isActive starts false, so a new polygon reports inactive until Activate is called.
            isActive = true;
        }

        public void Deactivate()
        {
            isActive = false;
        }

        public virtual void AddDrawablesToScene(Scene scene)
        {
            AddToScene(scene);
        }

        public void AddToScene(Scene scene)
        {
            scene.AddObject(drawingStyle, this);
        }

        public void RemoveFromScene(Scene scene)
        {
            scene.RemoveObject(drawingStyle, this);
        }

        public void Draw()
        {
            lineMesh.Draw();
        }

        public virtual void Update(float msElapsed)
        {
        }

        #endregion
    }
}
