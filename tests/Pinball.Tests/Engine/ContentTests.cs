/*
 * Checks that ContentManager loads an XML asset by its path without extension and throws
 * ContentLoadException for an absent one, that a HeightMap sized 520 saves and reads back exactly
 * its grid, and that Util.AngularDifference wraps across zero.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework.Content;
using XNAGameEngine;
using Xunit;

namespace Pinball.Tests
{
	public class ContentTests
	{
		[Fact]
		public void ContentReadsXmlThroughTheEngineReaderAndRejectsAMissingAsset()
		{
			// A unique folder for each run, removed in the finally even when an assert fails.
			string root = Path.Combine(Path.GetTempPath(), "pinball-tests", Guid.NewGuid().ToString("N"));
			try
			{
				Directory.CreateDirectory(Path.Combine(root, "Xml"));
				File.WriteAllText(Path.Combine(root, "Xml", "Scene.xnb"), "<XmlDB><GameScene ID=\"Scene\" /></XmlDB>");
				ContentManager content = new ContentManager(new ServiceContainer(), root);

				XmlDocument scene = content.Load<XmlDocument>(@"Xml/Scene");
				Assert.Equal("Scene", scene.DocumentElement["GameScene"].GetAttribute("ID"));
				Assert.Throws<ContentLoadException>(() => content.Load<XmlDocument>(@"Xml/Missing"));
			}
			finally
			{
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void HeightMapWithAnotherSizeSavesAndLoadsWholeGrid()
		{
			HeightMap map = new HeightMap { Size = 520 };
			MemoryStream stream = new MemoryStream();
			map.Save(stream);
			// Two bytes per cell: 520 × 520 × 2 = 540,800.
			Assert.Equal(520 * 520 * 2, stream.Length);

			stream.Position = 0;
			new HeightMap { Size = 520 }.Load(stream);
			Assert.Equal(stream.Length, stream.Position);
		}

		[Fact]
		public void AngularDifferenceTakesTheShortWayRoundAcrossZero()
		{
			// 6.2 − 0.1 = 6.1, minus 2π (6.283) gives −0.183, so the asserts fix the sign as
			// second argument minus first.
			Assert.Equal(-0.183f, Util.AngularDifference(0.1f, 6.2f), 3);
			Assert.Equal(0.183f, Util.AngularDifference(6.2f, 0.1f), 3);
		}
	}
}
