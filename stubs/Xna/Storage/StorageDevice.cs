// Stand-in for XNA Framework 3.1: StorageDevice, always connected. OpenContainer(name) gives a
// container whose Path is the real folder <root>/<name>, created on open. The root is the
// environment variable XNA_STORAGE_ROOT, else <local application data>/PinballSaves.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
	public sealed class StorageDevice
	{
		internal StorageDevice()
		{
		}

		public bool IsConnected
		{
			get { return true; }
		}

		public StorageContainer OpenContainer(string titleName)
		{
			if (string.IsNullOrEmpty(titleName))
				throw new ArgumentNullException("titleName");
			string path = Path.Combine(RootPath, titleName);
			Directory.CreateDirectory(path);
			return new StorageContainer(path);
		}

		// Where containers live (read at each open, so tests may change XNA_STORAGE_ROOT).
		internal static string RootPath
		{
			get
			{
				string root = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");
				if (!string.IsNullOrEmpty(root))
					return root;
				string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				if (string.IsNullOrEmpty(local))
					local = Path.GetTempPath();
				return Path.Combine(local, "PinballSaves");
			}
		}
	}
}
