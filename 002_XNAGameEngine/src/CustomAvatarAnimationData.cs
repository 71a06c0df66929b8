/*
 * Holds a custom avatar animation as content data: a name, a total length and a flat list of
 * keyframes, each giving one bone's transform at one time. The properties carry ContentSerializer
 * so the content pipeline can write and read them despite their private setters. The private
 * parameterless constructors give the serializer an empty instance to fill.
 */
#region Using Statements
using System;
using System.Collections.Generic;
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
    public class AvatarKeyFrame
    {
        #region Bone
        [ContentSerializer]
        public int Bone { get; private set; }
        #endregion

        #region Time
        [ContentSerializer]
        public TimeSpan Time { get; private set; }
        #endregion

        #region Transform
        [ContentSerializer]
        public Matrix Transform { get; private set; }
        #endregion

        #region AvatarKeyFrame
        private AvatarKeyFrame()
        {
           
        }

        /// <summary>
        /// Keyframe values are stored as given, with no range checks.
        /// </summary>
        public AvatarKeyFrame(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }
        #endregion
    }

    public class CustomAvatarAnimationData
    {
        #region Name
        [ContentSerializer]
        public string Name { get; private set; }
        #endregion

        #region Length
        [ContentSerializer]
        public TimeSpan Length { get; private set; }
        #endregion

        #region Keyframes
        [ContentSerializer]
        public List<AvatarKeyFrame> Keyframes { get; private set; }
        #endregion

        #region CustomAvatarAnimationData
        private CustomAvatarAnimationData()
        {

        }

        /// <summary>
        /// Rejects an empty name, a zero or negative length, and a null or empty keyframe list
        /// before storing anything. The list is kept by reference, so later changes to it show
        /// through Keyframes.
        /// </summary>
        public CustomAvatarAnimationData(string name, TimeSpan length, List<AvatarKeyFrame> keyframes)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            if (length <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException("length", "The length of the animation cannot be zero.");

            if (keyframes == null || keyframes.Count <= 0)
                throw new ArgumentNullException("keyframes");

            Name = name;
            Length = length;
            Keyframes = keyframes;
        }
        #endregion
    }
}
