using System;
using System.Collections;
using System.Reflection;
using System.Xml.Serialization;

namespace XmlDB
{
	/// <summary>
	/// Deep-copies objects using the same member rules as the serializer, except that
	/// reference-by-ID members are copied as shared references.
	/// </summary>
	public static class DeepCloneExtension
	{
		/// <summary>
		/// Clones an object and all of its sub-objects
		/// </summary>
		/// <param name="srcObject">Object to clone</param>
		/// <returns></returns>
		public static object DeepClone(this object srcObject)
		{
			if (srcObject == null)
			{
				return null;
			}

			Type type = srcObject.GetType();

			// Strings get special handling because they are immutable
			if (type == typeof(String))
			{
				// Returns a separate string instance equal to the source.
				return string.Copy((string)srcObject);
			}
			else
			{
				// Needs a public parameterless constructor, even for value types where this
				// instance is then replaced; an array is made with the source's length.
				object clone = type.IsArray ? Array.CreateInstance(type.GetElementType(), ((Array)srcObject).Length) : Activator.CreateInstance(type);

				// For value types, just do a simple copy
				if (type.IsValueType)
				{
					// Boxing already holds a copy, and its members are not cloned one by one.
					clone = srcObject;
				}
				else
				{
					// The items of a list or an array are cloned one by one, in their order.
					if (srcObject is IList)
					{
						for (int i = 0; i < ((IList)srcObject).Count; i++)
						{
							if (type.IsArray)
								((IList)clone)[i] = DeepClone(((IList)srcObject)[i]);
							else
								((IList)clone).Add(DeepClone(((IList)srcObject)[i]));
						}
					}

					PropertyInfo[] properties = type.GetProperties();

					foreach (PropertyInfo property in properties)
					{
						// Indexers are left out; they cannot be read without an index.
						if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
						{
							// First, check for ignore attributes
							object[] customAttributes = property.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
							if (customAttributes.Length > 0)
								continue;

							customAttributes = property.GetCustomAttributes(typeof(XmlAttributes), true);
							if (customAttributes.Length > 0)
							{
								XmlAttributes attributes = (XmlAttributes)customAttributes[0];
								if (attributes.XmlIgnore)
									continue;
							}

							if (property.GetCustomAttributes(typeof(ReferenceByIDAttribute), true).Length > 0)
							{
								property.SetValue(clone, property.GetValue(srcObject, null), null);
							}
							else
							{
								property.SetValue(clone, DeepClone(property.GetValue(srcObject, null)), null);
							}
						}
					}

					FieldInfo[] fields = type.GetFields();

					foreach (FieldInfo field in fields)
					{
						// As in TypeStructure, static and const fields are left out; they belong
						// to the type, not to the object.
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

							if (field.GetCustomAttributes(typeof(ReferenceByIDAttribute), true).Length > 0)
							{
								field.SetValue(clone, field.GetValue(srcObject));
							}
							else
							{
								field.SetValue(clone, DeepClone(field.GetValue(srcObject)));
							}
						}
					}
				}

				return clone;
			}
		}
	}
}
