// Stand-in for XNA Framework 3.1: the namespace Microsoft.Xna.Framework.Net must exist because
// engine files import it; nothing from it is used, so it holds only this internal placeholder.
namespace Microsoft.Xna.Framework.Net
{
	internal static class NetPlaceholder
	{
	}
}
