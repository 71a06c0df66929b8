/*
 * Groups drawable objects that share one texture source, base color, alpha and depth, so a
 * ShaderStyle can set those effect parameters once and then draw every member. Depth decides where
 * the style sits in a ShaderStyle's list.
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

    public class DrawingStyle
    {

        private EVertexType vertexType;

        public EVertexType VertexType
        {
            get { return this.vertexType; }
            set { this.vertexType = value; }
        }

        /// <summary>
        /// Must be set before drawing: ShaderStyle.DrawObjects reads IsStatic from it for every
        /// style and chooses per-style or per-object texturing from it.
        /// </summary>
        private ITextureProvider textureProvider;

        public ITextureProvider TextureProvider
        {
            get { return textureProvider; }
            set { textureProvider = value; }
        }

        private string textureName;

        public string TextureName
        {
            get { return textureName; }
            set { textureName = value; }
        }

        /// <summary>
        /// All ones means white, so the texture is not tinted unless this is changed.
        /// </summary>
        private Vector3 baseColor = Vector3.One;

        public Vector3 BaseColor
        {
            get { return this.baseColor; }
            set { this.baseColor = value; }
        }

        /// <summary>
        /// Defaults to opaque; for static providers an object implementing IAlphaProvider overrides
        /// it.
        /// </summary>
        private float alpha = 1.0f;

        public float Alpha
        {
            get { return this.alpha; }
            set { this.alpha = value; }
        }

        private float depth;

        public float Depth
        {
            get { return this.depth; }
            set { this.depth = value; }
        }

        /// <summary>
        /// The objects drawn with this style's parameters, in list order.
        /// </summary>
        private List<IDrawableObject> objects = new List<IDrawableObject>();

        public List<IDrawableObject> Objects
        {
            get { return this.objects; }
        }
    }
}
