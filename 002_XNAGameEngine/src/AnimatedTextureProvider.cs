/*
 * Loads a fixed sequence of textures and hands out one per draw request, stepping each animated
 * object through either the whole sequence or a named list of frame indices. GetTexture both reads
 * and advances the object's AnimationPos, so every call moves that object's animation forward.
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

    public class AnimatedTextureProvider : ITextureProvider
    {
        private Texture2D[] textures;

        public bool IsStatic
        {
            get { return false; }
        }

        private Dictionary<string, int[]> animations = new Dictionary<string, int[]>();

        public AnimatedTextureProvider(string[] textureNames)
        {
            this.textures = new Texture2D[textureNames.Length];
            int counter = 0;
            foreach (string name in textureNames)
            {
                // Textures are loaded in argument order, and that order defines the frame indices
                // that AddAnimation frame lists refer to.
                this.textures[counter] = GameEngine.Engine.Content.Load<Texture2D>("Textures\\" + name);
                counter++;
            }
        }

        public void AddAnimation(string name, int[] frames)
        {
            this.animations[name] = frames;
        }

        public Texture2D GetTexture(object obj)
        {
            IAnimatedObject animatedObject = (IAnimatedObject)obj;

            // At speed 1 the position grows by about 0.2 per call, so the truncated frame index
            // changes roughly every fifth call.
            animatedObject.AnimationPos += 0.2f * animatedObject.AnimationSpeed;

            if (animatedObject.Animation == null)
                return textures[(int) animatedObject.AnimationPos % textures.Length];

            // The dictionary indexer throws KeyNotFoundException if the object's Animation name
            // was never registered with AddAnimation.
            int[] framesForAnimation = this.animations[animatedObject.Animation];
            // With frames {3, 7} and AnimationPos 2.4, the index is 2 % 2 = 0, which selects
            // texture 3.
            return textures[framesForAnimation[((int)animatedObject.AnimationPos % framesForAnimation.Length)]];
        }
    }
}
