// Stand-in for XNA Framework 3.1: videos and the video player (plain; no frames are decoded; the
// player keeps its state, its position follows real time and GetTexture gives a blank frame).
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
	public sealed class Video
	{
		// Length of a blank video.
		internal static readonly TimeSpan BlankDuration = TimeSpan.FromSeconds(30);

		// Blank placeholder for ContentManager: 30 s, 1280x720, 30 frames a second.
		internal Video()
		{
			Duration = BlankDuration;
			Width = 1280;
			Height = 720;
			FramesPerSecond = 30f;
		}

		public TimeSpan Duration { get; private set; }

		public int Width { get; private set; }

		public int Height { get; private set; }

		public float FramesPerSecond { get; private set; }
	}

	public sealed class VideoPlayer : IDisposable
	{
		private readonly Stopwatch clock = new Stopwatch();
		private Video video;
		private Texture2D frame;
		private bool stoppedAtEnd;

		public VideoPlayer()
		{
			Volume = 1f;
		}

		public bool IsLooped { get; set; }

		public float Volume { get; set; }

		public bool IsDisposed { get; private set; }

		// Stopped once the video has run its length (unless looped).
		public MediaState State
		{
			get
			{
				CheckEnd();
				if (video == null || stoppedAtEnd)
					return MediaState.Stopped;
				return clock.IsRunning ? MediaState.Playing : MediaState.Paused;
			}
		}

		public void Play(Video video)
		{
			if (video == null)
				throw new ArgumentNullException("video");
			this.video = video;
			stoppedAtEnd = false;
			clock.Restart();
		}

		public void Stop()
		{
			clock.Reset();
			stoppedAtEnd = true;
		}

		// The current frame: one blank texture of the video's size.
		public Texture2D GetTexture()
		{
			if (frame == null)
			{
				int width = video != null ? video.Width : Texture2D.BlankSize;
				int height = video != null ? video.Height : Texture2D.BlankSize;
				frame = new Texture2D(null, width, height, 1, TextureUsage.None, SurfaceFormat.Color);
			}
			return frame;
		}

		public void Dispose()
		{
			IsDisposed = true;
			clock.Stop();
		}

		private void CheckEnd()
		{
			if (video != null && !IsLooped && !stoppedAtEnd && clock.Elapsed >= video.Duration)
			{
				clock.Reset();
				stoppedAtEnd = true;
			}
		}
	}
}
