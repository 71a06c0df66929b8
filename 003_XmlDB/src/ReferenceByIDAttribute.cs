/*
 * Marks members that are saved as IDs and shared, not deep-cloned.
 */
using System;

namespace XmlDB
{
	public class ReferenceByIDAttribute : Attribute
	{
		public ReferenceByIDAttribute()
		{

		}
	}
}
