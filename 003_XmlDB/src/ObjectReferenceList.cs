/*
 * Records a pending list of ID references found while loading: the holding object, the list member
 * to fill, and the GUIDs in file order, one per saved item. ExtendedXmlSerializer adds these to
 * its ObjectReferenceLists.
 */
using System;
using System.Collections.Generic;

namespace XmlDB
{
	public class ObjectReferenceList
	{
		private object referencingObject;
		private IPropertyOrFieldStructure propertyStructure;
		private List<Guid> objectIDs;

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

		public List<Guid> ObjectIDs
		{
			get { return objectIDs; }
			set { objectIDs = value; }
		}

		public ObjectReferenceList(object referencingObject, IPropertyOrFieldStructure propertyStructure, List<Guid> objectIDs)
		{
			this.referencingObject = referencingObject;
			this.propertyStructure = propertyStructure;
			this.objectIDs = objectIDs;
		}
	}
}
