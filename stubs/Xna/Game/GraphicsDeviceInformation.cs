// Stand-in for XNA Framework 3.1: GraphicsDeviceInformation, the settings handed to
// PreparingDeviceSettings handlers before the (pretend) device is created.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	public class GraphicsDeviceInformation
	{
		public GraphicsAdapter Adapter { get; set; }

		public PresentationParameters PresentationParameters { get; set; }
	}
}
