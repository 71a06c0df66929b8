// Stand-in for XNA Framework 3.1: GuideAlreadyVisibleException (the stand-in never throws it,
// since the Guide is never visible).
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
	public class GuideAlreadyVisibleException : Exception
	{
	}
}
