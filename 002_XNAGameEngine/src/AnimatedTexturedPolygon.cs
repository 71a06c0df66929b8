/*
 * Adds animation state to a textured polygon: the current animation's name, a playback position
 * and a speed multiplier that starts at 1. The class only stores these values for IAnimatedObject,
 * and construction is handed on to TexturedPolygon.
 */
using XNAGameEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace XNAGameEngine
{
    public class AnimatedTexturedPolygon : TexturedPolygon, IAnimatedObject
    {
        /// <summary>
        /// Null until an animation is assigned.
        /// </summary>
        private string animation = null;
        private float animationPos = 0;

        public string Animation
        {
            get { return animation; }
            set { animation = value; }
        }

        public float AnimationSpeed
        {
            get { return animationSpeed; }
            set { animationSpeed = value; }
        }

        public float AnimationPos
        {
            get { return animationPos; }
            set { animationPos = value; }
        }

        protected float animationSpeed = 1.0f;

        public AnimatedTexturedPolygon(SceneModel model, float baseHeight, I2DPositionable positionSource)
            : base(model, baseHeight, positionSource)
        {
        }
    }
}
