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

		public Type GetAttributeType()
		{
			switch(DataType)
			{
				case 3:
					return typeof(string);
				case 5:
					return typeof(string);
				case 1:
					return typeof(int);
				case 2:
					return typeof(double);
				case 4:
					return typeof(DateTime);
				case 100:
					return typeof(object);
				default:
					throw new Exception("Invalid data type");
			}
		}

		public object GetAttributeValue()
		{
			switch(DataType)
			{
				case 3:
					return Value;
				case 5:
					return Value;
				case 1:
					return int.Parse(Value, System.Globalization.CultureInfo.InvariantCulture);
				case 2:
					return double.Parse(Value, System.Globalization.CultureInfo.InvariantCulture);
				case 4:
					return DateTime.Parse(Value, System.Globalization.CultureInfo.InvariantCulture);
				case 100:
					return Value;
				default:
					throw new Exception("Invalid data type");
			}
		}

		public void SetAttributeValue(object value)
		{
			this.Value = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", value);
		}
	}
}
