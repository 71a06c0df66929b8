using System;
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
				// instance is then replaced.
				object clone = Activator.CreateInstance(type);

				// For value types, just do a simple copy
				if (type.IsValueType)
				{
					// Boxing already holds a copy, and its members are not cloned one by one.
					clone = srcObject;
				}
				else
				{
					PropertyInfo[] properties = type.GetProperties();

					foreach (PropertyInfo property in properties)
					{
						if (property.CanRead && property.CanWrite)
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
						// Unlike TypeStructure, static fields are not skipped here, so they are
						// set again on each clone.
						if (field.IsPublic)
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
