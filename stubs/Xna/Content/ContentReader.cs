// Stand-in for XNA Framework 3.1: ContentReader, the reader handed to a ContentTypeReader. Here
// it is a BinaryReader over the asset file, positioned at its start.
using System.IO;

namespace Microsoft.Xna.Framework.Content
{
	public sealed class ContentReader : BinaryReader
	{
		internal ContentReader(Stream input) : base(input)
		{
		}
	}
}
