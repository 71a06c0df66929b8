/*
 * Lets a built-in avatar animation preset be driven through IAvatarAnimation, with the XNA
 * AvatarAnimation doing the work and each interface member forwarding to it. The members are
 * implemented explicitly, so they are reachable only through an IAvatarAnimation reference.
 * Through the class type, the base members are used directly.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace XNAGameEngine
{
    public class StockAvatarAnimation : AvatarAnimation, IAvatarAnimation
    {
        public StockAvatarAnimation(AvatarAnimationPreset preset) : base(preset) { }

        TimeSpan IAvatarAnimation.CurrentPosition { get { return base.CurrentPosition; } set { base.CurrentPosition = value; } }
        TimeSpan IAvatarAnimation.Length { get { return base.Length; } }
        System.Collections.ObjectModel.ReadOnlyCollection<Matrix> IAvatarAnimation.BoneTransforms { get { return base.BoneTransforms; } }
        AvatarExpression IAvatarAnimation.Expression { get { return base.Expression; } }

        void IAvatarAnimation.Update(TimeSpan timeStep, bool looping)
        {
            base.Update(timeStep, looping);
        }
    }
}
