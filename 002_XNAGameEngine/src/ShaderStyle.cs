/*
 * Owns one BasicEffect and vertex declaration and draws every object of its DrawingStyles with
 * them, keeping the styles sorted by ascending Depth. InitializeDrawPass must run before
 * DrawObjects to set view, projection and an optional extra world transform. DrawObjects then runs
 * each effect pass over all styles. Styles with a static texture provider bind their texture once
 * and let objects override alpha; other providers are asked for a texture per object.
 */
namespace XNAGameEngine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Storage;

    public class ShaderStyle
    {
        private EVertexType vertexType;

        public EVertexType VertexType
        {
            get { return this.vertexType; }
            set { this.vertexType = value; }
        }

        private VertexDeclaration vertexDeclaration;

        public VertexDeclaration VertexDeclaration
        {
            get { return this.vertexDeclaration; }
            set { this.vertexDeclaration = value; }
        }

        private BasicEffect shaderEffect;

        public BasicEffect ShaderEffect
        {
            get { return this.shaderEffect; }
            set { this.shaderEffect = value; }
        }

        private List<DrawingStyle> drawingStyles = new List<DrawingStyle>();

        public List<DrawingStyle> DrawingStyles
        {
            get { return this.drawingStyles; }
        }

        public void AddDrawingStyle(DrawingStyle style)
        {
            int counter;
            // Linear scan for the first style strictly deeper than the new one. Equal depths stop
            // later, so ties keep insertion order.
            for (counter = 0; counter < this.drawingStyles.Count; counter++)
            {
                if (this.drawingStyles[counter].Depth > style.Depth)
                    break;
            }

            // No deeper style was found, so the style is appended at the end.
            if (counter == this.drawingStyles.Count)
            {
                this.drawingStyles.Insert(counter, style);
            }
            else
            {
                // The new style goes just before the first deeper style. For depths 1, 3, 5 and a
                // new depth 2, the order becomes 1, 2, 3, 5.
                this.drawingStyles.Insert(counter, style);
            }
        }

        /// <summary>
        /// Identity by default; a non-identity value is multiplied onto each object's own matrix.
        /// </summary>
        private Matrix worldTransform = Matrix.Identity;

        public void InitializeDrawPass(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Matrix worldTransform)
        {
            this.worldTransform = worldTransform;
            this.shaderEffect.View = viewMatrix;
            this.shaderEffect.Projection = projectionMatrix;
        }


        public void DrawObjects()
        {
            // Checked once per call, so the identity case skips a matrix multiply for each object.
            bool needToTransform = this.worldTransform != Matrix.Identity;
                
            GameEngine.Engine.GraphicsDevice.VertexDeclaration = this.vertexDeclaration;

            shaderEffect.Begin();
            // Each pass redraws all styles, so an effect with two passes draws every object twice.
            for (int j = 0; j < shaderEffect.CurrentTechnique.Passes.Count; j++)
            {
                shaderEffect.CurrentTechnique.Passes[j].Begin();
                
                foreach (DrawingStyle drawingStyle in drawingStyles)
                {
                    if (drawingStyle.TextureProvider.IsStatic)
                    {
                        // Static providers ignore the argument, so null is passed and the texture
                        // is bound once for the whole style.
                        Texture2D tex = drawingStyle.TextureProvider.GetTexture(null);
                        // A null texture turns texturing off, and objects are drawn with the base
                        // color only.
                        if (tex != null)
                        {
                            shaderEffect.Texture = tex;
                            shaderEffect.TextureEnabled = true;
                        }
                        else
                            shaderEffect.TextureEnabled = false;

                        shaderEffect.DiffuseColor = drawingStyle.BaseColor;

                        foreach (IDrawableObject drawableObject in drawingStyle.Objects)
                        {
                            if (needToTransform)
                                shaderEffect.World = drawableObject.GetWorldMatrix() * this.worldTransform;
                            else
                                shaderEffect.World = drawableObject.GetWorldMatrix();

                            // Per-object alpha applies only in this static branch; animated styles
                            // always use the style's alpha.
                            if (drawableObject is IAlphaProvider)
                                shaderEffect.Alpha = ((IAlphaProvider)drawableObject).Alpha;
                            else
                                shaderEffect.Alpha = drawingStyle.Alpha;

                            // Parameter changes made inside an active pass reach the device only
                            // after CommitChanges, so it must precede Draw.
                            shaderEffect.CommitChanges();
                            drawableObject.Draw();
                        }
                    }
                    else
                    {
                        shaderEffect.DiffuseColor = drawingStyle.BaseColor;

                        shaderEffect.Alpha = drawingStyle.Alpha;

                        foreach (IDrawableObject drawableObject in drawingStyle.Objects)
                        {
                            // Called once per object per pass. With AnimatedTextureProvider this
                            // also advances the object's animation, so extra passes or repeated
                            // draws speed it up.
                            Texture2D tex = drawingStyle.TextureProvider.GetTexture(drawableObject);

                            if (tex != null)
                            {
                                shaderEffect.Texture = tex;
                                shaderEffect.TextureEnabled = true;
                            }
                            else
                                shaderEffect.TextureEnabled = false;

                            if (needToTransform)
                                shaderEffect.World = drawableObject.GetWorldMatrix() * this.worldTransform;
                            else
                                shaderEffect.World = drawableObject.GetWorldMatrix();

                            shaderEffect.CommitChanges();
                            drawableObject.Draw();
                        }
                    }
                }
                shaderEffect.CurrentTechnique.Passes[j].End();
            }
            shaderEffect.End();
        }
    }
}
