// Stand-in for XNA Framework 3.1: DrawableGameComponent. Initialize calls LoadContent once;
// GraphicsDevice is the owning game's device.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	public class DrawableGameComponent : GameComponent
	{
		private bool contentLoaded;

		public DrawableGameComponent(Game game) : base(game)
		{
		}

		public GraphicsDevice GraphicsDevice
		{
			get { return Game == null ? null : Game.GraphicsDevice; }
		}

		public override void Initialize()
		{
			base.Initialize();
			if (!contentLoaded)
			{
				contentLoaded = true;
				// Unlike XNA, no reload after device recreation.
				LoadContent();
			}
		}

		public virtual void Draw(GameTime gameTime)
		{
		}

		protected virtual void LoadContent()
		{
		}

		protected virtual void UnloadContent()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (contentLoaded)
			{
				contentLoaded = false;
				UnloadContent();
			}
			base.Dispose(disposing);
		}
	}
}
