using System;
using System.Reflection;

namespace XmlDB
{
	/// <summary>
	/// Class for holding information about a specific serialized property
	/// </summary>
	public class PropertyStructure : IPropertyOrFieldStructure
	{
		private PropertyInfo propertyInfo;
		private bool isIDReference = false;

		/// <summary>
		/// Reflection information about the property
		/// </summary>
		public PropertyInfo PropertyInfo
		{
			get { return propertyInfo; }
			set { propertyInfo = value; }
		}

		/// <summary>
		/// Name of the property
		/// </summary>
		public string Name
		{
			get { return propertyInfo.Name; }
		}

		/// <summary>
		/// Property type
		/// </summary>
		public Type Type
		{
			get { return propertyInfo.PropertyType; }
		}

		/// <summary>
		/// Determines whether the property is an ID reference
		/// </summary>
		public bool IsIDReference
		{
			get { return isIDReference; }
			set { isIDReference = value; }
		}

		/// <summary>
		/// Gets the value of the specified object
		/// </summary>
		/// <param name="srcObject"></param>
		/// <returns></returns>
		public object GetValue(object srcObject)
		{
			return propertyInfo.GetValue(srcObject, null);
		}

		/// <summary>
		/// Sets the value of the specified object
		/// </summary>
		/// <param name="srcObject"></param>
		/// <param name="value"></param>
		public void SetValue(object srcObject, object value)
		{
			propertyInfo.SetValue(srcObject, value, null);
		}
	}
}
