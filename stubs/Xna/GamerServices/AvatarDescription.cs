// Stand-in for XNA Framework 3.1: AvatarDescription. CreateRandom gives a valid description of a
// random avatar of plausible height; there is no real avatar data behind it.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
	public class AvatarDescription
	{
		private static readonly Random random = new Random();
		private readonly float height;

		private AvatarDescription(float height)
		{
			this.height = height;
		}

		public static AvatarDescription CreateRandom()
		{
			float height;
			lock (random)
			{
				height = 1.6f + (float)random.NextDouble() * 0.3f;
			}
			return new AvatarDescription(height);
		}

		// Height of the avatar in metres.
		public float Height
		{
			get { return height; }
		}
	}
}
