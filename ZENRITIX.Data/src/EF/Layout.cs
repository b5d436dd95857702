/*
 * Entity for a named layout tied to an inspection through InspectionId; Markers and Measurements
 * refer to it by LayoutId.
 */
using ZENRITIX.Data.EF.Mapping;
using ZENRITIX.Data.Model;
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.IO.Compression;
using ZENRITIX.Core.IO;

namespace ZENRITIX.Data.EF
{
	[Serializable]
	public class Layout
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

		public string Description
		{
			get;
			set;
		}

		public int InspectionId
		{
			get;
			set;
		}

		/// <summary>
		/// Shallow copy with Id 0 that keeps InspectionId.
		/// </summary>
		public Layout Clone()
		{
			var td = (Layout)this.MemberwiseClone();
			td.Id = 0;

			return td;
		}

		/// <summary>
		/// Returns Name for display; it may be null.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
