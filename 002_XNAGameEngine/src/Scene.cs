/*
 * Groups drawables by shader style and drawing style so they are drawn in batches, with opaque
 * objects first. The constructor builds one ShaderStyle for each of three EVertexType values, each
 * with a vertex declaration and a BasicEffect. DeclareDrawingStyle creates a DrawingStyle, or
 * reuses one with the same settings, and files it under the matching ShaderStyle; AddObject then
 * puts objects into that style. Clear empties the objects and models but keeps the declared
 * styles.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
    /// <summary>
    /// A scene is a collection of objects/models
    /// to be drawn.
    /// 
    /// The intended usage is that a new scene is created each frame.
    /// This sounds inefficient, but it is necessary to sort take into
    /// account the special ordering of alpha-encoded objects.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Indexed by (int)EVertexType. The constructor fills slots 0 to 2, so a vertex type
        /// outside that range has no slot.
        /// </summary>
        private ShaderStyle[] shaderStyles;
        public ShaderStyle[] ShaderStyles
        {
            get { return shaderStyles; }
        }

        /// <summary>
        /// Keyed by a string built from the vertex type, texture name, colour and depth, so equal
        /// settings share one style.
        /// </summary>
        private Dictionary<string, DrawingStyle> drawingStyles = new Dictionary<string, DrawingStyle>();
        public Dictionary<string, DrawingStyle> DrawingStyles
        {
            get { return drawingStyles; }
        }

        private Dictionary<string, ISceneObject> namedObjects = new Dictionary<string, ISceneObject>();
        public Dictionary<string, ISceneObject> NamedObjects
        {
            get { return namedObjects; }
        }

        /// <summary>
        /// These are drawn only during the alpha pass.
        /// </summary>
        private List<IDrawableModel> models = new List<IDrawableModel>();

        public Scene()
        {
            // declare shared (i.e. read only) shader structures
            int vertexTypeCount = 3;
            shaderStyles = new ShaderStyle[vertexTypeCount];

            for (int i = 0; i < vertexTypeCount; i++)
            {
                shaderStyles[i] = new ShaderStyle();

                // Each slot gets its own BasicEffect, so settings made for one vertex type do not
                // affect the others.
                BasicEffect basicEffect = new BasicEffect(GameEngine.Engine.GraphicsDevice, null);

                shaderStyles[i].VertexType = (EVertexType)i;
                switch ((EVertexType)i)
                {
                    case EVertexType.VertexPositionColor:
                        shaderStyles[i].VertexDeclaration = new VertexDeclaration(GameEngine.Engine.GraphicsDevice, VertexPositionColor.VertexElements);
                        // A white diffuse colour leaves the vertex colours unchanged.
                        basicEffect.DiffuseColor = new Vector3(1,1,1);
                        basicEffect.VertexColorEnabled = true;
                        shaderStyles[i].ShaderEffect = basicEffect;
                        break;
                    case EVertexType.VertexPositionNormalColoredTexture:
                        shaderStyles[i].VertexDeclaration = new VertexDeclaration(GameEngine.Engine.GraphicsDevice, VertexPositionNormalColoredTexture.VertexElements);
                        basicEffect.Alpha = 1.0f;
                        GameEngine.Engine.SetupDirectionalLighting(basicEffect);
                        basicEffect.LightingEnabled = true;
                        basicEffect.VertexColorEnabled = true;
                        basicEffect.TextureEnabled = true;
                        shaderStyles[i].ShaderEffect = basicEffect;
                        break;
                    case EVertexType.VertexPositionNormalColoredTextureAlpha:
                        // Same declaration and effect settings as the opaque textured case. It
                        // differs only in being drawn in the alpha pass.
                        shaderStyles[i].VertexDeclaration = new VertexDeclaration(GameEngine.Engine.GraphicsDevice, VertexPositionNormalColoredTexture.VertexElements);

                        basicEffect.Alpha = 1.0f;
                        GameEngine.Engine.SetupDirectionalLighting(basicEffect);
                        basicEffect.LightingEnabled = true;
                        basicEffect.VertexColorEnabled = true;
                        basicEffect.TextureEnabled = true;
                        shaderStyles[i].ShaderEffect = basicEffect;
                        break;
                }
            }
        }

        public Scene(Scene oldScene) : this()
        {
            // Copies each declared style across under its old key and files it with this scene's
            // new ShaderStyles. Models are not copied.
            foreach (string key in oldScene.DrawingStyles.Keys)
            {
                DrawingStyle drawingStyle = oldScene.DrawingStyles[key];
                drawingStyles[key] = drawingStyle;
                shaderStyles[(int)drawingStyle.VertexType].AddDrawingStyle(drawingStyle);
            }
        }

        public DrawingStyle DeclareDrawingStyle(EVertexType vertexType, string textureName, Texture2D texture, Color color, float depth)
        {
            // Wraps a texture that is already loaded. textureName is used only for the key and
            // stored as the style's name.
            return DeclareDrawingStyle(vertexType, textureName, new StaticTextureProvider(texture), color, depth);
        }

        public DrawingStyle DeclareDrawingStyle(EVertexType vertexType, string textureName, float depth)
        {
            // Defaults the colour to white, so the style's Alpha becomes 1.
            return DeclareDrawingStyle(vertexType, textureName, Color.White, depth);
        }

        public DrawingStyle DeclareDrawingStyle(EVertexType vertexType, string textureName, Color color, float depth)
        {
            return DeclareDrawingStyle(vertexType, textureName, new StaticTextureProvider(textureName), color, depth);
        }

        public DrawingStyle DeclareDrawingStyle(EVertexType vertexType, string animationName, string[] textureNames, Color color, float depth)
        {
            // animationName takes the place of the texture name in the key.
            return DeclareDrawingStyle(vertexType, animationName, new AnimatedTextureProvider(textureNames), color, depth);
        }

        private DrawingStyle DeclareDrawingStyle(DrawingStyle style)
        {
            // Rebuilds a Color from BaseColor and Alpha so that an existing style produces the
            // same key again.
            return DeclareDrawingStyle(style.VertexType, style.TextureName, style.TextureProvider, new Color(new Vector4(style.BaseColor, style.Alpha)), style.Depth);
        }

        private DrawingStyle DeclareDrawingStyle(EVertexType vertexType, string textureName, ITextureProvider textureProvider, Color color, float depth)
        {
            // Each part is turned into text, so two calls match only when the type, name, colour
            // and depth all print the same. The texture provider is not in the key, so a later
            // call with a different provider gets the first style back.
            string key = vertexType + "-" + textureName + "-" + color + "-" + depth;
            if (drawingStyles.ContainsKey(key))
            {
                return drawingStyles[key];
            }

            DrawingStyle drawingStyle = new DrawingStyle();
            drawingStyle.VertexType = vertexType;
            drawingStyle.TextureProvider = textureProvider;
            drawingStyle.TextureName = textureName;
            // The colour is split: RGB becomes BaseColor, and the byte alpha is scaled to 0..1, so
            // A = 128 gives about 0.502.
            drawingStyle.BaseColor = color.ToVector3();
            drawingStyle.Alpha = color.A / 255.0f;
            drawingStyle.Depth = depth;
            drawingStyles[key] = drawingStyle;
            // Filing the style under the ShaderStyle for its vertex type is what puts its objects
            // into that type's draw pass.
            shaderStyles[(int)vertexType].AddDrawingStyle(drawingStyle);

            return drawingStyle;
        }

        public void AddObject(DrawingStyle drawingStyle, IDrawableObject obj)
        {
            // The style is expected to come from DeclareDrawingStyle so that it is filed under one
            // of this scene's ShaderStyles.
            drawingStyle.Objects.Add(obj);
        }

        public void RemoveObject(DrawingStyle drawingStyle, IDrawableObject obj)
        {
            drawingStyle.Objects.Remove(obj);
        }

        public void AddModel(IDrawableModel model)
        {
            models.Add(model);
        }

        public void Clear()
        {
            // Keeps the styles and empties only their object lists and the model list, so the
            // scene can be filled again.
            foreach (ShaderStyle shaderStyle in shaderStyles)
            {
                foreach (DrawingStyle drawingStyle in shaderStyle.DrawingStyles)
                {
                    drawingStyle.Objects.Clear();
                }
            }

            models.Clear();
        }

        /// <summary>
        /// Draws all the objects in this scene, disregarding alpha
        /// </summary>
        public void DrawObjects(ref Matrix viewMatrix, ref Matrix projectionMatrix)
        {
            // Draws the opaque pass first and then the alpha pass, using the identity as the world
            // transform.
            DrawObjects(ref viewMatrix, ref projectionMatrix, ref identity, false);
            DrawObjects(ref viewMatrix, ref projectionMatrix, ref identity, true);
        }

        /// <summary>
        /// Draws the objects in this scene, transformed with the given transformation matrix, disregarding alpha
        /// </summary>
        public void DrawObjects(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Matrix worldTransform)
        {
            DrawObjects(ref viewMatrix, ref projectionMatrix, ref worldTransform, false);
            DrawObjects(ref viewMatrix, ref projectionMatrix, ref worldTransform, true);
        }

        /// <summary>
        /// Draw only objects with or without the alpha channel (which gets a special treatment)
        /// </summary>
        public void DrawObjects(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Matrix worldTransform, bool drawAlpha)
        {
            GraphicsDevice device = GameEngine.Engine.GraphicsDevice;
            // Clears any vertex declaration left on the device before the passes below.
            device.VertexDeclaration = null;

            if (!drawAlpha)
            {
                // do it in two passes: first objects that have no alpha channel
                shaderStyles[(int)EVertexType.VertexPositionColor].InitializeDrawPass(ref viewMatrix, ref projectionMatrix, ref worldTransform);
                shaderStyles[(int)EVertexType.VertexPositionColor].DrawObjects();
                shaderStyles[(int)EVertexType.VertexPositionNormalColoredTexture].InitializeDrawPass(ref viewMatrix, ref projectionMatrix, ref worldTransform);
                shaderStyles[(int)EVertexType.VertexPositionNormalColoredTexture].DrawObjects();
            }
            else
            {
                // now, do it again, this time with all objects that have an alpha channel
                shaderStyles[(int)EVertexType.VertexPositionNormalColoredTextureAlpha].InitializeDrawPass(ref viewMatrix, ref projectionMatrix, ref worldTransform);
                shaderStyles[(int)EVertexType.VertexPositionNormalColoredTextureAlpha].DrawObjects();
            }

            // draw models
            if (drawAlpha)
            {
                foreach (IDrawableModel model in models)
                {
                    model.Draw(ref viewMatrix, ref projectionMatrix, ref worldTransform);
                }
            }
        }

        /// <summary>
        /// Kept in a static field so it can be passed by ref to the overloads above.
        /// </summary>
        static Matrix identity = Matrix.Identity;
    }
}
