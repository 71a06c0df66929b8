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
		private static float volume = 1f;
		private static MediaState state = MediaState.Stopped;

		// No user music is playing, so the game may play its own.
		public static bool GameHasControl
		{
			get { return true; }
		}

		public static float Volume
		{
			get { return volume; }
			set { volume = MathHelper.Clamp(value, 0f, 1f); }
		}

		public static bool IsMuted { get; set; }

		public static bool IsRepeating { get; set; }

		public static bool IsShuffled { get; set; }

		public static MediaState State
		{
			get { return state; }
		}

		public static void Pause()
		{
			if (state == MediaState.Playing)
				state = MediaState.Paused;
		}

		public static void Resume()
		{
			if (state == MediaState.Paused)
				state = MediaState.Playing;
		}

		public static void Stop()
		{
			state = MediaState.Stopped;
		}
	}
}
