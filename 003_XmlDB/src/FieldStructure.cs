using System;
using System.Reflection;

namespace XmlDB
{
	/// <summary>
	/// Class for holding information about a specific serialized fields
	/// </summary>
	public class FieldStructure : IPropertyOrFieldStructure
	{
		private FieldInfo fieldInfo;
		private bool isIDReference = false;

		/// <summary>
		/// Reflection information about the field
		/// </summary>
		public FieldInfo FieldInfo
		{
			get { return fieldInfo; }
			set { fieldInfo = value; }
		}

		/// <summary>
		/// Name of the field
		/// </summary>
		public string Name
		{
			get { return fieldInfo.Name; }
		}

		/// <summary>
		/// Field type
		/// </summary>
		public Type Type
		{
			get { return fieldInfo.FieldType; }
		}

		/// <summary>
		/// Determines whether the field is an ID reference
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
			return fieldInfo.GetValue(srcObject);
		}

		/// <summary>
		/// Sets the value of the specified object
		/// </summary>
		/// <param name="srcObject"></param>
		/// <param name="value"></param>
		public void SetValue(object srcObject, object value)
		{
			fieldInfo.SetValue(srcObject, value);
		}
	}
}
