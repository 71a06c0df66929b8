/*
 * Builds a triangle mesh from a 2D outline and uploads it to GPU buffers. The mesh has a top face
 * at height plus extrusion, an optional mirrored bottom face and optional vertical walls.
 * PolygonMesh fills vertex and index arrays in one Init pass: top face first, then bottom, then
 * one quad per outline edge. It then stores them in a vertex buffer and a 16- or 32-bit index
 * buffer, which Draw binds. TexturedPolygon sets the mesh fields from arguments or a SceneModel,
 * calls Init with the engine device, declares a scene drawing style, and takes its placement from
 * an I2DPositionable.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
    /// <summary>
    /// Defines a 3D polygon (with optional extrusion and textures), uploads the vertex and 
    /// index data to an XNA vertex buffer and index buffer for fast rendering at the desired location.
    /// </summary>
    public class PolygonMesh
    {
        /// <summary>
        /// These are outline points in the XY plane, one top vertex each. The bottom face and the
        /// walls add further copies of them.
        /// </summary>
        protected Vector2[] srcVertices;
        /// <summary>
        /// These optional triangle indices into srcVertices describe the top face. When the field
        /// is null, Init triangulates srcVertices instead.
        /// </summary>
        protected int[] srcIndices;

        protected Color color = Color.White;
        protected float height;
        /// <summary>
        /// height is the z of the bottom face and the lower wall edge, and extrusion is the wall
        /// height. Walls are built only when extrusion is above zero.
        /// </summary>
        protected float extrusion;
        protected bool drawBottom = false;
        /// <summary>
        /// Besides ordinary scales, 0 selects the unscaled top-face texture overload. The values -1
        /// and -2 select special wall mappings in Init.
        /// </summary>
        protected float textureScaleFactor;
        /// <summary>
        /// When set, this gives per-vertex colors for the top and bottom faces. Wall vertices
        /// always use color.
        /// </summary>
        protected GetColorDelegate getColor;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        /// <summary>
        /// Init first sets this to the outline vertex count and later to the total vertex count.
        /// </summary>
        private int numVertices;
        private int numPrimitives;

        /// <summary>
        /// This constructor leaves the buffers null. The fields must be set and Init called before
        /// Draw.
        /// </summary>
        public PolygonMesh()
        {
        }

        public PolygonMesh(Vector2[] srcVertices, float height,
            float textureScaleFactor, Color color, GraphicsDevice graphicsDevice)
        {
            this.srcVertices = srcVertices;
            this.height = height;
            this.textureScaleFactor = textureScaleFactor;
            this.color = color;
            Init(graphicsDevice);
        }

        public PolygonMesh(Vector2[] srcVertices, int[] srcIndices, float height,
            float textureScaleFactor, Color color, GraphicsDevice graphicsDevice)
        {
            this.srcVertices = srcVertices;
            this.srcIndices = srcIndices;
            this.height = height;
            this.textureScaleFactor = textureScaleFactor;
            this.color = color;
            Init(graphicsDevice);
        }

        public Vector2[] SrcVertices 
        { 
            get{return srcVertices;}
            set{srcVertices = value;}
        }

        public int[] SrcIndices 
        { 
            get{return srcIndices;}
            set{srcIndices = value;}
        }

        public float Height
        {
            get { return height; }
            set { height = value; }
        }

        public float Extrusion
        {
            get { return extrusion; }
            set { extrusion = value; }
        }

        public float TopHeight
        {
            // This is the z of the top face. For example, height 2 and extrusion 3 give 5.
            get { return height + extrusion; }
        }

        public bool DrawBottom
        {
            get { return drawBottom; }
            set { drawBottom = value; }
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

        /// <summary>
        /// The buffers capture every field at call time, so changing any property later has no
        /// visible effect until Init runs again.
        /// </summary>
        public void Init(GraphicsDevice graphicsDevice)
        {
            VertexPositionNormalColoredTexture[] verts;
            int[] idxs;
            int numTopIndices = 0;
            int numIndices = 0;
            // Without explicit indices the outline is triangulated here. Either way, the first
            // numTopIndices indices cover the top face.
            if (srcIndices == null)
            {
                Triangulator triangulator = new Triangulator(srcVertices);
                triangulator.Triangulate();
                List<int> triangleIndices = triangulator.GetTriangleIndices();
                numIndices = triangleIndices.Count;
                numTopIndices = numIndices;
                if (drawBottom)
                {
                    numIndices *= 2;
                }
                // Each outline edge becomes one wall quad of two triangles, hence six indices per
                // source vertex. With 6 top indices, 4 vertices, a bottom and walls, the total is
                // 6*2 + 4*6 = 36.
                if (extrusion > 0)
                {
                    numIndices += srcVertices.Length * 6;
                }
                idxs = new int[numIndices];
                triangleIndices.CopyTo(idxs);
            }
            else
            {
                numIndices = srcIndices.Length;
                numTopIndices = numIndices;
                if (drawBottom)
                {
                    numIndices *= 2;
                }
                if (extrusion > 0)
                {
                    numIndices += srcVertices.Length * 6;
                }
                idxs = new int[numIndices];
                srcIndices.CopyTo(idxs, 0);
            }
            numVertices = srcVertices.Length;
            // Vertex total for the same case: 4 top, 4 bottom and 4*4 wall vertices, giving 24.
            // The walls need their own vertices because their normals and texture coordinates
            // differ from the faces.
            int numAllVertices = numVertices;
            if (drawBottom)
            {
                numAllVertices *= 2;
            }
            if (extrusion > 0)
            {
                numAllVertices += srcVertices.Length * 4;
            }
            verts = new VertexPositionNormalColoredTexture[numAllVertices];
            int i = 0;
            int j;
            for (j = 0; j < numVertices; j++)
            {
                verts[i] = new VertexPositionNormalColoredTexture();
                // Top vertices sit at height + extrusion with an upward normal, and they occupy
                // slots 0 to numVertices - 1.
                verts[i].Position = new Vector3(srcVertices[j], height + extrusion);
                verts[i].Normal = new Vector3(0, 0, 1);
                if (getColor != null)
                {
                    getColor(ref srcVertices[j], out verts[i].Color);
                }
                else
                {
                    verts[i].Color = color;
                }
                i++;
            }
            // Only the top vertices get texture coordinates here. A factor of 0 falls back to the
            // unscaled overload.
            if (textureScaleFactor != 0)
            {
                Util.CalculateTextureCoordinates(srcVertices, verts, numVertices, textureScaleFactor);
            }
            else
            {
                Util.CalculateTextureCoordinates(srcVertices, verts, numVertices);
            }
            // Further indices are written after the top-face block.
            int idx = numTopIndices;

            if (drawBottom)
            {
                for (int k = 0; k < numVertices; k++)
                {
                    verts[i] = new VertexPositionNormalColoredTexture();
                    verts[i].Position = new Vector3(srcVertices[k], height);
                    verts[i].Normal = new Vector3(0, 0, -1);
                    // Slot i - numVertices is the top vertex for the same outline point, so the
                    // bottom repeats the top's texture mapping.
                    verts[i].TextureCoordinate = verts[i - numVertices].TextureCoordinate;
                    if (getColor != null)
                    {
                        getColor(ref srcVertices[k], out verts[i].Color);
                    }
                    else
                    {
                        verts[i].Color = color;
                    }
                    i++;
                }
                for (int k = 0; k < numTopIndices; k++)
                {
                    // This copies the top index list in reverse and offsets it into the bottom
                    // block. Top 0,1,2 with 4 vertices becomes 6,5,4, which flips each triangle's
                    // winding so the bottom faces down.
                    idxs[idx + k] = idxs[numTopIndices - (k + 1)] + numVertices;
                }
                idx += numTopIndices;
            }
            if (extrusion > 0)
            {
                float totalWidth = 0;
                float width = 0;
                // Mode -1 spreads the wall texture over the whole perimeter, so the perimeter,
                // including the closing edge, is summed first.
                if (textureScaleFactor == -1)
                {
                    for (int k = 0; k < srcVertices.Length - 1; k++)
                    {
                        totalWidth += Vector2.Distance(srcVertices[k], srcVertices[k + 1]);
                    }
                    totalWidth += Vector2.Distance(srcVertices[srcVertices.Length - 1], srcVertices[0]);
                }
                for (int k = 0; k < srcVertices.Length; k++)
                {
                    int l = k + 1;
                    // The last vertex pairs with vertex 0, which closes the outline.
                    if (l == srcVertices.Length)
                    {
                        l = 0;
                    }
                    Vector2 dir = Vector2.Subtract(srcVertices[l], srcVertices[k]);
                    dir.Normalize();
					// This normal is the edge direction turned a quarter turn clockwise in XY. An
					// edge along (1,0) gets normal (0,-1,0).
					Vector3 normal = new Vector3(dir.Y, -dir.X, 0);
                    float u0, u1, v1;
                    // With mode -1 on a unit square (perimeter 4), the first edge gets u from 0 to
                    // 0.5, so u runs 0..2 around the perimeter. Mode -2 maps each wall to 0..1.
                    // Otherwise u and v scale with world length: an edge of length 3 with factor
                    // 0.5 gives u1 = 1.5.
                    if (textureScaleFactor == -1)
                    {
                        float length = Vector2.Distance(srcVertices[k], srcVertices[l]);
                        u0 = width / totalWidth * 2;
                        u1 = (width + length) / totalWidth * 2;
                        v1 = 1;
                        width += length;
                    }
                    else if (textureScaleFactor == -2)
                    {
                        u0 = 0;
                        u1 = 1;
                        v1 = 1;
                    }
                    else
                    {
                        u0 = 0;
                        u1 = Vector2.Distance(srcVertices[k], srcVertices[l]) * textureScaleFactor;
                        v1 = extrusion * textureScaleFactor;
                    }
                    // Quad corners are i = top of k, i+1 = top of l, i+2 = bottom of l and i+3 =
                    // bottom of k, with v = 0 along the top edge.
                    verts[i] = new VertexPositionNormalColoredTexture();
                    verts[i].Position = new Vector3(srcVertices[k], height + extrusion);
                    verts[i].Normal = normal;
                    verts[i].TextureCoordinate = new Vector2(u0, 0);
                    verts[i].Color = color;
                    verts[i + 1] = new VertexPositionNormalColoredTexture();
                    verts[i + 1].Position = new Vector3(srcVertices[l], height + extrusion);
                    verts[i + 1].Normal = normal;
                    verts[i + 1].TextureCoordinate = new Vector2(u1, 0);
                    verts[i + 1].Color = color;
                    verts[i + 2] = new VertexPositionNormalColoredTexture();
                    verts[i + 2].Position = new Vector3(srcVertices[l], height);
                    verts[i + 2].Normal = normal;
                    verts[i + 2].TextureCoordinate = new Vector2(u1, v1);
                    verts[i + 2].Color = color;
                    verts[i + 3] = new VertexPositionNormalColoredTexture();
                    verts[i + 3].Position = new Vector3(srcVertices[k], height);
                    verts[i + 3].Normal = normal;
                    verts[i + 3].TextureCoordinate = new Vector2(u0, v1);
                    verts[i + 3].Color = color;
                    // The two triangles (i+2, i, i+1) and (i+2, i+3, i) cover the quad with the
                    // same winding.
                    idxs[idx++] = i + 2;
                    idxs[idx++] = i;
                    idxs[idx++] = i + 1;
                    idxs[idx++] = i + 2;
                    idxs[idx++] = i + 3;
                    idxs[idx++] = i;
                    i += 4;
                }
            }
            // numVertices now counts every vertex, bottom copies and walls included, because Draw
            // passes it as the vertex range.
            numVertices = i;
            // Every index slot allocated above is filled, so numIndices / 3 is the exact triangle
            // count.
            numPrimitives = numIndices / 3;
            // A second Init (a pooled polygon reused) releases the buffers of the first.
            if (vertexBuffer != null)
            {
                vertexBuffer.Dispose();
                indexBuffer.Dispose();
            }
            // Buffer sizes are in bytes, so each is the element count times the element size.
            vertexBuffer = new VertexBuffer(graphicsDevice, verts.Length * VertexPositionNormalColoredTexture.SizeInBytes,
                BufferUsage.WriteOnly);
            vertexBuffer.SetData(verts);
            // Below 65535 vertices every index fits in 16 bits, so each index is narrowed to half
            // the space. Larger meshes keep 32-bit indices.
            if (verts.Length < 65535)
            {
                short[] shortIndices = new short[idxs.Length];
				for (int k = 0; k < idxs.Length; k++)
				{
					shortIndices[k] = (short)idxs[k];
				}
				indexBuffer = new IndexBuffer(graphicsDevice, shortIndices.Length * 2, BufferUsage.WriteOnly, IndexElementSize.SixteenBits);
				indexBuffer.SetData(shortIndices);
            }
            else
            {
                indexBuffer = new IndexBuffer(graphicsDevice, idxs.Length * 4, BufferUsage.WriteOnly, IndexElementSize.ThirtyTwoBits);
                indexBuffer.SetData(idxs);
            }
        }

        /// <summary>
        /// This needs a prior Init, because it binds the buffers Init created.
        /// </summary>
        public void Draw(GraphicsDevice device)
        {
            device.Indices = indexBuffer;
            device.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormalColoredTexture.SizeInBytes);
            // The vertex range runs from 0 over numVertices, and numPrimitives triangles are drawn
            // from index 0.
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, numVertices, 0, numPrimitives);
        }
    }

    /// <summary>
    /// A textured polygon.
    /// </summary>
    public class TexturedPolygon : PolygonMesh, IDrawableObject, IPoolableObject, IInitializableFrom<ObjectPosition2D>, ISceneObject
    {
        /// <summary>
        /// isActive starts false until Activate is called.
        /// </summary>
        protected bool isActive;
        protected I2DPositionable positionSource;
        protected DrawingStyle drawingStyle;
        protected string textureName;
        protected Texture2D texture;
        protected Scene scene;
        protected ISceneObjectPool pool;

        /// <summary>
        /// Everything stays unset here. Init or InitializeFrom must run before the polygon is drawn
        /// or added to a scene.
        /// </summary>
        public TexturedPolygon()
        {
        }

        public TexturedPolygon(Vector2[] vertices, float height, Color color, string textureName = null, float textureScaleFactor = 1f)
            : this(vertices, height, color, textureName, textureScaleFactor, null)
        {
        }

        /// <summary>
        /// Here the model's extrusion stays separate from height, so TopHeight equals baseHeight
        /// plus the offset plus the extrusion, and the walls run down to baseHeight plus the
        /// offset.
        /// </summary>
        public TexturedPolygon(SceneModel model, float baseHeight, I2DPositionable positionSource)
        {
            this.srcVertices = model.GetVertexArray();
            this.color = model.RenderParameters.Color;
            this.height = baseHeight + model.RenderParameters.HeightOffset;
            this.extrusion = model.RenderParameters.Extrusion;
            this.drawBottom = model.RenderParameters.DrawBottom;
            this.textureName = model.RenderParameters.TextureName;
            this.texture = model.RenderParameters.Texture;
            this.textureScaleFactor = model.RenderParameters.TextureScaleFactor;
            this.positionSource = positionSource;
            Init();
        }

        public TexturedPolygon(Vector2[] vertices, float height, Color color, string textureName, float textureScaleFactor, I2DPositionable positionSource)
        {
            this.srcVertices = vertices;
            this.color = color;
            this.height = height;
            this.textureName = textureName;
            this.textureScaleFactor = textureScaleFactor;
            this.positionSource = positionSource;
            Init();
        }

        public bool IsActive
        {
            get { return isActive; }
        }

        public DrawingStyle DrawingStyle 
        { 
            get{return drawingStyle;}
            set{drawingStyle = value;}
        }

        public string TextureName
        {
            get { return textureName; }
            set { textureName = value; }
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

        public I2DPositionable PositionSource
        {
            get { return positionSource; }
            set { positionSource = value; }
        }

        public ISceneObjectPool Pool
        {
            get { return pool; }
            set { pool = value; }
        }

        public Scene Scene
        {
            get { return scene; }
            set { scene = value; }
        }

        /// <summary>
        /// Init builds the GPU mesh, supplies a default scene and position source when unset, and
        /// declares the drawing style that AddToScene uses.
        /// </summary>
        public void Init()
        {
            if (scene == null)
            {
                scene = GameEngine.Engine.Scene;
            }
            // The mesh is built with white vertex colors and the real color is restored
            // afterwards. The tint then reaches rendering through the drawing style arguments
            // instead of being stored in the vertices. getColor, when set, still colors the faces.
            Color tempColor = color;
            color = Color.White;
            Init(GameEngine.Engine.GraphicsDevice);
            color = tempColor;
            if (positionSource == null)
            {
                positionSource = new ObjectPosition2D();
            }
            // A fully opaque color uses the plain vertex type. Any alpha below 255 picks the Alpha
            // vertex type instead.
            if (color.A == 255)
            {
                // A loaded Texture2D object selects the overload that takes it. Otherwise only the
                // texture name is passed.
                if (texture != null)
                {
                    drawingStyle = scene.DeclareDrawingStyle(EVertexType.VertexPositionNormalColoredTexture, textureName, texture,
                        color, TopHeight);
                }
                else
                {
                    drawingStyle = scene.DeclareDrawingStyle(EVertexType.VertexPositionNormalColoredTexture, textureName,
                        color, TopHeight);
                }
            }
            else
            {
                if (texture != null)
                {
                    drawingStyle = scene.DeclareDrawingStyle(EVertexType.VertexPositionNormalColoredTextureAlpha, textureName,
                        texture, color, TopHeight);
                }
                else
                {
                    drawingStyle = scene.DeclareDrawingStyle(EVertexType.VertexPositionNormalColoredTextureAlpha,
                        textureName, color, TopHeight);
                }
            }
        }

        /// <summary>
        /// InitializeFrom rebuilds the mesh and style, then copies position and rotation into
        /// positionSource. It does not adopt pos itself as the source.
        /// </summary>
        public virtual void InitializeFrom(ObjectPosition2D pos)
        {
            Init();
            positionSource.Position = pos.Position;
            positionSource.Rotation = pos.Rotation;
            // This back-links the position record to this polygon.
            pos.SceneObject = this;
        }

        public virtual Matrix GetWorldMatrix()
        {
            return positionSource.GetWorldMatrix();
        }

        public virtual void Activate()
        {
            isActive = true;
        }

        public virtual void Deactivate()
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
            // Draw always uses the engine's graphics device.
            Draw(GameEngine.Engine.GraphicsDevice);
        }

        public virtual void Update(float msElapsed)
        {
        }
    }
}
