/*
 * Loads scene-style XML into the shared per-type IDLookup instances and checks lookups by ID and
 * by name, parsing of vector and color text, reference resolution, name lists, and saving and
 * reloading through a temporary data directory. The lookups and DataLookup settings are static, so
 * each test loads its own data and InDataDirectory resets the settings it changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XmlDB;
using Xunit;

namespace Pinball.Tests
{
	public class Marker : IDNameObject
	{
		public Vector2 Position { get; set; }
		public Vector3 Offset { get; set; }
		public Color Tint { get; set; }

		/// <summary>
		/// The value in XML is the ID of another Marker. ResolveReferences swaps it for that
		/// object, and Guid.Empty resolves to null.
		/// </summary>
		[ReferenceByID]
		public Marker Next { get; set; }
	}

	public class Tile : IDNameObject
	{
	}

	/// <summary>
	/// Scene-style XML loaded through IDLookup, the way PinballGame.LoadContent loads Xml/GameScene.
	/// </summary>
	public class IDLookupTests
	{
		const string FirstID = "11111111-1111-1111-1111-111111111111";
		const string SecondID = "22222222-2222-2222-2222-222222222222";

		/// <summary>
		/// Registers this test assembly with the serializer so that the test types named in the XML
		/// can be found. Name lookup is turned on for Marker only; Tile keeps it off.
		/// </summary>
		static IDLookupTests()
		{
			ExtendedXmlSerializer.ReferencedAssemblies.Add(typeof(IDLookupTests).Assembly.GetName());
			IDLookup<Marker>.Lookup.DoNameLookup = true;
		}

		static XmlDocument Xml(string text)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(text);
			return doc;
		}

		static XmlDocument MarkerXml()
		{
			return Xml(
				"<ArrayOfPinball.Tests.Marker xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>" +
				"<Marker><ID>" + FirstID + "</ID><Name>Scene</Name><Position>1.5,-2</Position>" +
				"<Offset>1,2,3</Offset><Tint>255,128,0,64</Tint><Next>" + SecondID + "</Next></Marker>" +
				"<Marker><ID>" + SecondID + "</ID><Name>Other</Name><Next>" + Guid.Empty + "</Next></Marker>" +
				"</ArrayOfPinball.Tests.Marker>");
		}

		[Fact]
		public void LoadXmlFindsObjectsByNameAndIDWithTheirValuesAndReferences()
		{
			IDLookup<Marker> lookup = IDLookup<Marker>.Lookup;
			lookup.LoadXml(MarkerXml());
			lookup.ResolveReferences();

			// The lowercase "scene" finds the marker named "Scene", so name lookup ignores case.
			Marker scene = lookup["scene"];
			Assert.Same(scene, lookup[new Guid(FirstID)]);
			Assert.Equal(new Vector2(1.5f, -2), scene.Position);
			Assert.Equal(new Vector3(1, 2, 3), scene.Offset);
			Assert.Equal(new Color(255, 128, 0, 64), scene.Tint);
			Assert.Same(lookup["Other"], scene.Next);
			Assert.Null(lookup["Other"].Next);
			Assert.False(scene.IsNew);
			Assert.Equal(2, lookup.GetObjects().Count);
		}

		[Fact]
		public void NameLookupFailsWhenOffAndGivesNullForAMissingName()
		{
			// Tile has name lookup off, so looking up by name throws even though a Tile named A
			// was loaded.
			IDLookup<Tile>.Lookup.LoadXml(Xml("<ArrayOfPinball.Tests.Tile><Tile><Name>A</Name></Tile></ArrayOfPinball.Tests.Tile>"));
			Assert.Throws<InvalidOperationException>(() => IDLookup<Tile>.Lookup["A"]);

			IDLookup<Marker>.Lookup.LoadXml(MarkerXml());
			Assert.Null(IDLookup<Marker>.Lookup["Missing"]);
		}

		[Fact]
		public void NameListLeavesOutEmptyAndMissingIDs()
		{
			IDLookup<Marker>.Lookup.LoadXml(MarkerXml());
			List<Guid> ids = new List<Guid> { new Guid(FirstID), Guid.Empty, new Guid(SecondID), Guid.NewGuid() };
			// The empty ID and the unknown new ID add nothing. The other names are joined in list
			// order.
			Assert.Equal("Scene, Other", IDNameObjectUtil<Marker>.GetNameList(ids, ", "));
		}

		/// <summary>
		/// Runs a save-and-load case with DataLookup.DataDirectory set to a new folder.
		/// </summary>
		static void InDataDirectory(Action<string> test)
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			DataLookup.DataDirectory = dir;
			try
			{
				test(dir);
			}
			finally
			{
				// Resets every static setting the cases change, then deletes the folder, so later
				// tests see the defaults.
				DataLookup.SaveTempObjects = false;
				IDLookup<Tile>.Lookup.SaveIndividually = false;
				DataLookup.DataDirectory = string.Empty;
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void SavedFileLoadsBackAndADeletionKeptInTmpHoldsOnReload()
		{
			InDataDirectory(dir =>
			{
				IDLookup<Tile> lookup = IDLookup<Tile>.Lookup;
				lookup.LoadXml(Xml("<ArrayOfPinball.Tests.Tile><Tile><ID>" + FirstID + "</ID></Tile></ArrayOfPinball.Tests.Tile>"));
				// After saving, the lookup no longer reports changed data.
				lookup.SaveXml(true);
				Assert.False(lookup.DataChanged);

				DataLookup.SaveTempObjects = true;
				// With temp objects on, the deletion is kept across the next reload from disk, so
				// the object stays gone.
				lookup.LoadXml();
				lookup.DeleteObject(lookup[new Guid(FirstID)]);
				lookup.LoadXml();
				Assert.Null(lookup[new Guid(FirstID)]);
				Assert.Empty(lookup.GetObjects());
			});
		}

		[Fact]
		public void ObjectSavedToItsOwnFileLoadsBackAndTheFileIsReleased()
		{
			InDataDirectory(dir =>
			{
				IDLookup<Tile> lookup = IDLookup<Tile>.Lookup;
				lookup.SaveIndividually = true;
				Directory.CreateDirectory(Path.Combine(dir, "Tile"));
				// The object is saved to its own file, Tile/A.xml, named after the object.
				new Tile { Name = "A" }.Save();

				lookup.LoadXml();
				Assert.Equal("A", lookup.GetObjects()[0].Name);

				string filename = Path.Combine(dir, "Tile", "A.xml");
				Assert.Equal("A", lookup.LoadObjectFromFile(filename).Name);
				// Opening with no sharing succeeds only when nothing else holds the file open,
				// which shows that loading released it.
				File.Open(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
			});
		}
	}
}
