/*
 * Picks an animation at random, with a chance proportional to its weight. The weights need not add
 * up to 1, because totProbability keeps their running sum.
 */
using System.Collections.Generic;

namespace XNAGameEngine
{
	public class AvatarIdleAnimation
	{
		public IAvatarAnimation Animation;
		public float Probability;
	}

	public class AvatarIdleAnimationSet
	{
		private List<AvatarIdleAnimation> idleAnimations = new List<AvatarIdleAnimation>();
		private float totProbability;
		
		public void AddAnimation(IAvatarAnimation animation, float probability)
		{
			idleAnimations.Add(new AvatarIdleAnimation { Animation = animation, Probability = probability });
			totProbability += probability;
		}
		
		public IAvatarAnimation GetAnimation()
		{
			// With weights 1 and 3 the total is 4 and rnd falls in [0, 4): below 1 picks the first
			// animation (25%), otherwise the second.
			float rnd = (float)GameEngine.Engine.Random.NextDouble() * totProbability;
			float sofar = 0;

			foreach(AvatarIdleAnimation animation in idleAnimations)
			{
				if(rnd < animation.Probability + sofar)
				return animation.Animation;

				sofar += animation.Probability;
			}

			// Reached when the set is empty, or when every weight is zero, since rnd is then 0 and
			// no 0 < 0 test passes.
			return null;
		}
	}
}
