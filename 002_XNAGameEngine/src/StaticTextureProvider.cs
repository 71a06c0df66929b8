/*
 * Hands out one fixed texture for every request, ignoring the object passed in. It reports
 * IsStatic as true, so ShaderStyle binds the texture once per style and lets objects set their own
 * alpha.
 */
namespace XNAGameEngine
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Storage;

    public class StaticTextureProvider : ITextureProvider
    {
        private Texture2D texture;

        public bool IsStatic
        {
            get { return true; }
        }

        public StaticTextureProvider(Texture2D texture)
        {
            this.texture = texture;
        }

        public StaticTextureProvider(string textureName)
        {
            // A null or empty name leaves the texture null, which ShaderStyle draws as untextured.
            if (!string.IsNullOrEmpty(textureName))
                this.texture = GameEngine.Engine.Content.Load<Texture2D>("Textures\\" + textureName);
        }

        public Texture2D GetTexture(object obj)
        {
            return texture;
        }
    }
}
