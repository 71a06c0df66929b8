/*
 * Contract for an object with a settable animation name, animation position and animation speed.
 */
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
	public interface IAnimatedObject
	{
		string Animation { get; set; }
		float AnimationPos { get; set; }
		float AnimationSpeed { get; set; }
	}
}
