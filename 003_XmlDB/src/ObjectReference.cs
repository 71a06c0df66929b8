/*
 * Records one pending ID reference found while loading: the object that holds it, the member to
 * fill, and the GUID read from the XML. That GUID is Guid.Empty when the reference was saved as
 * null.
 */
using System;

namespace XmlDB
{
	public class ObjectReference
	{
		private object referencingObject;
		private IPropertyOrFieldStructure propertyStructure;
		private Guid objectID;

		public object ReferencingObject
		{
			get { return referencingObject; }
			set { referencingObject = value; }
		}

		public IPropertyOrFieldStructure PropertyStructure
		{
			get { return propertyStructure; }
			set { propertyStructure = value; }
		}

		public Guid ObjectID
		{
			get { return objectID; }
			set { objectID = value; }
		}

		public ObjectReference(object referencingObject, IPropertyOrFieldStructure propertyStructure, Guid objectID)
		{
			this.referencingObject = referencingObject;
			this.propertyStructure = propertyStructure;
			this.objectID = objectID;
		}
	}
}
