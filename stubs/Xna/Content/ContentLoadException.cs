// Stand-in for XNA Framework 3.1: ContentLoadException, thrown when an asset cannot be loaded
// (for example when its .xnb file is missing).
using System;

namespace Microsoft.Xna.Framework.Content
{
	public class ContentLoadException : Exception
	{
		public ContentLoadException(string message) : base(message)
		{
		}

		public ContentLoadException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
