// Stand-in for XNA Framework 3.1: GameComponent, a piece of a game updated by the loop.
using System;

namespace Microsoft.Xna.Framework
{
	public class GameComponent : IGameComponent, IDisposable
	{
		private readonly Game game;

		public GameComponent(Game game)
		{
			this.game = game;
		}

		public Game Game
		{
			get { return game; }
		}

		public virtual void Initialize()
		{
		}

		public virtual void Update(GameTime gameTime)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
