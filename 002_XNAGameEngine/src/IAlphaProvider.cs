/*
 * Exposes a read-only alpha value that each implementer supplies.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
	public interface IAlphaProvider
	{
		float Alpha { get;  }
	}
}
