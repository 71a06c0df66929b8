// Stand-in for XNA Framework 3.1: Gamer, SignedInGamer and SignedInGamerCollection. No gamer is
// ever signed in: Gamer.SignedInGamers is empty, its PlayerIndex indexer gives null, and the
// SignedIn/SignedOut events never fire.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
	public abstract class Gamer
	{
		private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

		internal Gamer()
		{
		}

		public static SignedInGamerCollection SignedInGamers
		{
			get { return signedInGamers; }
		}

		public string Gamertag
		{
			get { return string.Empty; }
		}
	}

	public sealed class SignedInGamer : Gamer
	{
		private readonly GamerPrivileges privileges = new GamerPrivileges();

		private SignedInGamer()
		{
		}

		public static event EventHandler<SignedInEventArgs> SignedIn
		{
			add { }
			remove { }
		}

		public static event EventHandler<SignedOutEventArgs> SignedOut
		{
			add { }
			remove { }
		}

		public GamerPrivileges Privileges
		{
			get { return privileges; }
		}
	}

	public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
	{
		internal SignedInGamerCollection() : base(new List<SignedInGamer>())
		{
		}

		public SignedInGamer this[PlayerIndex index]
		{
			get { return null; }
		}
	}

	public class SignedInEventArgs : EventArgs
	{
	}

	public class SignedOutEventArgs : EventArgs
	{
	}

	// What a gamer may do (no gamer exists, so nothing reads these in practice).
	public sealed class GamerPrivileges
	{
		internal GamerPrivileges()
		{
		}

		public bool AllowPurchaseContent
		{
			get { return false; }
		}
	}
}
