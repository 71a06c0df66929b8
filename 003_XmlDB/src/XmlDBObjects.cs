using System;
using System.Xml.Serialization;
using XmlDB;

namespace XmlDB
{
	// Inherited by all classes that can be saved to (or loaded from) an XML file
	public interface IXmlDBObject
	{
		void Save();
		void Delete();
	}


    [Serializable]
    public class IDObject : IXmlDBObject, IReferenceableObject, IPostLoadObject
    {
        /// <summary>
        /// Every new object gets a fresh Guid; loading sets ID from the file.
        /// </summary>
        protected Guid id = Guid.NewGuid();
        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        protected bool isNew = true;
        /// <summary>
        /// Not serialized, so loaded objects come back with IsNew true until the lookup clears it.
        /// </summary>
        [XmlIgnore]
        public bool IsNew
        {
            get { return isNew; }
            set { isNew = value; }
        }

        public IIDLookup GetLookup()
        {
            // Goes through DataLookup by the runtime type, so a subclass goes to its own lookup.
            return DataLookup.GetLookup(GetType().UnderlyingSystemType);
        }

        public virtual void Save()
        {
            GetLookup().SaveObject(this);
        }
        public virtual void Delete()
        {
            GetLookup().DeleteObject(this);
        }


        public virtual void PostLoad() { }
        public virtual void PreSave() { }

        public virtual void PostResolveReferences() { }
	}
	

	// Base object that can be used for all classes that need to be linked via ID and/or Name
	// Name is used in XmlDB's internal lookups
	public class IDNameObject : IDObject, IComparable
	{
		protected string name = string.Empty;
		public string Name
		{
			get { return name; }
			set { name = value; }
		}


		protected Guid aliasFor = Guid.Empty;
		public Guid AliasFor
		{
			get { return aliasFor; }
			set { aliasFor = value; }
		}


		public virtual int CompareTo(object obj)
		{
			// Sorts by Name with the current culture's comparison; comparing to a non-IDNameObject
			// throws InvalidCastException.
			return Name.CompareTo(((IDNameObject)obj).Name);
		}
	}


	// Base object that can be used when objects need a plural 
	// Used in XmlDB's internal lookups
	public class IDNamePluralObject : IDNameObject
	{
		/// <summary>
		/// Empty by default, which AddObject treats as no plural.
		/// </summary>
		protected string namePlural = string.Empty;
		public string NamePlural
		{
			get { return namePlural; }
			set { namePlural = value; }
		}
	}
}
