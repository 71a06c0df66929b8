/*
 * Static helpers for clamping and blending between two values. The Interpolate methods take the
 * blend fraction as step pos of max: one eases linearly, the other with an exponential ease-out.
 */
using System;
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
	public class MathUtil
	{
		public static float Interpolate(float val1, float val2, int pos, int max)
		{
			float norm = (float)pos / max;

			return val1 + norm * (val2 - val1);
		}

		public static float InterpolateExp(float val1, float val2, int pos, int max)
		{
			// norm is 1 - e^(-5·pos/max). Halfway through it is about 0.918, and at pos = max it
			// is about 0.993, so the result stops just short of val2.
			float norm = 1 - (float)Math.Pow(Math.E, -5 * ((double)pos / max));

			return val1 + norm * (val2 - val1);
		}

		public static float Clamp(float val, float min, float max)
		{
			if(val < min) return min;
			if(val > max) return max;

			return val;
		}

		public static double Clamp(double val, double min, double max)
		{
			if(val < min) return min;
			if(val > max) return max;

			return val;
		}

		public static double Lerp(double val1, double val2, double lerp)
		{
			return val1 + lerp * (val2 - val1);
		}

		public static float Lerp(float val1, float val2, float lerp)
		{
			return val1 + lerp * (val2 - val1);
		}
	}
}
