/*
 * Tracks a storage device chosen through the Guide's selector so named containers can be opened on
 * it. Update is polled with elapsed time: when no device is held or it has disconnected, it clears
 * the device and starts the asynchronous selector. The callback stores the result and marks the
 * choice resolved.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Pinball
{
	public class StorageManager
	{
		private StorageDevice storageDevice;
		public bool IsAvailable
		{
			get
			{
				return (storageDevice != null && storageDevice.IsConnected);
			}
		}

		bool isDisabled = false;
		private bool isResolved = false;
		public bool IsResolved
		{
			get { return isResolved; }
		}

		public StorageManager() { }

		/// <summary>
		/// storageDevice stays null until the callback returns a device.
		/// </summary>
		public StorageContainer GetContainer(string containerName)
		{
			return storageDevice.OpenContainer(containerName);
		}
		public void Reset()
		{
			isResolved = false;
			storageDevice = null;
		}

		bool inShowStorageDeviceSelector = false;
		public void Update(float msElapsed)
		{
			if (isDisabled)
				return;

			if (!inShowStorageDeviceSelector)
			{
				if (storageDevice == null ||
					!storageDevice.IsConnected)
				{
					storageDevice = null;
					isResolved = false;

					if (PinballGame.SockPuppetMode)
					{
						Guide.BeginShowStorageDeviceSelector(
							ShowStorageDeviceCallback,
							null);
						// Blocks later Update calls from opening a second selector until the
						// callback clears it.
						inShowStorageDeviceSelector = true;
						return;
					}
					else if (!Guide.IsVisible)
					{
						try
						{
							Guide.BeginShowStorageDeviceSelector(
								ShowStorageDeviceCallback,
								null);
							inShowStorageDeviceSelector = true;
						}
						catch (GuideAlreadyVisibleException) { }
					}
				}
			}
		}

		void ShowStorageDeviceCallback(IAsyncResult ar)
		{
			storageDevice = Guide.EndShowStorageDeviceSelector(ar);
			// A null result, such as a cancelled prompt, makes Update return early from then on.
			isDisabled = (storageDevice == null);
			inShowStorageDeviceSelector = false;
			isResolved = true;
		}
	}
}
