/*
 * Contract for objects that add themselves to a Scene, remove themselves from it, and draw. Each
 * one carries a DrawingStyle, a height and the same position, rotation and world-matrix members as
 * I2DPositionable, but it declares these itself instead of inheriting that interface.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
	public interface IDrawableObject
	{
		void AddToScene(Scene scene);
		void RemoveFromScene(Scene scene);
		void Draw();

		DrawingStyle DrawingStyle { get; set; }

		Vector2 Position { get; set; }
		float Rotation { get; set; }
		Matrix GetWorldMatrix();
		float Height { get; set; }
	}
}
