using System;
using System.Collections.Generic;

namespace XmlDB
{
	// useful conversions for object types to obtain IDs from (for saving), or from a list of IDs (for reading)
	public class IDObjectUtil<T> where T : IDObject
	{
		public static IEnumerable<T> IDsToObjects(List<Guid> ids)
		{
			foreach (Guid id in ids)
				yield return IDLookup<T>.Lookup.GetObject(id);
		}
		public static IEnumerable<Guid> ObjectsToIDs(List<T> objects)
		{
			foreach (T obj in objects)
			{
				if (obj == null)
					yield return Guid.Empty;
				else
					yield return obj.ID;
			}
		}


		public static string GetIDString(List<Guid> ids, string separator)
		{
			string result = string.Empty;

			foreach (Guid id in ids)
			{
				// The separator goes only between items; an empty list gives an empty string.
				if (result != string.Empty)
					result += separator;

				result += id.ToString();
			}

			return result;
		}
	}


	// useful conversions for object types to obtain Names from (for strcutures like info), or from a list of IDs (which is a more difficult conversion for obtaining a list)
	public class IDNameObjectUtil<T> where T : IDNameObject
	{
		public static string GetNameList(List<Guid> ids, string separator)
		{
			string result = string.Empty;

			IDNameObject nameObj;
			foreach (T obj in IDObjectUtil<T>.IDsToObjects(ids))
			{
				nameObj = obj;

				// An empty or missing ID gives a null object, which has no name to list.
				if (nameObj == null)
					continue;

				if (result != string.Empty)
					result += separator;

				result += nameObj.Name;
			}

			return result;
		}
	}
}
