// Stand-in for XNA Framework 3.1: device render states (plain; a property bag).
namespace Microsoft.Xna.Framework.Graphics
{
	public class RenderState
	{
		internal RenderState()
		{
			AlphaBlendEnable = false;
			SourceBlend = Blend.One;
			DestinationBlend = Blend.Zero;
			CullMode = CullMode.CullCounterClockwiseFace;
			DepthBufferEnable = true;
			DepthBufferWriteEnable = true;
			PointSpriteEnable = false;
		}

		/// <summary>
		/// Only stored here, while XNA also applies each state that is set to the device.
		/// </summary>
		public bool AlphaBlendEnable { get; set; }

		public Blend SourceBlend { get; set; }

		public Blend DestinationBlend { get; set; }

		public CullMode CullMode { get; set; }

		public bool DepthBufferEnable { get; set; }

		public bool DepthBufferWriteEnable { get; set; }

		public bool PointSpriteEnable { get; set; }
	}
}
