/*
 * Contract for anything that draws itself from view, projection and world matrices. All three are
 * passed by reference, so the matrix structs are not copied on each call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
	public interface IDrawableModel
	{
		void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Matrix worldTransform);
	}
}
