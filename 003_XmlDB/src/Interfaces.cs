using System;

namespace XmlDB
{
	public interface IIDLookup
	{
		/// <summary>
		/// Exposed so callers can tell whether a type saves as one file per object or as one shared
		/// file.
		/// </summary>
		bool SaveIndividually { get; }

		IDObject GetIDObject(Guid id);
		System.Collections.IList GetIDObjects();

		void AddObject(IDObject obj);
		void UpdateObject(IDObject obj);
		void SaveObject(IDObject obj);
		void DeleteObject(IDObject obj);

		void LoadXml();
		void ResolveReferences();

		void SortObjects();

		void SaveXml();
		void SaveXml(bool force);
	}


	// This defines a contract for the objects to implement as well as some default handling of this (in the base class for the ones)
	public interface IPostLoadObject
	{
		void PostLoad();
		void PreSave();
	}


	public interface IReferenceableObject
	{
		Guid ID { get; }
	}


	// Used only internally
	public interface IPropertyOrFieldStructure
	{
		string Name { get; }
		Type Type { get; }

		/// <summary>
		/// Marks a member that is written as an ID and later resolved to the object it names.
		/// </summary>
		bool IsIDReference { get; set; }

		object GetValue(object srcObject);
		void SetValue(object srcObject, object value);
	}
}
