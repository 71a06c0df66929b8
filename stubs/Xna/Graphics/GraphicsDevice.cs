// Stand-in for XNA Framework 3.1: the graphics device (plain; draws nothing, keeps the state the
// game reads back: sizes, render state, streams, clip planes, depth buffer, render targets).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	public class GraphicsDevice : IDisposable
	{
		private readonly PresentationParameters presentationParameters;
		private readonly GraphicsAdapter adapter;
		private readonly RenderState renderState = new RenderState();
		private readonly VertexStreamCollection vertices = new VertexStreamCollection();
		private readonly ClipPlaneCollection clipPlanes = new ClipPlaneCollection();
		private readonly TextureCollection textures = new TextureCollection();
		private readonly RenderTarget[] renderTargets = new RenderTarget[4];
		private DepthStencilBuffer depthStencilBuffer;
		private DepthStencilBuffer autoDepthStencilBuffer;
		private Viewport viewport;

		// A device with the default 1280x720 back buffer.
		internal GraphicsDevice()
			: this(new PresentationParameters())
		{
		}

		// A device for the given back-buffer settings (kept, not copied).
		internal GraphicsDevice(PresentationParameters presentationParameters)
		{
			this.presentationParameters = presentationParameters ?? new PresentationParameters();
			adapter = GraphicsAdapter.DefaultAdapter;
			Reset();
		}

		public PresentationParameters PresentationParameters
		{
			get { return presentationParameters; }
		}

		public DisplayMode DisplayMode
		{
			get { return adapter.CurrentDisplayMode; }
		}

		public RenderState RenderState
		{
			get { return renderState; }
		}

		public VertexStreamCollection Vertices
		{
			get { return vertices; }
		}

		public ClipPlaneCollection ClipPlanes
		{
			get { return clipPlanes; }
		}

		public TextureCollection Textures
		{
			get { return textures; }
		}

		// The automatic buffer follows the presentation parameters until another buffer is set.
		public DepthStencilBuffer DepthStencilBuffer
		{
			get
			{
				if (depthStencilBuffer == autoDepthStencilBuffer && !MatchesPresentation(depthStencilBuffer))
				{
					autoDepthStencilBuffer = CreateAutoDepthStencilBuffer();
					depthStencilBuffer = autoDepthStencilBuffer;
				}
				return depthStencilBuffer;
			}
			set { depthStencilBuffer = value; }
		}

		public Viewport Viewport
		{
			get { return viewport; }
			set { viewport = value; }
		}

		public IndexBuffer Indices { get; set; }

		public VertexDeclaration VertexDeclaration { get; set; }

		public bool IsDisposed { get; private set; }

		// Makes the viewport and depth buffer match the presentation parameters again.
		internal void Reset()
		{
			PresentationParameters pp = presentationParameters;
			viewport = new Viewport();
			viewport.X = 0;
			viewport.Y = 0;
			viewport.Width = pp.BackBufferWidth;
			viewport.Height = pp.BackBufferHeight;
			viewport.MinDepth = 0f;
			viewport.MaxDepth = 1f;
			autoDepthStencilBuffer = CreateAutoDepthStencilBuffer();
			depthStencilBuffer = autoDepthStencilBuffer;
			for (int i = 0; i < renderTargets.Length; i++)
				renderTargets[i] = null;
		}

		private DepthStencilBuffer CreateAutoDepthStencilBuffer()
		{
			PresentationParameters pp = presentationParameters;
			return new DepthStencilBuffer(this, pp.BackBufferWidth, pp.BackBufferHeight,
				pp.AutoDepthStencilFormat, pp.MultiSampleType, pp.MultiSampleQuality);
		}

		private bool MatchesPresentation(DepthStencilBuffer buffer)
		{
			PresentationParameters pp = presentationParameters;
			return buffer.Width == pp.BackBufferWidth && buffer.Height == pp.BackBufferHeight
				&& buffer.Format == pp.AutoDepthStencilFormat && buffer.MultiSampleType == pp.MultiSampleType
				&& buffer.MultiSampleQuality == pp.MultiSampleQuality;
		}

		/// <summary>
		/// Does nothing in this stub, like the other Clear overloads, unlike XNA, which fills the
		/// render target with the colour.
		/// </summary>
		public void Clear(Color color)
		{
		}

		public void Clear(ClearOptions options, Color color, float depth, int stencil)
		{
		}

		public void Clear(ClearOptions options, Vector4 color, float depth, int stencil)
		{
		}

		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
		{
		}

		public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
		{
		}

		/// <summary>
		/// Leaves resolveTarget blank, unlike XNA, which copies the back buffer into it.
		/// </summary>
		public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
		{
		}

		// Sets (or with null, unsets) a render target; the viewport follows the target's size.
		public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
		{
			if (renderTargetIndex < 0 || renderTargetIndex >= renderTargets.Length)
				throw new ArgumentOutOfRangeException("renderTargetIndex");
			renderTargets[renderTargetIndex] = renderTarget;
			if (renderTargetIndex == 0)
			{
				viewport.X = 0;
				viewport.Y = 0;
				viewport.Width = renderTarget != null ? renderTarget.Width : presentationParameters.BackBufferWidth;
				viewport.Height = renderTarget != null ? renderTarget.Height : presentationParameters.BackBufferHeight;
			}
		}

		/// <summary>
		/// Only marks the device disposed in this stub, while XNA also releases the underlying
		/// device.
		/// </summary>
		public void Dispose()
		{
			if (IsDisposed)
				return;
			IsDisposed = true;
		}
	}
}
