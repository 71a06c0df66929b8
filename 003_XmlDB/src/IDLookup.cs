/*
 * Keeps one in-memory store per object type, with a list, an ID index and an optional lower-cased
 * name index, and saves it to and loads it from XML under DataLookup.DataDirectory. Each closed
 * type gets one shared instance, created and registered with DataLookup by the static constructor.
 * Add, update and delete go through AddObject and DeleteObject, which keep the three collections
 * in step and mark the data as changed. When DataLookup.SaveTempObjects is on, each change is also
 * written to a per-object file in the tmp folder. LoadXml replays those files after the main load,
 * and SaveXml deletes them once the whole list is written.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using XmlDB;

namespace XmlDB
{
	// Container for all objects of a particular type (which must be derived from IDObject)
	// That is, allows us to lookup objects by their type and their ID, giving us a single location to retrieve them from
	// Type name is used as the filename to save to
	// Works with ExtendedXmlSerializer to save & load objects

	public class IDLookup<T> : IIDLookup where T : IDObject
	{
		/// <summary>
		/// The shared per-type instance, set once by the static constructor.
		/// </summary>
		private static IDLookup<T> instance;
		public static IDLookup<T> Lookup
		{
			get { return instance; }
		}


		public string ObjectName
		{
			get { return objectName; }
            set { objectName = value; }
		}


		private bool canAlias;
		public bool CanAlias
		{
			get { return canAlias; }
			set { canAlias = value; }
		}


		/// <summary>
		/// SaveXml(false) returns at once while this is false, so a change that skips AddObject or
		/// DeleteObject is not written.
		/// </summary>
		private bool dataChanged = false;
        public bool DataChanged
		{
			get { return dataChanged; }
			set { dataChanged = value; }
		}


		private bool saveIndividually = false;
		public bool SaveIndividually
		{
			get { return saveIndividually; }
			set { saveIndividually = value; }
		}


		private bool doNameLookup = false;
		public bool DoNameLookup
		{
			get { return doNameLookup; }
			set { doNameLookup = value; }
		}


		private bool keepObjectsSorted = true;
		public bool KeepObjectsSorted
		{
			get { return keepObjectsSorted; }
			set { keepObjectsSorted = value; }
		}


		/// <summary>
		/// Master collection returned by GetObjects; the two dictionaries index the same instances.
		/// </summary>
		protected List<T> objects = new List<T>();
		protected Dictionary<Guid, T> objectsByID = new Dictionary<Guid, T>();
		/// <summary>
		/// Keys are lower-cased names and, for plural objects, plural names, so name lookups ignore
		/// case; it is only filled while doNameLookup is set.
		/// </summary>
		protected Dictionary<string, T> objectsByName = new Dictionary<string, T>();


		private ExtendedXmlSerializer xmlSerializer = new ExtendedXmlSerializer();


		string objectName = string.Empty;


		/// <summary>
		/// Runs before the first use of the static members, such as Lookup or Register, so every
		/// type that is touched gets its lookup registered with DataLookup.
		/// </summary>
		static IDLookup()
		{
			instance = new IDLookup<T>();
			DataLookup.AddLookup(typeof(T), instance);
		}

		
		public IDLookup()
		{
			// The type name prefixes every file this lookup touches: "<name>.xml", the "<name>"
			// folder and "tmp/<name>-<guid>.xml".
			objectName = typeof(T).UnderlyingSystemType.Name;
		}


		/// <summary>
		/// The body is empty; calling it only forces the static constructor to run and register the
		/// lookup.
		/// </summary>
		public static void Register()
		{
		}


		public T this[Guid id]
		{
			get
			{
				return GetObject(id);
			}
		}


		public T this[string name]
		{
			get
			{
				return GetObject(name);
			}
		}


		public IDObject GetIDObject( Guid id)
		{
			if (objectsByID.ContainsKey(id))
				return objectsByID[id];
			else
				return null;
		}

		public System.Collections.IList GetIDObjects()
		{
			return GetObjects();
		}

		public void AddObject(IDObject obj)
		{
			AddObject(obj as T);
		}
		public void UpdateObject(IDObject obj)
		{
			UpdateObject(obj as T);
		}
		public void SaveObject(IDObject obj)
		{
			SaveObject(obj as T);
		}
		public void DeleteObject(IDObject obj)
		{
			DeleteObject(obj as T);
		}


		public void AddObject(T obj)
		{
			AddObject(obj, true, true, false);
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate ID or lower-cased name, so an object must not be
		/// added twice without a DeleteObject in between. addToList is false when the list already
		/// holds the object, as in LoadXml after deserializing a whole list.
		/// </summary>
		public virtual void AddObject(T obj, bool addToList, bool saveTempObject, bool suppressSort)
		{
			objectsByID.Add(obj.ID, obj);

			if (obj is IDNameObject && doNameLookup)
			{
				objectsByName.Add((obj as IDNameObject).Name.ToLower(), obj);

				if (obj is IDNamePluralObject)
				{
					IDNamePluralObject pluralObj = obj as IDNamePluralObject;
					if (!String.IsNullOrEmpty(pluralObj.NamePlural) && pluralObj.NamePlural != pluralObj.Name)
						objectsByName.Add((pluralObj.NamePlural).ToLower(), obj);
				}
			}

			if (addToList)
				objects.Add(obj);

			// Temp files stand in for unsaved whole-list changes, so they are skipped when each
			// object has its own file.
			if (!saveIndividually)
			{
				if (saveTempObject)
					SaveTempObject(obj);
			}

			if (!suppressSort)
				SortObjects();

			// Objects loaded from disk have IsNew cleared first, so loading alone does not mark
			// the data as changed.
			if (obj.IsNew)
				dataChanged = true;
		}


		public void UpdateObject(T obj)
		{
			// Re-indexing by delete then add picks up a changed Name; the delete writes an empty
			// temp marker, which the add then overwrites with the object.
			DeleteObject(obj);
			AddObject(obj, true, true, false);
		}


		// does not maintain reference integrity of class instances being pointed to
		public void SaveObject(T obj)
		{
			// The first save of an object goes through AddObject; later saves replace it. IsNew is
			// cleared at the end so the next save takes the update path.
			if (obj.IsNew)
				AddObject(obj);
			else
				UpdateObject(obj);

			// called whether temp saves are enabled or not
			if (SaveIndividually)
			{
				// Named objects are stored as "<Name>.xml" in the type's folder, others as
				// "<guid>.xml".
				if (obj is IDNameObject)
					SaveObjectToFile(obj, Path.Combine(DataLookup.DataDirectory, ObjectName, (obj as IDNameObject).Name + ".xml"));
				else
					SaveObjectToFile(obj, Path.Combine(DataLookup.DataDirectory, ObjectName, obj.ID.ToString() + ".xml"));
			}

			obj.IsNew = false;
		}


		// does not maintain reference integrity of class instances being pointed to
		public virtual void DeleteObject(T obj)
		{
			DeleteObject(obj, true);
		}

		public virtual void DeleteObject(T obj, bool saveTempObject)
		{
			if (objectsByID.ContainsKey(obj.ID))
				objectsByID.Remove(obj.ID);

			DataLookup.RemoveDictionaryValue(objectsByName, obj);
			DataLookup.RemoveListValue(objects, obj);

			// An empty temp file marks the object as deleted for LoadTempObjects; otherwise any
			// pending temp file is removed.
			if (!saveIndividually && saveTempObject)
				SaveTempObject(obj, true);
			else
				DeleteTempObject(obj);

			dataChanged = true;
		}


		public T GetObject(Guid id)
		{
			if (objectsByID.ContainsKey(id))
				return objectsByID[id];
			else
				return null;
		}

		public T GetObject(string name)
		{
			return GetObject(name, false);
		}

		/// <summary>
		/// With aliasing on and followAlias true, a name whose AliasFor is set resolves to the
		/// target by ID. For example, "colour" with AliasFor set to the ID of "color" returns the
		/// "color" object. Only one hop is followed, because the ID lookup does not check aliases.
		/// </summary>
		public T GetObject(string name, bool followAlias)
		{
			if (!doNameLookup)
				throw new InvalidOperationException("Name lookups are disabled for this class");

			name = name.ToLower();

			if (objectsByName.ContainsKey(name))
			{
				T obj = objectsByName[name];

				var nameObject = obj as IDNameObject;

				if (canAlias)
				{
					if (followAlias && nameObject.AliasFor != Guid.Empty)
						return GetObject(nameObject.AliasFor);
				}

				return obj;
			}
			else
				return null;
		}


		public List<T> GetObjects()
		{
			return objects;
		}


		public void LoadXml()
		{
			LoadXml(null);
		}

        public void LoadXml(XmlDocument xmlDoc)
        {
            // A load replaces all current contents.
            objects.Clear();
            objectsByID.Clear();
            objectsByName.Clear();

            // Individual mode reads every .xml file in the type's folder as one object; each is
            // added to the list, without temp saves or a sort per file.
            if (xmlDoc == null && saveIndividually)
            {
                string dir = Path.Combine(DataLookup.DataDirectory, objectName);
                string[] filenames = Directory.GetFiles(dir, "*.xml");

                foreach (string filename in filenames)
                {
                    using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        T obj = (T)xmlSerializer.Deserialize(fs, typeof(T));
                        obj.IsNew = false;
                        AddObject(obj, true, false, true);		// don't save temp object!
                        fs.Close();
                    }
                }
            }
            else
            {
                if (xmlDoc != null)
                {
                    // load from XmlDocument
                    objects = (List<T>)xmlSerializer.Deserialize(xmlDoc);
                }
                else
                {
                    // load from file
                    string filename = Path.Combine(DataLookup.DataDirectory, objectName + ".xml");

                    if (!File.Exists(filename))
                        return;

                    using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        objects = (List<T>)xmlSerializer.Deserialize(fs);
                        fs.Close();
                    }
                }

                // The list already holds these objects, so only the indexes are filled.
                foreach (T obj in objects)
                {
                    obj.IsNew = false;
                    AddObject(obj, false, false, true);
                }
            }

            // Temp files from a session that never reached SaveXml are applied on top of the main
            // file. Any such file marks the data as changed, so the next SaveXml writes the merged
            // state.
            if (LoadTempObjects())
                dataChanged = true;
        }


		public T LoadObjectFromFile(string filename)
		{
			using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				T obj = (T)xmlSerializer.Deserialize(fs, typeof(T));

				// Applies every reference the serializer has collected so far, not only those from
				// this file.
				ResolveReferences();

				return obj;
			}
		}


		public void ResolveReferences()
		{
			// Used as a set so that each referencing object gets PostResolveReferences once, even
			// when it has several references.
			Dictionary<IDObject, bool> referencingObjects = new Dictionary<IDObject, bool>();

			// loop through each of the references that doesn't require dynamically growing an array
			foreach (ObjectReference reference in xmlSerializer.ObjectReferences)
			{
				// Each ID is resolved through the lookup registered for the property's type; an
				// unknown ID sets null.
				reference.PropertyStructure.SetValue(reference.ReferencingObject, DataLookup.GetLookup(reference.PropertyStructure.Type).GetIDObject(reference.ObjectID));

				if ((reference.ReferencingObject as IDObject) != null && !referencingObjects.ContainsKey(reference.ReferencingObject as IDObject))
					referencingObjects.Add(reference.ReferencingObject as IDObject, true);
			}

			// loop through the references that do require dynamically growing an array
			System.Collections.IList objList;

			foreach (ObjectReferenceList referenceList in xmlSerializer.ObjectReferenceLists)
			{
				// An array is built at the full ID count and filled by index; other types are
				// created empty and must implement IList, with the element type taken from the
				// first generic argument.
				if (referenceList.PropertyStructure.Type.IsArray)
				{
					var lookup = DataLookup.GetLookup(referenceList.PropertyStructure.Type.GetElementType());

					objList = Array.CreateInstance(referenceList.PropertyStructure.Type.GetElementType(), referenceList.ObjectIDs.Count);

					int i = 0;
					foreach (Guid id in referenceList.ObjectIDs)
					{
						objList[i] = lookup.GetIDObject(id);
						i++;
					}
				}
				else
				{
					var lookup = DataLookup.GetLookup(referenceList.PropertyStructure.Type.GetGenericArguments()[0]);
					objList = (System.Collections.IList)Activator.CreateInstance(referenceList.PropertyStructure.Type);

					foreach (Guid id in referenceList.ObjectIDs)
						objList.Add(lookup.GetIDObject(id));
				}

				referenceList.PropertyStructure.SetValue(referenceList.ReferencingObject, objList);

				if ((referenceList.ReferencingObject as IDObject) != null && !referencingObjects.ContainsKey(referenceList.ReferencingObject as IDObject))
					referencingObjects.Add(referenceList.ReferencingObject as IDObject, true);
			}

			// "flush" any tagged objects
			foreach (IDObject obj in referencingObjects.Keys)
				obj.PostResolveReferences();

			// Cleared so a later resolve does not apply the same references again.
			xmlSerializer.ClearReferenceLists();
		}


		public void SortObjects()
		{
			// Only types implementing IComparable are sorted; for IDNameObject that means by Name.
			if (keepObjectsSorted && typeof(IComparable).IsAssignableFrom(typeof(T)))
				objects.Sort();
		}


		public void SaveXml()
		{
			SaveXml(false);
		}

		public void SaveXml(bool force)
		{
			if (!dataChanged && !force)
				return;

			if (saveIndividually)
				throw new InvalidOperationException("Saving individually not yet supported");

			string filename = Path.Combine(DataLookup.DataDirectory, objectName + ".xml");
			string tempFilename = Path.Combine(DataLookup.DataDirectory, objectName + ".tmp");

			// The previous file is kept as ".bak" and the new list is written to ".tmp" first, so
			// a failed serialize leaves the old file in place.
			if (File.Exists(filename))
				File.Copy(filename, filename + ".bak", true);

			using (FileStream fs = File.Create(tempFilename))
			{
				xmlSerializer.Serialize(objects, fs);
				fs.Close();
			}

			if (File.Exists(filename))
				File.Delete(filename);

			File.Move(tempFilename, filename);

			// The main file now holds every change the temp files recorded.
			DeleteTempFiles();

			dataChanged = false;
		}

		/// <summary>
		/// Writes through "&lt;filename&gt;.tmp" and replaces the target, then removes any leftover
		/// temp file. Any failure is rethrown as a new Exception that carries the original one's
		/// text.
		/// </summary>
		public void SaveObjectToFile(T obj, string filename)
		{
			bool success = false;
			string tempFilename = filename + ".tmp";
			Exception saveException = null;

			try
			{
				using (FileStream fs = File.Create(tempFilename))
				{
					xmlSerializer.Serialize(obj, fs);
					fs.Close();
				}

				if (File.Exists(filename))
					File.Delete(filename);

				File.Move(tempFilename, filename);

				success = true;
			}
			catch (Exception e)
			{
				saveException = e;
			}

			if (File.Exists(tempFilename))
				File.Delete(tempFilename);

			if (!success)
				throw new Exception("Failed to save object to file: " + filename + ". Exception was " + saveException.ToString());
		}

		private void SaveTempObject(T obj)
		{
			SaveTempObject(obj, false);
		}

		private void SaveTempObject(T obj, bool isDeleted)
		{
			if (!DataLookup.SaveTempObjects)
				return;

			string tempPath = Path.Combine(DataLookup.DataDirectory, "tmp");
			string tempFilename = Path.Combine(tempPath, objectName + "-" + obj.ID.ToString() + ".xml");
			// FileMode.Create truncates, so a deleted object leaves a zero-length file at its
			// path.
			using (FileStream fs = File.Open(tempFilename, FileMode.Create, FileAccess.Write))
			{
				if (!isDeleted)
					xmlSerializer.Serialize(obj, fs);

				fs.Close();
			}
		}


		private void DeleteTempObject(T obj)
		{
			if (!DataLookup.SaveTempObjects)
				return;

			string tempPath = Path.Combine(DataLookup.DataDirectory, "tmp");
			string tempFilename = Path.Combine(tempPath, objectName + "-" + obj.ID.ToString() + ".xml");

			if (File.Exists(tempFilename))
				File.Delete(tempFilename);
		}


		private bool LoadTempObjects()
		{
			if (!DataLookup.SaveTempObjects)
				return false;

			bool tempLoaded = false;

			string tempPath = Path.Combine(DataLookup.DataDirectory, "tmp");
			if (!Directory.Exists(tempPath))
				Directory.CreateDirectory(tempPath);

			string[] filenames = Directory.GetFiles(tempPath, objectName + "-*.xml");

			foreach (string filename in filenames)
			{
				FileInfo fi = new FileInfo(filename);

				// A zero-length file records a deletion. If the object is still loaded,
				// DeleteObject(obj, false) removes it and also deletes the marker through
				// DeleteTempObject; otherwise only the marker is removed.
				if (fi.Length == 0)
				{
					// The name is objectName-guid, and a Guid string itself contains dashes, so the
					// Guid is all that follows the type name and its dash.
					Guid id = new Guid(Path.GetFileNameWithoutExtension(filename).Substring(objectName.Length + 1));
					var obj = GetObject(id);

					if (obj != null)
						DeleteObject(obj, false);
					else
						File.Delete(filename);
				}
				else
				{
					T obj;
					using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						obj = (T)xmlSerializer.Deserialize(fs, typeof(T));
						fs.Close();
					}

					// A saved change to a known ID replaces the loaded object; an unknown ID is
					// added as new.
					if (IDLookup<T>.Lookup.GetObject(obj.ID) != null)
					{
						// also used to maintain a "IsNew" object that has since been saved, but has changes
						obj.IsNew = false;
						UpdateObject(obj);
					}
					else
					{
						// Add a new object
						AddObject(obj, true, false, false);		// don't save temp object!
					}
				}

				tempLoaded = true;
			}

			return tempLoaded;
		}


		private void DeleteTempFiles()
		{
			// The tmp folder is made only by a load with temp saves on; without it there is nothing
			// to delete.
			if (!Directory.Exists(Path.Combine(DataLookup.DataDirectory, "tmp")))
				return;

			string[] filenames = Directory.GetFiles(Path.Combine(DataLookup.DataDirectory, "tmp"), objectName + "-*.xml");

			foreach (string filename in filenames)
				File.Delete(filename);
		}
	}
}
