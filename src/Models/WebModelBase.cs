using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Models
{
	/// <summary>
	/// Base of the models fed by the server. LoadData copies each hashtable entry into the public
	/// property or field of the same name, converting the JSON value (Hashtable, ArrayList, long,
	/// double, bool, string) to the member's type. Keys with no matching member are ignored.
	/// </summary>
	[Serializable]
	public class WebModelBase
	{
		public virtual void LoadData(Hashtable data)
		{
			if (data == null)
			{
				return;
			}
			Type type = GetType();
			foreach (DictionaryEntry entry in data)
			{
				string key = entry.Key as string;
				if (key == null)
				{
					continue;
				}
				PropertyInfo property = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
				if (property != null)
				{
					if (property.CanWrite && property.GetIndexParameters().Length == 0)
					{
						property.SetValue(this, ConvertValue(entry.Value, property.PropertyType), null);
					}
					continue;
				}
				FieldInfo field = type.GetField(key, BindingFlags.Public | BindingFlags.Instance);
				if (field != null && !field.IsInitOnly)
				{
					field.SetValue(this, ConvertValue(entry.Value, field.FieldType));
				}
			}
		}

		public static object ConvertValue(object value, Type type)
		{
			if (value == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (typeof(WebModelBase).IsAssignableFrom(type) && value is Hashtable)
			{
				WebModelBase model = (WebModelBase)Activator.CreateInstance(type);
				model.LoadData((Hashtable)value);
				return model;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is ArrayList)
			{
				IList list = (IList)Activator.CreateInstance(type);
				Type itemType = type.GetGenericArguments()[0];
				foreach (object item in (ArrayList)value)
				{
					list.Add(ConvertValue(item, itemType));
				}
				return list;
			}
			if (type.IsEnum)
			{
				if (value is string)
				{
					return Enum.Parse(type, (string)value);
				}
				return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (type.IsInstanceOfType(value))
			{
				return value;
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
