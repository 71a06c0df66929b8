// Stand-in for XNA Framework 3.1: display modes and the adapter (plain; one 1280x720 screen).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
	// One display mode.
	public class DisplayMode
	{
		internal DisplayMode(int width, int height, SurfaceFormat format, int refreshRate)
		{
			Width = width;
			Height = height;
			Format = format;
			RefreshRate = refreshRate;
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public SurfaceFormat Format { get; private set; }

		public int RefreshRate { get; private set; }

		public override string ToString()
		{
			return "{Width:" + Width + " Height:" + Height + " Format:" + Format + " RefreshRate:" + RefreshRate + "}";
		}
	}

	// The modes an adapter offers (enumerated with foreach).
	public class DisplayModeCollection : IEnumerable<DisplayMode>
	{
		private readonly List<DisplayMode> modes;

		internal DisplayModeCollection(IEnumerable<DisplayMode> modes)
		{
			this.modes = new List<DisplayMode>(modes);
		}

		public IEnumerator<DisplayMode> GetEnumerator()
		{
			return modes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return modes.GetEnumerator();
		}
	}

	// The graphics adapter: one screen at 1280x720, every multisample type accepted.
	public class GraphicsAdapter
	{
		private static GraphicsAdapter defaultAdapter;

		private readonly DisplayMode currentDisplayMode;
		private readonly DisplayModeCollection supportedDisplayModes;

		internal GraphicsAdapter()
		{
			// The current mode is fixed at 1280x720, 60 Hz, whatever the real desktop is; XNA
			// reports the actual display mode.
			currentDisplayMode = new DisplayMode(1280, 720, SurfaceFormat.Color, 60);
			supportedDisplayModes = new DisplayModeCollection(new DisplayMode[]
			{
				new DisplayMode(640, 480, SurfaceFormat.Color, 60),
				new DisplayMode(1024, 768, SurfaceFormat.Color, 60),
				currentDisplayMode,
				new DisplayMode(1920, 1080, SurfaceFormat.Color, 60),
			});
		}

		public static GraphicsAdapter DefaultAdapter
		{
			get
			{
				if (defaultAdapter == null)
					defaultAdapter = new GraphicsAdapter();
				return defaultAdapter;
			}
		}

		public DisplayMode CurrentDisplayMode
		{
			get { return currentDisplayMode; }
		}

		public DisplayModeCollection SupportedDisplayModes
		{
			get { return supportedDisplayModes; }
		}

		/// <summary>
		/// Every type and format is accepted with one quality level; XNA asks the hardware and can
		/// answer false.
		/// </summary>
		public bool CheckDeviceMultiSampleType(DeviceType deviceType, SurfaceFormat surfaceFormat, bool isFullScreen, MultiSampleType sampleType, out int qualityLevels)
		{
			qualityLevels = 1;
			return true;
		}
	}
}
