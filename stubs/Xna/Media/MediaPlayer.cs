// Stand-in for XNA Framework 3.1: the media (music) player (plain; plays nothing; the game always
// has control of the music).
using System;

namespace Microsoft.Xna.Framework.Media
{
	// State of the media or video player.
	public enum MediaState
	{
		Stopped = 0,
		Playing = 1,
		Paused = 2,
	}

	public static class MediaPlayer
	{
		// No user music is playing, so the game may play its own.
		public static bool GameHasControl
		{
			get { return true; }
		}
	}
}
