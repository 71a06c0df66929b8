// Stand-in for XNA Framework 3.1: GameComponentCollection, the list behind Game.Components.
// A component added after the game has initialised is initialised at once, as XNA does.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
	public sealed class GameComponentCollection : Collection<IGameComponent>
	{
		// Set by Game once its own Initialize has run the components.
		internal bool InitializeOnAdd;

		internal GameComponentCollection()
		{
		}

		protected override void InsertItem(int index, IGameComponent item)
		{
			base.InsertItem(index, item);
			if (InitializeOnAdd && item != null)
				item.Initialize();
		}
	}
}
