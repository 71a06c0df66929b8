// Stand-in for XNA Framework 3.1: Guide, the system overlay. The billing stand-in answers unpaid:
// IsTrialMode is true, setting SimulateTrialMode changes nothing, and only the internal
// SetTrialModeForTests can turn trial off. ShowMarketplace and ShowSignIn only print, on the text
// screen, what the Guide was asked to open, and count their calls. The Guide is never visible. The
// storage-device selector completes at once: the callback runs before
// BeginShowStorageDeviceSelector returns, and the result holds a device.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
	public static class Guide
	{
		private static volatile bool isTrialMode = true;
		private static bool simulateTrialMode;
		private static int marketplaceShown;
		private static int signInShown;

		public static bool IsTrialMode
		{
			get { return isTrialMode; }
		}

		public static bool IsVisible
		{
			get { return false; }
		}

		// Kept for reading back, but it never changes IsTrialMode.
		public static bool SimulateTrialMode
		{
			get { return simulateTrialMode; }
			set { simulateTrialMode = value; }
		}

		// The only way to leave trial mode (tests).
		internal static void SetTrialModeForTests(bool trial)
		{
			isTrialMode = trial;
		}

		// How many times ShowMarketplace / ShowSignIn were called (tests).
		internal static int MarketplaceShownCount
		{
			get { return marketplaceShown; }
		}

		internal static int SignInShownCount
		{
			get { return signInShown; }
		}

		public static void ShowMarketplace(PlayerIndex player)
		{
			Interlocked.Increment(ref marketplaceShown);
			TextScreen.PrintLine("Guide: marketplace");
		}

		public static void ShowSignIn(int paneCount, bool onlineOnly)
		{
			Interlocked.Increment(ref signInShown);
			TextScreen.PrintLine("Guide: sign in");
		}

		public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
		{
			StorageSelectorResult result = new StorageSelectorResult(state, new StorageDevice());
			if (callback != null)
				callback(result);
			return result;
		}

		public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
		{
			StorageSelectorResult selection = result as StorageSelectorResult;
			if (selection == null)
				throw new ArgumentException("The result did not come from BeginShowStorageDeviceSelector.", "result");
			return selection.Device;
		}

		// An already completed selector call.
		private sealed class StorageSelectorResult : IAsyncResult
		{
			private readonly object state;
			private readonly StorageDevice device;
			private ManualResetEvent waitHandle;

			internal StorageSelectorResult(object state, StorageDevice device)
			{
				this.state = state;
				this.device = device;
			}

			internal StorageDevice Device
			{
				get { return device; }
			}

			public object AsyncState
			{
				get { return state; }
			}

			public WaitHandle AsyncWaitHandle
			{
				get
				{
					lock (this)
					{
						if (waitHandle == null)
							waitHandle = new ManualResetEvent(true);
						return waitHandle;
					}
				}
			}

			public bool CompletedSynchronously
			{
				get { return true; }
			}

			public bool IsCompleted
			{
				get { return true; }
			}
		}
	}
}
