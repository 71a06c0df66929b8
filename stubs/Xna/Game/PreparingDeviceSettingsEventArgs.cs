// Stand-in for XNA Framework 3.1: PreparingDeviceSettingsEventArgs, payload of
// GraphicsDeviceManager.PreparingDeviceSettings.
using System;

namespace Microsoft.Xna.Framework
{
	public class PreparingDeviceSettingsEventArgs : EventArgs
	{
		private readonly GraphicsDeviceInformation graphicsDeviceInformation;

		public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation graphicsDeviceInformation)
		{
			this.graphicsDeviceInformation = graphicsDeviceInformation;
		}

		public GraphicsDeviceInformation GraphicsDeviceInformation
		{
			get { return graphicsDeviceInformation; }
		}
	}
}
