// Stand-in for XNA Framework 3.1: StorageContainer, a real folder on disk (see StorageDevice).
using System;

namespace Microsoft.Xna.Framework.Storage
{
	public sealed class StorageContainer : IDisposable
	{
		private readonly string path;
		private bool isDisposed;

		internal StorageContainer(string path)
		{
			this.path = path;
		}

		public string Path
		{
			get { return path; }
		}

		public void Dispose()
		{
			isDisposed = true;
		}
	}
}
