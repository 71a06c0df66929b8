/*
 * Contract for objects that have a 2D position and a rotation, and that can produce a world
 * matrix.
 */
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
	public interface I2DPositionable
	{
		Vector2 Position { get; set; }
		float Rotation { get; set; }
		Matrix GetWorldMatrix();
	}
}
