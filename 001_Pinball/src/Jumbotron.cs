/*
 * Pairs a grid-of-points display screen with a rectangular backdrop slab built on the same
 * transform. The backdrop goes into a scene to be drawn like other geometry. The screen is drawn
 * separately through DrawScreen with the texture it should sample.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
	public class Jumbotron
	{
		private JumbotronScreen screen;
		private JumbotronBackdrop backdrop;

		public JumbotronScreen Screen
		{
			get
			{
				return screen;
			}
		}

		public Jumbotron(float width, float height, float margin, float thickness, Color backdropColor, int numX, int numY, Matrix transform)
			: this(width, height, margin, thickness, backdropColor, numX, numY, transform, Vector2.Zero, Vector2.One)
		{
		}

		public Jumbotron(float width, float height, float margin, float thickness, Color backdropColor, int numX, int numY, Matrix transform, Vector2 textureStart, Vector2 textureEnd)
		{
			screen = new JumbotronScreen(width, height, numX, numY, transform, textureStart, textureEnd);
			// The margin is added on both sides, so a 10 by 6 screen with margin 1 gets a 12 by 8
			// backdrop.
			backdrop = new JumbotronBackdrop(width + margin * 2, height + margin * 2, thickness, backdropColor, transform);
		}

		public void AddDrawablesToScene(Scene scene)
		{
			// add backdrop
			backdrop.AddDrawablesToScene(scene);
		}

		public void DrawScreen(Texture2D screenTexture)
		{
			screen.Draw(screenTexture);
		}
	}
}
