/*
 * Wraps a reflected property to describe one form field: its name, a placeholder from
 * DisplayNameAttribute or else the property name, a data type label, an input kind, and for enum
 * properties a list of options. DataProperty turns each enum value into a text and integer pair.
 */
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Enums;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace BravaTia.CloudBrokerAgent.Application.GenericsRequets.Models
{
	public class GenericProperty
	{
		private readonly PropertyInfo _property;
		public GenericProperty(PropertyInfo property)
		{
			_property = property;
			// FormType is resolved once here and can be overwritten later through its setter,
			// while DataType, PlaceHolder and Data are recomputed on every read.
			FormType = SetFormType();
		}

		public string Name => _property.Name;

		public FormType FormType { get; set; }

		public string DataType => SetDataType();

		public string PlaceHolder => _property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? _property.Name;

		public IList<DataProperty> Data => SetData();

		/// <summary>
		/// Examples: any enum gives "enum" before the numeric checks run; int, double and float
		/// give "number"; string gives "string" and decimal gives "decimal".
		/// </summary>
		private string SetDataType()
		{
			if (_property.PropertyType.IsEnum) return "enum";
			if (_property.PropertyType == typeof(double) || _property.PropertyType == typeof(int) || _property.PropertyType == typeof(float)) return "number";
			if (_property.PropertyType == typeof(bool)) return "bool";

			return _property.PropertyType.Name.ToLowerInvariant();
		}

		/// <summary>
		/// FormTypeAttribute wins over SecretAttribute, which maps to Password; with neither
		/// attribute the field is Text.
		/// </summary>
		private FormType SetFormType()
		{
			if (HasPropertyAttribute(_property, out FormTypeAttribute? typeAttribute)) return typeAttribute!.FormType;
			if (HasPropertyAttribute(_property, out SecretAttribute? secretAttribute)) return FormType.Password;

			return FormType.Text;
		}

		public IList<DataProperty> SetData()
		{
			var items = new List<DataProperty>();

			// Only enum types yield options.
			if (!_property.PropertyType.IsEnum) return items;

			var enumValues = Enum.GetValues(_property.PropertyType);

			items.AddRange(enumValues.Cast<object>().Select(item => new DataProperty(item)));

			return items;
		}

		private static bool HasPropertyAttribute<T>(MemberInfo property, out T? attribute) where T : Attribute
		{
			attribute = property.GetCustomAttribute<T>();
			return attribute is not null;
		}
	}

	public class DataProperty
	{
		private readonly object _obj;

		public DataProperty(object obj)
		{
			_obj = obj;
		}

		public string Text => _obj.ToString();

		/// <summary>
		/// Unboxing succeeds only when the wrapped value is an int or an int-backed enum value; any
		/// other underlying type throws InvalidCastException.
		/// </summary>
		public int Value => (int)_obj;
	}
}
