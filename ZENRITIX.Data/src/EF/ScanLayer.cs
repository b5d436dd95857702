/*
 * Entity for one numbered layer of a scan, tied to it by ScanId and to its file by ScanFileId. It
 * holds a gate name and type and the minimum and maximum defect values.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.IO.Compression;
using System.Windows;
using ZENRITIX.Core.IO;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.EF.Mapping;

namespace ZENRITIX.Data.EF
{
	[Serializable]
	public class ScanLayer
	{
		public int Id
		{
			get;
			set;
		}

		public int LayerNumber
		{
			get;
			set;
		}

		public int ScanId
		{
			get;
			set;
		}

		public Guid ScanFileId
		{
			get;
			set;
		}

		public string GateName
		{
			get;
			set;
		}

		public double MaxDefect
		{
			get;
			set;
		}

		public double MinDefect
		{
			get;
			set;
		}

		public int GateType { get; set; }

		/// <summary>
		/// Shallow copy with Id 0 that keeps ScanId and ScanFileId, so it points at the same scan
		/// until reassigned.
		/// </summary>
		public ScanLayer Clone()
		{
			var sl = (ScanLayer)this.MemberwiseClone();
			sl.Id = 0;

			return sl;
		}

		/// <summary>
		/// Shows GateName in lists; it may be null.
		/// </summary>
		public override string ToString()
		{
			return GateName;
		}
	}
}
