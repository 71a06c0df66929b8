/*
 * Checks that DeepClone gives the clone its own copy of each list property and array field, with
 * the same contents, and leaves the type's static list as the same object.
 */
using System.Collections.Generic;
using XmlDB;
using Xunit;

namespace Pinball.Tests
{
	public class Kit
	{
		public const int Size = 2;
		public static List<string> Shared = new List<string>();

		public List<string> Names { get; set; }
		public int[] Counts;
	}

	public class DeepCloneTests
	{
		[Fact]
		public void CloneCopiesListsAndArraysAndLeavesTypeFieldsAlone()
		{
			List<string> shared = Kit.Shared;
			Kit kit = new Kit { Names = new List<string> { "a", "b" }, Counts = new[] { 1, 2 } };

			Kit clone = (Kit)kit.DeepClone();

			Assert.Equal(kit.Names, clone.Names);
			Assert.NotSame(kit.Names, clone.Names);
			Assert.Equal(kit.Counts, clone.Counts);
			Assert.NotSame(kit.Counts, clone.Counts);
			Assert.Same(shared, Kit.Shared);
		}
	}
}
