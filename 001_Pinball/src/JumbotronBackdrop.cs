/*
 * Builds an extruded rectangle of one color that reports the fixed transform given at construction
 * as its world matrix, for use behind the screen.
 */
using Microsoft.Xna.Framework;
using XNAGameEngine;

namespace Pinball
{
	public class JumbotronBackdrop : TexturedPolygon
	{
		private Matrix worldMatrix;

		public JumbotronBackdrop(float width, float height, float thickness, Microsoft.Xna.Framework.Graphics.Color backdropColor, Matrix transform)
		{
			worldMatrix = transform;
			srcVertices = Util.GenerateRectangleVertices(width, height);
			extrusion = thickness;
			color = backdropColor;
			this.height = -thickness - 0.1f;
			base.Init();
		}

		public override Matrix GetWorldMatrix()
		{
			return worldMatrix;
		}
	}
}
