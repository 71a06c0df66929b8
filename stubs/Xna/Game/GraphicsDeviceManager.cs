// Stand-in for XNA Framework 3.1: GraphicsDeviceManager. The constructor registers it with the
// game and makes a plain GraphicsDevice, so Game.GraphicsDevice is never null. When the game
// starts, PreparingDeviceSettings is raised once and the preferred back-buffer size is applied
// to the device (presentation parameters, viewport, depth buffer). Nothing is shown on a real screen.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	public class GraphicsDeviceManager : IDisposable
	{
		private readonly Game game;
		private readonly GraphicsDevice graphicsDevice;
		private bool deviceCreated;

		public GraphicsDeviceManager(Game game)
		{
			if (game == null)
				throw new ArgumentNullException("game");
			this.game = game;
			graphicsDevice = new GraphicsDevice();
			game.GraphicsDeviceManager = this;
		}

		public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

		public GraphicsDevice GraphicsDevice
		{
			get { return graphicsDevice; }
		}

		public bool IsFullScreen { get; set; }

		public bool PreferMultiSampling { get; set; }

		public bool SynchronizeWithVerticalRetrace { get; set; }

		public int PreferredBackBufferWidth { get; set; }

		public int PreferredBackBufferHeight { get; set; }

		// Called by Game before Initialize: raises PreparingDeviceSettings once, then applies the
		// preferred size (when one was set).
		internal void CreateDevice()
		{
			if (deviceCreated)
				return;
			deviceCreated = true;

			PresentationParameters parameters = graphicsDevice.PresentationParameters;
			GraphicsDeviceInformation information = new GraphicsDeviceInformation();
			information.Adapter = GraphicsAdapter.DefaultAdapter;
			information.PresentationParameters = parameters;

			EventHandler<PreparingDeviceSettingsEventArgs> handler = PreparingDeviceSettings;
			if (handler != null)
				handler(this, new PreparingDeviceSettingsEventArgs(information));

			if (PreferredBackBufferWidth > 0 && PreferredBackBufferHeight > 0)
			{
				parameters.BackBufferWidth = PreferredBackBufferWidth;
				parameters.BackBufferHeight = PreferredBackBufferHeight;
			}
			parameters.IsFullScreen = IsFullScreen;
			// Viewport and depth buffer follow the final settings.
			graphicsDevice.Reset();
		}

		public void Dispose()
		{
		}
	}
}
