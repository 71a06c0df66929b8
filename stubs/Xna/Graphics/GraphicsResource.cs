// Stand-in for XNA Framework 3.1: base of device resources (plain; holds no device memory).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	public abstract class GraphicsResource : IDisposable
	{
		private bool isDisposed;

		// Device the resource was made for (null for blank content placeholders).
		public GraphicsDevice GraphicsDevice { get; internal set; }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (isDisposed)
				return;
			isDisposed = true;
		}
	}
}
