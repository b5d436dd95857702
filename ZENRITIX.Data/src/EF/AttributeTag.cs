/*
 * Entity row that keeps one typed attribute as text. Value holds the invariant-culture string
 * form, and DataType decides how GetAttributeType and GetAttributeValue read it. SetAttributeValue
 * writes Value back. Formatting and parsing both use the invariant culture, so stored text does
 * not depend on the regional settings of the machine that wrote or reads it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.IO.Compression;
using System.Windows;
using ZENRITIX.Core.IO;
using ZENRITIX.Data.EF.Mapping;
using ZENRITIX.Data.Model;

namespace ZENRITIX.Data.EF
{
	[Serializable]
	public class AttributeTag
	{
		public int Id
		{
			get;
			set;
		}

		public string Tag
		{
			get;
			set;
		}

		public string Value
		{
			get;
			set;
		}

		public int ParentID
		{
			get;
			set;
		}

		public int ParentType
		{
			get;
			set;
		}

		/// <summary>
		/// Holds a TagDataType value cast to int; any number outside the cases handled below makes
		/// both getters throw.
		/// </summary>
		public int DataType
		{
			get;
			set;
		}

		public int? DicondeId
		{
			get;
			set;
		}

		public int TagGroup
		{
			get;
			set;
		}

		public bool ReadOnly
		{
			get;
			set;
		}

		/// <summary>
		/// String and LongString both map to string, and Unknown maps to object, matching what
		/// GetAttributeValue returns for each kind.
		/// </summary>
		public Type GetAttributeType()
		{
			switch(DataType)
			{
				case (int)TagDataType.String:
					return typeof(string);
				case (int)TagDataType.LongString:
					return typeof(string);
				case (int)TagDataType.Integer:
					return typeof(int);
				case (int)TagDataType.Double:
					return typeof(double);
				case (int)TagDataType.DateTime:
					return typeof(DateTime);
				case (int)TagDataType.Unknown:
					return typeof(object);
				default:
					throw new Exception("Invalid data type");
			}
		}

		/// <summary>
		/// For DataType Double and Value "2.5", this returns 2.5 under any current culture. A null
		/// or malformed Value makes the Parse calls throw, while the string kinds return Value
		/// unchanged, null included.
		/// </summary>
		public object GetAttributeValue()
		{
			switch(DataType)
			{
				case (int)TagDataType.String:
					return Value;
				case (int)TagDataType.LongString:
					return Value;
				case (int)TagDataType.Integer:
					return int.Parse(Value, System.Globalization.CultureInfo.InvariantCulture);
				case (int)TagDataType.Double:
					return double.Parse(Value, System.Globalization.CultureInfo.InvariantCulture);
				case (int)TagDataType.DateTime:
					return DateTime.Parse(Value, System.Globalization.CultureInfo.InvariantCulture);
				case (int)TagDataType.Unknown:
					return Value;
				default:
					throw new Exception("Invalid data type");
			}
		}

		/// <summary>
		/// Stores 2.5 as "2.5" and null as an empty string. DataType is left untouched, so it must
		/// already match the kind of value written.
		/// </summary>
		public void SetAttributeValue(object value)
		{
			this.Value = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", value);
		}
	}
}
