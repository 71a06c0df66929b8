/*
 * Returns a Texture2D for a given object and exposes a read-only IsStatic flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace XNAGameEngine
{
	public interface ITextureProvider
	{
		bool IsStatic { get; }
		Texture2D GetTexture( object obj );
	}
}
