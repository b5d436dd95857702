/*
 * Entity describing a device by name, numeric type and serial number, with a copy helper and a
 * display string.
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

namespace ZENRITIX.Data.EF
{
	[Serializable]
	public class Device
	{
		public int Id
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public int Type
		{
			get;
			set;
		}

		public string SerialNumber
		{
			get;
			set;
		}

		/// <summary>
		/// Shallow copy with Id reset to 0, so the copy carries no existing key.
		/// </summary>
		public Device Clone()
		{
			var dev = (Device)this.MemberwiseClone();
			dev.Id = 0;

			return dev;
		}

		/// <summary>
		/// Yields "Name (Serial)"; a null field leaves its part empty.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} ({1})", Name, SerialNumber);
		}
	}
}
