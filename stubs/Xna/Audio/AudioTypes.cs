// Stand-in for XNA Framework 3.1: small XACT types (plain; values are kept, nothing is heard).
using System;

namespace Microsoft.Xna.Framework.Audio
{
	// How a cue stops.
	public enum AudioStopOptions
	{
		AsAuthored = 0,
	}

	// A sound category; SetVolume is accepted.
	public struct AudioCategory : IEquatable<AudioCategory>
	{
		private readonly string name;

		internal AudioCategory(string name)
		{
			this.name = name;
		}

		public void SetVolume(float volume)
		{
		}

		public bool Equals(AudioCategory other)
		{
			return name == other.name;
		}

		public override bool Equals(object obj)
		{
			return obj is AudioCategory && Equals((AudioCategory)obj);
		}

		public override int GetHashCode()
		{
			return name == null ? 0 : name.GetHashCode();
		}

		public override string ToString()
		{
			return name;
		}
	}

	// Where a 3-D sound comes from.
	public class AudioEmitter
	{
		public AudioEmitter()
		{
			Forward = new Vector3(0, 0, -1);
			Up = Vector3.Up;
			DopplerScale = 1f;
		}

		public Vector3 Position { get; set; }

		public Vector3 Forward { get; set; }

		public Vector3 Up { get; set; }

		public float DopplerScale { get; set; }
	}

	// Where 3-D sounds are heard from.
	public class AudioListener
	{
		public AudioListener()
		{
			Forward = new Vector3(0, 0, -1);
			Up = Vector3.Up;
		}

		public Vector3 Position { get; set; }

		public Vector3 Forward { get; set; }

		public Vector3 Up { get; set; }
	}
}
