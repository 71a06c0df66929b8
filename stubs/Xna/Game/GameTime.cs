// Stand-in for XNA Framework 3.1: GameTime, a snapshot of the loop's clock.
// new GameTime() gives zero times; the loop builds real ones with the internal constructor.
using System;

namespace Microsoft.Xna.Framework
{
	public class GameTime
	{
		private TimeSpan totalGameTime;
		private TimeSpan elapsedGameTime;

		public GameTime()
		{
		}

		// Used by the loop (and tests): total time since the game started, time since the last frame.
		internal GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
		{
			this.totalGameTime = totalGameTime;
			this.elapsedGameTime = elapsedGameTime;
		}

		public TimeSpan ElapsedGameTime
		{
			get { return elapsedGameTime; }
		}

		public TimeSpan TotalGameTime
		{
			get { return totalGameTime; }
		}
	}
}
