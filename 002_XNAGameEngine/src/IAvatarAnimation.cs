using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.ObjectModel;

namespace XNAGameEngine
{
	/// <summary>
	/// An object which can play animations built with the XNA Common Avatar.
	/// </summary>
	public interface IAvatarAnimation
	{
		/// <summary>
		/// Playback position within the clip, measured as a TimeSpan so it is on the same scale as
		/// Length.
		/// </summary>
		TimeSpan CurrentPosition { get; set; }
		TimeSpan Length { get; }
		ReadOnlyCollection<Matrix> BoneTransforms { get; }
		AvatarExpression Expression { get; }

		/// <summary>
		/// Advances the clip by timeElapsed; loopPlay chooses whether playback wraps around when
		/// Length is reached instead of stopping.
		/// </summary>
		void Update(TimeSpan timeElapsed, bool loopPlay);
	}
}
