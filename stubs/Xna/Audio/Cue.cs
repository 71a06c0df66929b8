// Stand-in for XNA Framework 3.1: an XACT cue (plain; silent, keeps its play/pause/stop state).
using System;

namespace Microsoft.Xna.Framework.Audio
{
	public sealed class Cue : IDisposable
	{
		private enum CueState
		{
			Prepared,
			Playing,
			Paused,
			Stopped,
		}

		private CueState state = CueState.Prepared;

		internal Cue(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public bool IsDisposed { get; private set; }

		// Silent: the cue plays until it is stopped.
		public void Play()
		{
			state = CueState.Playing;
		}

		public void Pause()
		{
			if (state == CueState.Playing)
				state = CueState.Paused;
		}

		public void Resume()
		{
			if (state == CueState.Paused)
				state = CueState.Playing;
		}

		public void Stop(AudioStopOptions options)
		{
			state = CueState.Stopped;
		}

		public void Apply3D(AudioListener listener, AudioEmitter emitter)
		{
			if (listener == null)
				throw new ArgumentNullException("listener");
			if (emitter == null)
				throw new ArgumentNullException("emitter");
		}

		public void Dispose()
		{
			IsDisposed = true;
			state = CueState.Stopped;
		}
	}
}
