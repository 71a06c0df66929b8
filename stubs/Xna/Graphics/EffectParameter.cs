// Stand-in for XNA Framework 3.1: effect parameters (plain; keep the last value set, feed no shader).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
	public class EffectParameter
	{
		private EffectParameterCollection elements;

		internal EffectParameter(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		// Array elements of the parameter: empty here (the game reads Count).
		public EffectParameterCollection Elements
		{
			get
			{
				if (elements == null)
					elements = new EffectParameterCollection();
				return elements;
			}
		}

		// Last value passed to SetValue.
		internal object Value { get; private set; }

		public void SetValue(int value)
		{
			Value = value;
		}

		public void SetValue(float value)
		{
			Value = value;
		}

		public void SetValue(float[] value)
		{
			Value = value;
		}

		public void SetValue(Matrix value)
		{
			Value = value;
		}

		public void SetValue(Texture value)
		{
			Value = value;
		}

		public void SetValue(Vector2 value)
		{
			Value = value;
		}

		public void SetValue(Vector2[] value)
		{
			Value = value;
		}

		public void SetValue(Vector3 value)
		{
			Value = value;
		}

		public void SetValue(Vector4 value)
		{
			Value = value;
		}
	}

	// Parameters by name; a name not seen before makes a new parameter.
	public class EffectParameterCollection : IEnumerable<EffectParameter>
	{
		private readonly List<EffectParameter> list = new List<EffectParameter>();
		private readonly Dictionary<string, EffectParameter> byName = new Dictionary<string, EffectParameter>();

		internal EffectParameterCollection()
		{
		}

		public int Count
		{
			get { return list.Count; }
		}

		public EffectParameter this[string name]
		{
			get
			{
				string key = name ?? string.Empty;
				EffectParameter parameter;
				if (!byName.TryGetValue(key, out parameter))
				{
					parameter = new EffectParameter(key);
					byName[key] = parameter;
					list.Add(parameter);
				}
				return parameter;
			}
		}

		public IEnumerator<EffectParameter> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}
}
