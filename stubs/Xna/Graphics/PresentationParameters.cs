// Stand-in for XNA Framework 3.1: back-buffer settings (plain; a property bag, 1280x720 by default).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	public class PresentationParameters : IDisposable
	{
		public PresentationParameters()
		{
			BackBufferWidth = 1280;
			BackBufferHeight = 720;
			BackBufferFormat = SurfaceFormat.Color;
			BackBufferCount = 1;
			MultiSampleType = MultiSampleType.None;
			MultiSampleQuality = 0;
			EnableAutoDepthStencil = true;
			AutoDepthStencilFormat = DepthFormat.Depth24Stencil8;
			IsFullScreen = false;
		}

		public int BackBufferWidth { get; set; }

		public int BackBufferHeight { get; set; }

		public SurfaceFormat BackBufferFormat { get; set; }

		public int BackBufferCount { get; set; }

		public MultiSampleType MultiSampleType { get; set; }

		public int MultiSampleQuality { get; set; }

		public bool EnableAutoDepthStencil { get; set; }

		public DepthFormat AutoDepthStencilFormat { get; set; }

		public bool IsFullScreen { get; set; }

		public void Dispose()
		{
		}
	}
}
