/*
 * Builds and draws a flat triangle strip at a fixed z height. TriangleStripMesh turns a 2D vertex
 * list into a vertex buffer, with an upward normal on each vertex, a color from a delegate or one
 * fixed color, and texture coordinates. It then draws the buffer as a strip. TriangleStripPolygon
 * wraps the mesh as a scene object. It takes its position and world matrix from a position source
 * and declares a drawing style from the texture name, the height and whether the color is opaque.
 * It registers in the scene under that style. Its full constructor builds the buffer in the base
 * constructor, and Init then rebuilds it.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace XNAGameEngine
{
    public class TriangleStripMesh
    {
        /// <summary>
        /// Vertices are in strip order: vertices i, i+1 and i+2 form triangle i, so at least three
        /// are needed to draw anything.
        /// </summary>
        protected Vector2[] srcVertices;
        /// <summary>
        /// The z coordinate given to every vertex, and also passed to DeclareDrawingStyle.
        /// </summary>
        protected float height;
        /// <summary>
        /// Zero selects the Util overload that takes no scale factor.
        /// </summary>
        protected float textureScaleFactor;
        protected Color color = Color.White;

        // Optional delegate which determines the colors programatically
        protected GetColorDelegate getColor;

        private VertexBuffer vertexBuffer;
        /// <summary>
        /// Length of srcVertices as of the last Init. Draw uses this count, so replacing
        /// SrcVertices has no effect until Init runs again.
        /// </summary>
        private int numVertices;

        public Vector2[] SrcVertices
        {
            get { return srcVertices; }
            set { srcVertices = value; }
        }
        public float Height
        {
            get { return height; }
            set { height = value; }
        }
        public float TextureScaleFactor
        {
            get { return textureScaleFactor; }
            set { textureScaleFactor = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public GetColorDelegate GetColor
        {
            get { return getColor; }
            set { getColor = value; }
        }

        public TriangleStripMesh()
        {
        }

        public TriangleStripMesh(Vector2[] srcVertices, float height, float textureScaleFactor, Color color, GraphicsDevice graphicsDevice)
        {
            this.srcVertices = srcVertices;
            this.height = height;
            this.textureScaleFactor = textureScaleFactor;
            this.color = color;

            Init(graphicsDevice);
        }

        /// <summary>
        /// srcVertices must be set before this runs; a null array throws. Each call creates a new
        /// vertex buffer in place of the previous one, which it releases.
        /// </summary>
        public void Init(GraphicsDevice graphicsDevice)
        {
            numVertices = srcVertices.Length;
            VertexPositionNormalColoredTexture[] vertices = new VertexPositionNormalColoredTexture[numVertices];
            for (int i = 0; i < numVertices; i++)
            {
                vertices[i] = new VertexPositionNormalColoredTexture();
                vertices[i].Position = new Vector3(srcVertices[i], height);
                // Every normal points along +z, matching a flat polygon in the xy plane.
                vertices[i].Normal = new Vector3(0.0f, 0.0f, 1.0f);

                if (getColor != null)
                {
                    // The delegate receives each 2D source vertex by ref and writes the color
                    // straight into the vertex.
                    getColor(ref srcVertices[i], out vertices[i].Color);
                }
                else
                {
                    vertices[i].Color = color;
                }
            }

            // Runs after positions and colors are set. Subclasses can override it to compute
            // texture coordinates differently.
            CalculateTextureCoordinates(vertices);
            
            if (vertexBuffer != null)
                vertexBuffer.Dispose();
            // The size is the vertex count times the vertex struct size. WriteOnly means the data
            // is set here and not read back.
            vertexBuffer = new VertexBuffer(graphicsDevice, vertices.Length * VertexPositionNormalColoredTexture.SizeInBytes, BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertices);
        }

        protected virtual void CalculateTextureCoordinates(VertexPositionNormalColoredTexture[] vertices)
        {
            if (textureScaleFactor != 0)
            {
                Util.CalculateTextureCoordinates(srcVertices, vertices, numVertices, textureScaleFactor);
            }
            else
            {
                Util.CalculateTextureCoordinates(srcVertices, vertices, numVertices);
            }
        }

        public void Draw(GraphicsDevice device)
        {
            device.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormalColoredTexture.SizeInBytes);
            // A strip of n vertices yields n - 2 triangles, so 6 vertices draw 4. The stream
            // source is set again on every call.
            device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, numVertices - 2);
        }
    }

    public class TriangleStripPolygon : TriangleStripMesh, IDrawableObject
    {
        private bool isActive;
        private I2DPositionable positionSource;

        private DrawingStyle drawingStyle;
        private string textureName;

        private Scene scene;

        public bool IsActive
        {
            get { return isActive; }
        }
        
        public string TextureName
        {
            get { return textureName; }
            set { textureName = value; }
        }

        public DrawingStyle DrawingStyle
        {
            get { return drawingStyle; }
            set { drawingStyle = value; }
        }

        public Vector2 Position
        {
            // Position and rotation live in the position source. After the parameterless
            // constructor that source is null until Init creates one.
            get { return positionSource.Position; }
            set { positionSource.Position = value; }
        }
        public float Rotation
        {
            get { return positionSource.Rotation; }
            set { positionSource.Rotation = value; }
        }

        public Scene Scene
        {
            get { return scene; }
            set { scene = value; }
        }

        public Matrix GetWorldMatrix()
        {
            return positionSource.GetWorldMatrix();
        }

        public TriangleStripPolygon()
        {
        }

        public TriangleStripPolygon(Vector2[] vertices, float height, Color color, string textureName, float textureScaleFactor)
            : this(vertices, height, color, textureName, textureScaleFactor, null)
        {
        }

        /// <summary>
        /// Reassigns the fields the base constructor already set, adds the texture name and
        /// position source, then runs Init.
        /// </summary>
        public TriangleStripPolygon(Vector2[] vertices, float height, Color color, string textureName, float textureScaleFactor, I2DPositionable positionSource)
            : base(vertices, height, textureScaleFactor, color, GameEngine.Engine.GraphicsDevice)
        {
            this.srcVertices = vertices;
            this.height = height;
            this.color = color;
            this.textureName = textureName;
            this.textureScaleFactor = textureScaleFactor;
            this.positionSource = positionSource;

            Init();
        }

        /// <summary>
        /// Must run before the polygon is added to a scene or drawn. It creates a default
        /// ObjectPosition2D when none was given and falls back to the engine's current scene.
        /// </summary>
        public void Init()
        {
            Init(GameEngine.Engine.GraphicsDevice);

            if (positionSource == null)
            {
                positionSource = new ObjectPosition2D();
            }

            if (scene == null)
            {
                scene = GameEngine.Engine.Scene;
            }

            // Only the fixed color's alpha picks the style, even when a color delegate is set.
            // Alpha 255 gets the opaque style, and a lower value such as 128 gets
            // VertexPositionNormalColoredTextureAlpha.
            if (color.A == 255)
                drawingStyle = scene.DeclareDrawingStyle(EVertexType.VertexPositionNormalColoredTexture, textureName, height);
            else
                drawingStyle = scene.DeclareDrawingStyle(EVertexType.VertexPositionNormalColoredTextureAlpha, textureName, height);
        }

        public void Activate()
        {
            isActive = true;
        }
        public void Deactivate()
        {
            isActive = false;
        }

        /// <summary>
        /// ObjectCollection.AddObjectsToScene calls this virtual method, so subclasses can add more
        /// drawables here.
        /// </summary>
        public virtual void AddDrawablesToScene(Scene scene)
        {
            AddToScene(scene);
        }

        public void AddToScene(Scene scene)
        {
            // Uses the style declared in Init, so Init must have run. The same style is needed to
            // remove the polygon again.
            scene.AddObject(drawingStyle, this);
        }
        public void RemoveFromScene(Scene scene)
        {
            scene.RemoveObject(drawingStyle, this);
        }

        public void Draw()
        {
            // Draws with the engine's global device rather than a device passed in.
            Draw(GameEngine.Engine.GraphicsDevice);
        }

        public virtual void Update(float msElapsed)
        {
        }
    }
}
