/*
 * Delegate that returns a color for a 2D position, with the position passed by reference and the
 * color written to the out parameter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
	public delegate void GetColorDelegate( ref Vector2 position, out Color color );
}
