/*
 * Writes object graphs to indented UTF-8 XML and reads them back, using reflection data cached per
 * type in TypeStructure. Serialize opens a root element named after the type, then SerializeObject
 * and SerializeProperties walk the graph: one element per saved member, list items as child
 * elements, simple values as text through the type's converter, and members marked ReferenceByID
 * as bare GUIDs. Deserialize reverses this. It does not set ID-reference members; it queues them,
 * with holder, member and GUID, in ObjectReferences and ObjectReferenceLists. Those lists keep
 * growing across calls until ClearReferenceLists.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

namespace XmlDB
{
	/// <summary>
	/// Class for serializing objects to and from XML
	/// </summary>
	public class ExtendedXmlSerializer
	{
		/// <summary>
		/// Shared by all instances and searched in order by GetType. An assembly must be listed
		/// here before type names from it that a file carries (root, ArrayOf or xsi:type) can be
		/// resolved; single-dot System names are the exception.
		/// </summary>
		private static List<AssemblyName> referencedAssemblies = new List<AssemblyName>();
		/// <summary>
		/// Per-instance caches: reflection results by type, and type names mapped to resolved
		/// types, including null for names that failed.
		/// </summary>
		private Dictionary<Type, TypeStructure> typeStructures = new Dictionary<Type, TypeStructure>();
		private Dictionary<string, Type> resolvedTypes = new Dictionary<string, Type>();

		/// <summary>
		/// Filled only by DeserializeObjectProperties, one entry per ID-reference member met, and
		/// kept until ClearReferenceLists.
		/// </summary>
		private List<ObjectReference> objectReferences = new List<ObjectReference>();
		private List<ObjectReferenceList> objectReferenceLists = new List<ObjectReferenceList>();

		public List<ObjectReference> ObjectReferences
		{
			get { return objectReferences; }
		}

		public List<ObjectReferenceList> ObjectReferenceLists
		{
			get { return objectReferenceLists; }
		}

		public static List<AssemblyName> ReferencedAssemblies
		{
			get { return referencedAssemblies; }
			set { referencedAssemblies = value; }
		}

		/// <summary>
		/// Clears the object reference lists
		/// </summary>
		public void ClearReferenceLists()
		{
			objectReferences.Clear();
			objectReferenceLists.Clear();
		}

		/// <summary>
		/// Serializes an object to a stream
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="outputStream"></param>
		public void Serialize(object obj, Stream outputStream)
		{
			// The writer is flushed at the end but never closed, so the stream stays open for the
			// caller.
			System.Xml.XmlTextWriter xmlWriter = new XmlTextWriter(outputStream, Encoding.UTF8);
			xmlWriter.Formatting = Formatting.Indented;

			xmlWriter.WriteStartDocument();

			// Get the object type
			Type type = obj.GetType();

			// Load the data from the type's structure
			TypeStructure typeStructure = GetTypeStructure(type);

			string rootElementName = type.FullName;

			// A list root is named ArrayOf plus the item type's full name, e.g.
			// ArrayOfSystem.Int32 for a List<int>; Deserialize strips the seven-letter prefix to
			// find the item type.
			if (typeStructure.IsIList)
			{
				rootElementName = "ArrayOf" + typeStructure.ListType.FullName;
			}

			xmlWriter.WriteStartElement(rootElementName);

			xmlWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			xmlWriter.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");

			// Start writing the object
			SerializeObject(obj, xmlWriter, null, false, false);

			// WriteEndDocument also closes the root element still open from above.
			xmlWriter.WriteEndDocument();
			xmlWriter.Flush();
		}

		/// <summary>
		/// expectedType gives the type when obj is null and names mismatched list items; outputType
		/// wraps the value in its own element, as list items need; outputAsIDReference writes the
		/// object as its ID text.
		/// </summary>
		private void SerializeObject(object obj, XmlTextWriter xmlWriter, Type expectedType, bool outputType, bool outputAsIDReference)
		{
			// PreSave runs before any of the object's data is read.
			if (obj is IPostLoadObject)
			{
				(obj as IPostLoadObject).PreSave();
			}

			Type objType = expectedType;
			if (obj != null)
			{
				objType = obj.GetType();
			}

			TypeStructure typeStructure = GetTypeStructure(objType);

			if (outputType)
			{
				if (typeStructure.IsIList)
				{
					xmlWriter.WriteStartElement("ArrayOf" + typeStructure.ListType.FullName);
				}
				else if (expectedType != null && objType != expectedType && !outputAsIDReference)
				{
					// An item whose runtime type differs from the list's item type keeps the item
					// type's name and records its real type in xsi:type, which DeserializeObject
					// reads first. ID items skip this because only the GUID is stored.
					xmlWriter.WriteStartElement(expectedType.Name);
					xmlWriter.WriteAttributeString("xsi", "type", null, objType.FullName);
				}
				else
				{
					xmlWriter.WriteStartElement(objType.Name);
				}
			}

			// A null value becomes an element with xsi:nil="true"; a null single ID reference
			// instead reaches the Guid.Empty branch below.
			if (obj == null && !outputAsIDReference)
			{
				xmlWriter.WriteAttributeString("xsi", "nil", null, "true");
			}
			else if (typeStructure.IsIList)
			{
				// A list of references passes the flag down, so each item is written as just its
				// ID; a null list of references is written with no items and loads back empty.
				foreach (object curObj in (System.Collections.IList)obj ?? new object[0])
				{
					SerializeObject(curObj, xmlWriter, typeStructure.ListType, true, outputAsIDReference);
				}
			}
			else if (outputAsIDReference)
			{
				if (obj == null)
				{
					// A null reference is written as Guid.Empty, and loading queues an
					// ObjectReference holding that empty ID.
					xmlWriter.WriteString(Guid.Empty.ToString());
				}
				else
				{
					// This is a cast, so a member marked ReferenceByID must hold an
					// IReferenceableObject or an InvalidCastException is thrown.
					xmlWriter.WriteString(((IReferenceableObject)obj).ID.ToString());
				}
			}
			else if (typeStructure.SerializesToString)
			{
				// Strings, numbers, GUIDs, enums, vectors and colors end up here as element text.
				xmlWriter.WriteString(typeStructure.GetObjectAsString(obj));
			}
			else
			{
				// Other objects get one child element per saved member, inside whatever element
				// the caller opened.
				SerializeProperties(obj, typeStructure, xmlWriter);
			}

			if (outputType)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private void SerializeProperties(object obj, TypeStructure typeStructure, XmlTextWriter xmlWriter)
		{
			object curObject;
			Type curObjectType;

			// Members follow TypeStructure order, properties before fields, and each one gets an
			// element even when null.
			foreach (IPropertyOrFieldStructure propStructure in typeStructure.PropertyStructures)
			{
				curObject = propStructure.GetValue(obj);

				xmlWriter.WriteStartElement(propStructure.Name);

				if (propStructure.IsIDReference)
				{
					// The declared type is passed so that a null value still gets a type
					// structure; outputType is false because this member element already wraps the
					// value.
					SerializeObject(curObject, xmlWriter, propStructure.Type, false, propStructure.IsIDReference);
				}
				else if (curObject == null)
				{
					xmlWriter.WriteAttributeString("xsi", "nil", null, "true");
				}
				else
				{
					curObjectType = curObject.GetType();

					// When the runtime type differs from the declared one, e.g. a subclass in a
					// base-class property, xsi:type records its full name so loading creates the
					// subclass.
					if (curObjectType != propStructure.Type)
					{
						xmlWriter.WriteAttributeString("xsi", "type", null, curObjectType.FullName);
					}

					SerializeObject(curObject, xmlWriter, null, false, propStructure.IsIDReference);
				}

				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Deserializes an object from a stream
		/// </summary>
		/// <param name="inputStream"></param>
		/// <returns></returns>
		public object Deserialize(Stream inputStream)
		{
			return Deserialize(inputStream, null);
		}

		/// <summary>
		/// Deserializes an object from a stream
		/// </summary>
		/// <param name="inputStream"></param>
		/// <param name="expectedType"></param>
		/// <returns></returns>
		public object Deserialize(Stream inputStream, Type expectedType)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external resources the document names, such as DTDs, are not
			// fetched.
			doc.XmlResolver = null;

			doc.Load(inputStream);

			return Deserialize(doc, expectedType);
		}

		/// <summary>
		/// Deserializes an object from an XML document
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		public object Deserialize(XmlDocument doc)
		{
			return Deserialize(doc, null);
		}

		/// <summary>
		/// Deserializes an object from an XmlDocument
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="expectedType">Expected type, used for override purposes</param>
		/// <returns></returns>
		public object Deserialize(XmlDocument doc, Type expectedType)
		{
			// Any ArrayOf root loads as a List<T> of the item type, even if an array was saved;
			// expectedType is ignored on this path.
			if (doc.DocumentElement.Name.StartsWith("ArrayOf"))
			{
				string typeName = doc.DocumentElement.Name.Substring(7, doc.DocumentElement.Name.Length - 7);

				Type listType = GetType(typeName);

				IList obj = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(listType));

				// Items are read by position, and their element names are not checked.
				foreach (XmlElement subNode in doc.DocumentElement.ChildNodes)
				{
					obj.Add(DeserializeObject(subNode, listType));
				}

				return obj;
			}
			else
			{
				// Without an expected type the root element's name, the type's full name as
				// Serialize writes it, gives the type.
				return DeserializeObject(doc.DocumentElement, expectedType ?? GetType(doc.DocumentElement.Name));
			}
		}

		private object DeserializeObject(XmlElement xmlElement, Type expectedType)
		{
			object obj = null;

			// Deserialize the element to the object
			XmlAttribute nilAttribute = xmlElement.Attributes["xsi:nil"];
			// xsi:nil is matched by its prefixed name, so the file must use the xsi prefix as
			// Serialize writes it; bool.Parse throws on anything but true or false, in any case.
			if (nilAttribute != null && bool.Parse(nilAttribute.Value))
			{
				return null;
			}

			Type objType = expectedType;

			XmlAttribute typeAttribute = xmlElement.Attributes["xsi:type"];
			// xsi:type takes precedence over expectedType.
			if (typeAttribute != null)
			{
				objType = GetType(typeAttribute.Value);
			}

			TypeStructure typeStructure = GetTypeStructure(objType);

			if (typeStructure.IsIList)
			{
				IList list = null;

				if (objType.IsArray)
				{
					// Arrays are sized from the child count first, then filled by index in
					// document order.
					list = Array.CreateInstance(typeStructure.ListType, xmlElement.ChildNodes.Count);

					int i = 0;

					foreach (XmlElement subNode in xmlElement.ChildNodes)
					{
						list[i++] = DeserializeObject(subNode, typeStructure.ListType);
					}
				}
				else
				{
					// Other lists are created with their own parameterless constructor and
					// appended to.
					list = (IList)Activator.CreateInstance(objType);

					foreach (XmlElement subNode in xmlElement.ChildNodes)
					{
						list.Add(DeserializeObject(subNode, typeStructure.ListType));
					}
				}

				obj = list;
			}
			else if (typeStructure.SerializesToString)
			{
				// The type's converter parses InnerText; for a Vector2, "1.5,2" gives X 1.5 and Y
				// 2.
				obj = typeStructure.GetObjectFromString(xmlElement.InnerText);
			}
			else
			{
				// Complex types need a public parameterless constructor, and members missing from
				// the XML keep the values it sets.
				obj = Activator.CreateInstance(objType);

				DeserializeObjectProperties(obj, typeStructure, xmlElement);
			}

			// PostLoad runs after all members are set, while ID-reference members are still unset
			// by this class because they were only queued.
			if (obj is IPostLoadObject)
			{
				(obj as IPostLoadObject).PostLoad();
			}

			return obj;
		}

		/// <summary>
		/// Deserializes an object's properties
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="typeStructure"></param>
		/// <param name="xmlElement"></param>
		public void DeserializeObjectProperties(object obj, TypeStructure typeStructure, XmlElement xmlElement)
		{
			XmlElement curElement;

			foreach (IPropertyOrFieldStructure propStructure in typeStructure.PropertyStructures)
			{
				// A bare name selects the first child element of that name; if none exists, the
				// member is left untouched.
				curElement = (XmlElement)xmlElement.SelectSingleNode(propStructure.Name);

				if (curElement != null)
				{
					if (propStructure.IsIDReference)
					{
						// An ID-reference list is read as List<Guid> whatever its declared type,
						// one GUID per item element, and queued with its holder and member.
						TypeStructure curTypeStructure = GetTypeStructure(propStructure.Type);
						if (curTypeStructure.IsIList)
						{
							ObjectReferenceList curListReference = new ObjectReferenceList(obj, propStructure, (List<Guid>)DeserializeObject(curElement, typeof(List<Guid>)));
							objectReferenceLists.Add(curListReference);
						}
						else
						{
							// A single ID reference is read as one Guid; a Guid.Empty saved for
							// null is queued as well.
							ObjectReference curReference = new ObjectReference(obj, propStructure, (Guid)DeserializeObject(curElement, typeof(Guid)));
							objectReferences.Add(curReference);
						}
					}
					else
					{
						propStructure.SetValue(obj, DeserializeObject(curElement, propStructure.Type));
					}
				}
			}
		}

		private TypeStructure GetTypeStructure(Type type)
		{
			// Each structure is built once per type per serializer instance and reused afterwards.
			if (typeStructures.ContainsKey(type))
			{
				return typeStructures[type];
			}
			else
			{
				TypeStructure typeStructure = new TypeStructure(type);

				typeStructures[type] = typeStructure;

				return typeStructure;
			}
		}

		private Type GetType(string typeName)
		{
			if (resolvedTypes.ContainsKey(typeName))
			{
				return resolvedTypes[typeName];
			}

			// First, check if this is a system type
			if (typeName.StartsWith("System") && typeName.IndexOf('.') == typeName.LastIndexOf('.'))
			{
				// Names with one dot, like System.Int32, go straight to Type.GetType, and these
				// results are not cached. Names with more dots, like System.Collections.Generic
				// ones, fall through to the assembly search.
				return Type.GetType(typeName);
			}

			string testForType;

			foreach (AssemblyName curAssemblyName in referencedAssemblies)
			{
				testForType = typeName;

				// A name without the assembly name as prefix gets it added, so with an assembly
				// named Game, both Item and Game.Item are tried as Game.Item, qualified by the
				// assembly's full display name.
				if (!testForType.StartsWith(curAssemblyName.Name + "."))
				{
					testForType = curAssemblyName.Name + "." + testForType;
				}

				Type type = Type.GetType(testForType + ", " + curAssemblyName);
				if (type != null)
				{
					resolvedTypes[typeName] = type;
					return type;
				}
			}

			// A failed name is cached as null, so later lookups of it return null at once without
			// searching.
			resolvedTypes[typeName] = null;
			return null;
		}
	}
}
