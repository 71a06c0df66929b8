using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections;

namespace XmlDB
{
	/// <summary>
	/// Class for storing the structure of a serialized type
	/// </summary>
	public class TypeStructure
	{		
		private Type type;
		private List<IPropertyOrFieldStructure> propertyStructures;
		private bool serializesToString = false;
		private bool isIList = false;
		private Type listType;

		/// <summary>
		/// Set only for string-convertible types; otherwise it stays null.
		/// </summary>
		private XBOXTypeConverter typeConverter;

		/// <summary>
		/// Type for this structure
		/// </summary>
		public Type Type
		{
			get { return type; }
		}

		/// <summary>
		/// List of property structures
		/// </summary>
		public List<IPropertyOrFieldStructure> PropertyStructures
		{
			get { return propertyStructures; }
		}

		/// <summary>
		/// Determines whether this object can serialize directly to a string
		/// </summary>
		public bool SerializesToString
		{
			get { return serializesToString; }
		}

		/// <summary>
		/// Determines whether this object is an IList or an array
		/// </summary>
		public bool IsIList
		{
			get { return isIList; }
			set { isIList = value; }
		}

		/// <summary>
		/// Type for the IList
		/// </summary>
		public Type ListType
		{
			get { return listType; }
			set { listType = value; }
		}

		public TypeStructure(Type type)
		{
			this.type = type;				

			// The converter check comes first, so a type with a converter is written as a string
			// even if it is also a list.
			XBOXTypeConverter typeConverter = XBOXTypeDescriptor.GetConverter(type);

			if (typeConverter.CanConvertFrom(typeof(string)) && typeConverter.CanConvertTo(typeof(string)))
			{
				serializesToString = true;
				this.typeConverter = typeConverter;
				return;
			}

			if (typeof(IList).IsAssignableFrom(type))
			{
				isIList = true;

				// For a generic list the first generic argument is taken as the element type; a
				// non-generic IList that is not an array gets no ListType.
				if (type.IsGenericType)
				{
					listType = type.GetGenericArguments()[0];
				}
				else if (type.IsArray)
				{
					listType = type.GetElementType();
				}

				// Lists have no member structures, so PropertyStructures stays null for them.
				return;
			}
			else
			{
				propertyStructures = new List<IPropertyOrFieldStructure>();

				// Only public properties that can be both read and written, indexers aside, are
				// saved, and they come before fields, which sets the element order in the file.
				PropertyInfo[] properties = type.GetProperties();

				foreach (PropertyInfo property in properties)
				{
					if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
					{
						// First, check for ignore attributes
						object[] customAttributes = property.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
						if (customAttributes.Length > 0)
							continue;

						// XmlAttributes is not an attribute class, so this check is not expected
						// to find anything on an ordinary member.
						customAttributes = property.GetCustomAttributes(typeof(XmlAttributes), true);
						if (customAttributes.Length > 0)
						{
							XmlAttributes attributes = (XmlAttributes)customAttributes[0];
							if (attributes.XmlIgnore)
								continue;
						}

						PropertyStructure structure = new PropertyStructure();
						structure.PropertyInfo = property;

						customAttributes = property.GetCustomAttributes(typeof(ReferenceByIDAttribute), true);
						if (customAttributes.Length > 0)
						{
							structure.IsIDReference = true;
						}

						propertyStructures.Add(structure);
					}
				}

				FieldInfo[] fields = type.GetFields();

				foreach (FieldInfo field in fields)
				{
					// Const fields are left out because they report IsLiteral and cannot be set.
					if (field.IsPublic && !field.IsStatic && !field.IsLiteral)
					{
						// First, check for ignore attributes
						object[] customAttributes = field.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
						if (customAttributes.Length > 0)
							continue;

						customAttributes = field.GetCustomAttributes(typeof(XmlAttributes), true);
						if (customAttributes.Length > 0)
						{
							XmlAttributes attributes = (XmlAttributes)customAttributes[0];
							if (attributes.XmlIgnore)
								continue;
						}

						FieldStructure structure = new FieldStructure();
						structure.FieldInfo = field;

						customAttributes = field.GetCustomAttributes(typeof(ReferenceByIDAttribute), true);
						if (customAttributes.Length > 0)
						{
							structure.IsIDReference = true;
						}

						propertyStructures.Add(structure);
					}
				}
			}
		}

		/// <summary>
		/// Displays a friendly name for this TypeStructure
		/// </summary>
		public override string ToString()
		{
			return type.Name;
		}

		/// <summary>
		/// Gets the object as a string
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public string GetObjectAsString(object obj)
		{
			if (!serializesToString)
			{
				throw new InvalidOperationException("Object cannot be serialized directly to a string");
			}
			
			if (typeConverter != null)
			{
				return (string)typeConverter.ConvertTo(obj, typeof(string));
			}
			else
			{
				return obj.ToString();
			}
		}

		/// <summary>
		/// Gets an object from a string
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public object GetObjectFromString(string data)
		{
			if (!serializesToString)
			{
				throw new InvalidOperationException("Object cannot be deserialized directly from a string");
			}

			// Only reached with typeConverter set, because serializesToString is only true when
			// one was assigned.
			return typeConverter.ConvertFrom(data);
		}
	}
}
