/*
 * Serializes a Board to a memory stream and deserializes it, checking that ID, name, vector and
 * color values come back. The Links and Spares properties marked ReferenceByID come back as ID
 * lists in ObjectReferenceLists rather than as objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XmlDB;
using Xunit;

namespace Pinball.Tests
{
	public class Pin : Marker
	{
	}

	public class Board : IDNameObject
	{
		public Vector2 Position { get; set; }
		public Vector3 Offset { get; set; }
		public Color Tint { get; set; }

		[ReferenceByID]
		public List<Marker> Links { get; set; }

		[ReferenceByID]
		public List<Marker> Spares { get; set; }

		public string this[int index]
		{
			get { return Name; }
			set { Name = value; }
		}
	}

	/// <summary>
	/// An object saved by ExtendedXmlSerializer and loaded back from the same text.
	/// </summary>
	public class SerializerTests
	{
		static SerializerTests()
		{
			ExtendedXmlSerializer.ReferencedAssemblies.Add(typeof(SerializerTests).Assembly.GetName());
		}

		[Fact]
		public void SavedObjectLoadsBackWithItsValuesAndReferenceIDs()
		{
			Pin pin = new Pin();
			Board board = new Board { Name = "Board", Position = new Vector2(1.5f, -2), Offset = new Vector3(1, 2, 3.25f),
				Tint = new Color(255, 128, 0, 64), Links = new List<Marker> { pin } };
			ExtendedXmlSerializer serializer = new ExtendedXmlSerializer();
			MemoryStream stream = new MemoryStream();
			serializer.Serialize(board, stream);
			// The stream is rewound so deserializing reads from the first byte.
			stream.Position = 0;

			Board loaded = (Board)serializer.Deserialize(stream);

			Assert.Equal(board.ID, loaded.ID);
			Assert.Equal("Board", loaded.Name);
			Assert.Equal(board.Position, loaded.Position);
			Assert.Equal(board.Offset, loaded.Offset);
			Assert.Equal(board.Tint, loaded.Tint);
			// Links held one Pin, so its reference list holds just that ID. The null Spares gives
			// an empty ID list.
			Assert.Equal(new[] { pin.ID }, serializer.ObjectReferenceLists.Find(r => r.PropertyStructure.Name == "Links").ObjectIDs);
			Assert.Empty(serializer.ObjectReferenceLists.Find(r => r.PropertyStructure.Name == "Spares").ObjectIDs);
		}
	}
}
