/*
 * Tests for scene and text types. They check that ShaderStyle sorts drawing styles by depth, that
 * PointList joins the neighbours of a removed vertex, that a square Polygon stays closed, that a
 * pooled TexturedPolygon is rebuilt from current settings when handed out again, and how text is
 * sized. The pool and text tests need a running game from GameHarness.Start and stop it in
 * finally.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using Xunit;

namespace Pinball.Tests
{
	public class SceneAndTextTests
	{
		[Fact]
		public void DrawingStylesStaySortedByDepth()
		{
			ShaderStyle shaderStyle = new ShaderStyle();
			foreach (float depth in new[] { 1f, 3f, 5f, 2f, 0f })
				shaderStyle.AddDrawingStyle(new DrawingStyle { Depth = depth });
			// Depths go in as 1, 3, 5, 2, 0, so the list must be sorted on each add.
			Assert.Equal(new[] { 0f, 1f, 2f, 3f, 5f }, shaderStyle.DrawingStyles.Select(s => s.Depth));
		}

		[Fact]
		public void RemovingAVertexFromAnOpenListJoinsItsNeighbours()
		{
			PointList list = new PointList(new[] { new Vector2(0, 0), new Vector2(5, 5), new Vector2(10, 0) });
			Vector2 above = new Vector2(5, 5);
			list.RemoveVertex(list[1]);
			// With (5,5) gone, the segment runs from (0,0) to (10,0), which is 5 away from (5,5);
			// if the vertex were still there, the distance would be 0.
			Assert.Equal(5f, list.GetMinSegmentDistance(ref above), 3);

			// A vertex inserted after another one and removed again.
			Vector2 below = new Vector2(5, -5);
			// Inserting after list[0] gives (0,0), (5,-5), (10,0); removing index 1 again must
			// restore the straight segment.
			list.AddVertex(below, list[0]);
			list.RemoveVertex(list[1]);
			Assert.Equal(5f, list.GetMinSegmentDistance(ref below), 3);
		}

		[Fact]
		public void APolygonMadeFromPointsIsClosed()
		{
			Polygon square = new Polygon(Util.GenerateSquareVertices(2));
			Assert.Equal(4, square.GetSmallerVersion(0.5f).Vertices.Count);
		}

		[Fact]
		public void APooledPolygonHandedOutAgainIsBuiltFromItsCurrentSettings()
		{
			PinballGame game = GameHarness.Start();
			try
			{
				SceneObjectPool<TexturedPolygon> pool = new SceneObjectPool<TexturedPolygon>();
				TexturedPolygon polygon = pool.ActivateObject(false, false);
				polygon.SrcVertices = Util.GenerateRectangleVertices(2, 2);
				polygon.Init();
				pool.DeactivateObject(polygon);
				pool.ProcessDeactivatedObjects();

				// Height is changed while the object sits in the pool; reactivating it must apply
				// Height to the drawing depth.
				polygon.Height = 3;
				Assert.Same(polygon, pool.ActivateObject());
				Assert.Equal(3f, polygon.DrawingStyle.Depth);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void TextHeightSetBeforeTheTextSizesTheText()
		{
			PinballGame game = GameHarness.Start();
			try
			{
				TextBlock block = new TextBlock { TextHeight = 48 };
				block.Text = "Score";
				// The height set in the initializer must still hold after Text is assigned.
				Assert.Equal(48f, block.TextHeight, 3);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		[Fact]
		public void WrappedTextBreaksAtTheScaledWidthAndNotAgainAfterANewline()
		{
			PinballGame game = GameHarness.Start();
			try
			{
				SpriteFont font = GameEngine.Engine.StandardFont;
				float lineHeight = font.MeasureString("Wy").Y;
				// Room for five and a half characters.
				float width = font.MeasureString("x").X * 5.5f;

				// "a b" fits on the first line; the eight-x word after the newline is wider than
				// 5.5 x-widths, yet it is not split, so the block is two lines tall.
				Assert.Equal(2 * lineHeight, LaidOutHeight(new WrappedTextBlock("a b\nxxxxxxxx") { Width = width }), 3);
				// The width check uses the scaled text, so at half scale "aaaa bbbb" stays on one
				// line whose height is half a line.
				Assert.Equal(0.5f * lineHeight, LaidOutHeight(new WrappedTextBlock("aaaa bbbb") { Width = width, FontScale = 0.5f }), 3);
			}
			finally
			{
				GameHarness.Stop(game);
			}
		}

		static float LaidOutHeight(UIElement element)
		{
			float width, height;
			// Layout is applied before the size is read; only the height is returned.
			element.SetLayout(new UILayout(Vector2.Zero, 640, 480));
			element.GetSize(out width, out height);
			return height;
		}
	}
}
