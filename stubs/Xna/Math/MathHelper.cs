// Stand-in for XNA Framework 3.1: MathHelper (real math, written from the game's calls).
using System;

namespace Microsoft.Xna.Framework
{
	public static class MathHelper
	{
		public const float Pi = (float)Math.PI;
		public const float TwoPi = (float)(Math.PI * 2.0);
		public const float PiOver2 = (float)(Math.PI / 2.0);
		public const float PiOver4 = (float)(Math.PI / 4.0);

		public static float ToRadians(float degrees)
		{
			return (float)(degrees * (Math.PI / 180.0));
		}
	}
}
