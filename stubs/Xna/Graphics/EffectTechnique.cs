// Stand-in for XNA Framework 3.1: effect techniques and passes (plain; Begin/End do nothing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
	// One pass of a technique.
	public class EffectPass
	{
		internal EffectPass(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public void Begin()
		{
		}

		public void End()
		{
		}
	}

	// The passes of a technique: always one pass, "P0".
	public class EffectPassCollection : IEnumerable<EffectPass>
	{
		private readonly List<EffectPass> passes = new List<EffectPass>();

		internal EffectPassCollection()
		{
			passes.Add(new EffectPass("P0"));
		}

		public int Count
		{
			get { return passes.Count; }
		}

		public EffectPass this[int index]
		{
			get { return passes[index]; }
		}

		public IEnumerator<EffectPass> GetEnumerator()
		{
			return passes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return passes.GetEnumerator();
		}
	}

	// One technique.
	public class EffectTechnique
	{
		private readonly EffectPassCollection passes = new EffectPassCollection();

		internal EffectTechnique(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public EffectPassCollection Passes
		{
			get { return passes; }
		}
	}

	// Techniques by name; a name not seen before makes a new technique.
	public class EffectTechniqueCollection : IEnumerable<EffectTechnique>
	{
		private readonly List<EffectTechnique> list = new List<EffectTechnique>();
		private readonly Dictionary<string, EffectTechnique> byName = new Dictionary<string, EffectTechnique>();

		internal EffectTechniqueCollection()
		{
		}

		public EffectTechnique this[string name]
		{
			get
			{
				string key = name ?? string.Empty;
				EffectTechnique technique;
				if (!byName.TryGetValue(key, out technique))
				{
					technique = new EffectTechnique(key);
					byName[key] = technique;
					list.Add(technique);
				}
				return technique;
			}
		}

		public IEnumerator<EffectTechnique> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}
}
