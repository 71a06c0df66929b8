// Stand-in for XNA Framework 3.1: AvatarAnimation, a preset animation. Update moves
// CurrentPosition on and wraps it at Length when looping (stops at Length otherwise);
// BoneTransforms is one identity matrix per avatar bone; Expression is neutral.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
	public class AvatarAnimation : IDisposable
	{
		private readonly AvatarAnimationPreset preset;
		private readonly TimeSpan length;
		private readonly ReadOnlyCollection<Matrix> boneTransforms;
		private TimeSpan currentPosition;

		public AvatarAnimation(AvatarAnimationPreset animationPreset)
		{
			preset = animationPreset;
			length = TimeSpan.FromSeconds(PresetSeconds(animationPreset));
			Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];
			for (int i = 0; i < bones.Length; i++)
				bones[i] = Matrix.Identity;
			boneTransforms = new ReadOnlyCollection<Matrix>(bones);
		}

		public TimeSpan Length
		{
			get { return length; }
		}

		public TimeSpan CurrentPosition
		{
			get { return currentPosition; }
			set
			{
				if (value < TimeSpan.Zero)
					value = TimeSpan.Zero;
				if (value > length)
					value = length;
				currentPosition = value;
			}
		}

		public ReadOnlyCollection<Matrix> BoneTransforms
		{
			get { return boneTransforms; }
		}

		public AvatarExpression Expression
		{
			get { return new AvatarExpression(); }
		}

		public void Update(TimeSpan elapsedAnimationTime, bool loop)
		{
			TimeSpan position = currentPosition + elapsedAnimationTime;
			if (loop)
			{
				long lengthTicks = length.Ticks;
				long ticks = position.Ticks % lengthTicks;
				if (ticks < 0)
					ticks += lengthTicks;
				currentPosition = TimeSpan.FromTicks(ticks);
			}
			else
			{
				CurrentPosition = position;
			}
		}

		public void Dispose()
		{
		}

		// A plausible length per preset, in seconds.
		private static double PresetSeconds(AvatarAnimationPreset preset)
		{
			switch (preset)
			{
				case AvatarAnimationPreset.Wave: return 2.5;
				case AvatarAnimationPreset.Clap: return 2.0;
				case AvatarAnimationPreset.Celebrate: return 3.0;
				case AvatarAnimationPreset.DancingGentle: return 8.0;
				default: return 4.0;
			}
		}
	}
}
