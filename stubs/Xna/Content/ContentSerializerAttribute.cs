// Stand-in for XNA Framework 3.1: [ContentSerializer], a marker on fields/properties for the
// content pipeline. Nothing reads it here.
using System;

namespace Microsoft.Xna.Framework.Content
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class ContentSerializerAttribute : Attribute
	{
		public ContentSerializerAttribute()
		{
		}
	}
}
