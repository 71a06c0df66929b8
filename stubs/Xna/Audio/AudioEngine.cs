// Stand-in for XNA Framework 3.1: the XACT audio engine and its wave/sound banks (plain; no sound,
// no file is read, so the settings and bank files need not exist).
using System;

namespace Microsoft.Xna.Framework.Audio
{
	public class AudioEngine : IDisposable
	{
		public AudioEngine(string settingsFile)
		{
			if (settingsFile == null)
				throw new ArgumentNullException("settingsFile");
			SettingsFile = settingsFile;
		}

		// Path given to the constructor (kept, never opened).
		internal string SettingsFile { get; private set; }

		public bool IsDisposed { get; private set; }

		public AudioCategory GetCategory(string name)
		{
			return new AudioCategory(name);
		}

		public void Update()
		{
		}

		public void Dispose()
		{
			IsDisposed = true;
		}
	}

	// A wave bank: kept by the game, never used.
	public class WaveBank : IDisposable
	{
		public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
		{
			if (audioEngine == null)
				throw new ArgumentNullException("audioEngine");
		}

		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			IsDisposed = true;
		}
	}

	// A sound bank: every cue name gives a silent cue.
	public class SoundBank : IDisposable
	{
		public SoundBank(AudioEngine audioEngine, string filename)
		{
			if (audioEngine == null)
				throw new ArgumentNullException("audioEngine");
		}

		public bool IsDisposed { get; private set; }

		public Cue GetCue(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			return new Cue(name);
		}

		// Fire-and-forget: the cue would end on its own, so nothing is kept.
		public void PlayCue(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
		}

		public void PlayCue(string name, AudioListener listener, AudioEmitter emitter)
		{
			if (name == null)
				throw new ArgumentNullException("name");
		}

		public void Dispose()
		{
			IsDisposed = true;
		}
	}
}
