// Stand-in for XNA Framework 3.1: effects (plain; no shader runs). Parameters and techniques are
// made on demand by name, so Parameters["any"] and Techniques["any"] are never null, and every
// technique has one pass.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	// Pool of shared effect parameters (only passed as null by the game).
	public sealed class EffectPool : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public class Effect : GraphicsResource
	{
		// Name of the technique a new effect starts with.
		internal const string DefaultTechniqueName = "Default";

		private readonly EffectParameterCollection parameters = new EffectParameterCollection();
		private readonly EffectTechniqueCollection techniques = new EffectTechniqueCollection();
		private EffectTechnique currentTechnique;

		// Blank placeholder for ContentManager: an effect with no device.
		internal Effect()
			: this(null)
		{
		}

		// An effect for a device (used by BasicEffect).
		internal Effect(GraphicsDevice graphicsDevice)
		{
			GraphicsDevice = graphicsDevice;
			currentTechnique = techniques[DefaultTechniqueName];
		}

		public EffectParameterCollection Parameters
		{
			get { return parameters; }
		}

		public EffectTechniqueCollection Techniques
		{
			get { return techniques; }
		}

		// Setting null keeps a usable technique, so CurrentTechnique.Passes never fails.
		public EffectTechnique CurrentTechnique
		{
			get { return currentTechnique; }
			set { currentTechnique = value ?? techniques[DefaultTechniqueName]; }
		}

		public void Begin()
		{
		}

		public void Begin(SaveStateMode saveStateMode)
		{
		}

		public void CommitChanges()
		{
		}

		public void End()
		{
		}
	}
}
