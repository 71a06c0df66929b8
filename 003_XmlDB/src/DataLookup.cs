using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace XmlDB
{
	/// <summary>
	/// Global registry of typed lookups; AddLookup order is the order for loading, resolving and
	/// saving.
	/// </summary>
	public static class DataLookup
	{
		private static bool readOnlyMode = false;
		public static bool ReadOnlyMode
		{
			get { return readOnlyMode; }
			set { readOnlyMode = value; }
		}

		private static bool saveTempObjects = false;
		public static bool SaveTempObjects
		{
			get { return saveTempObjects; }
			set { saveTempObjects = value; }
		}

		private static Dictionary<Type, IIDLookup> lookups = new Dictionary<Type, IIDLookup>();
		private static List<IIDLookup> lookupList = new List<IIDLookup>();

		private static string dataDirectory = String.Empty;

		/// <summary>
		/// Directory for the Xml files
		/// </summary>
		public static string DataDirectory
		{
			get { return dataDirectory; }
			set { dataDirectory = value; }
		}

		/// <summary>
		/// Loads all of the Xml files
		/// </summary>
		public static void LoadXml()
		{
			// Every file is loaded before any references are resolved, so a reference can point to
			// an object in a later lookup.
			foreach (IIDLookup lookup in lookupList)
			{
				lookup.LoadXml();
			}

			// Now, resolve the references
			foreach (IIDLookup lookup in lookupList)
			{
				lookup.ResolveReferences();
				lookup.SortObjects();
			}
		}

		/// <summary>
		/// Saves all lookups except those that save individually
		/// </summary>
		public static void SaveXml()
		{
			SaveXml(false);
		}

		/// <summary>
		/// With force set, each lookup is saved even when its data has not changed.
		/// </summary>
		public static void SaveXml(bool force)
		{
			foreach (IIDLookup lookup in lookupList)
			{
				if (!lookup.SaveIndividually)
				{
					lookup.SaveXml(force);
				}
			}
		}

		/// <summary>
		/// Removes every entry whose value has the same ID, not only the same instance; each value
		/// must be an IDObject.
		/// </summary>
		public static void RemoveDictionaryValue(IDictionary dict, IDObject toRemove)
		{
			// Since we can't remove while iterating, store values to remove in a separate list
			List<object> removeList = new List<object>();

			foreach (object key in dict.Keys)
			{
				if (((IDObject)dict[key]).ID == toRemove.ID)
				{
					removeList.Add(key);
				}
			}

			// Now loop through the remove list and remove
			foreach (object key in removeList)
			{
				dict.Remove(key);
			}
		}

		public static void RemoveListValue(IList list, IDObject toRemove)
		{
			// Since we can't remove while iterating, store values to remove in a separate list
			List<object> removeList = new List<object>();

			// Every item must be an IDObject, or the loop's cast throws.
			foreach (IDObject curObj in list)
			{
				if (curObj.ID == toRemove.ID)
				{
					removeList.Add(curObj);
				}
			}

			// Now loop through the remove list and remove
			foreach (object obj in removeList)
			{
				list.Remove(obj);
			}
		}

		/// <summary>
		/// Adds a new lookup
		/// </summary>
		/// <param name="type">Lookup type</param>
		/// <param name="lookup">Lookup</param>
		public static void AddLookup(Type type, IIDLookup lookup)
		{
			// A type registered twice throws, and the lookup is then not added to the list.
			lookups.Add(type, lookup);
			lookupList.Add(lookup);
		}

		/// <summary>
		/// Gets a lookup
		/// </summary>
		/// <param name="type">Lookup type</param>
		/// <returns></returns>
		public static IIDLookup GetLookup(Type type)
		{
			return lookups[type];
		}
	}
}
