/*
 * Entity for a location that may nest under another through the nullable ParentId, with a numeric
 * type, optional coordinates and default zoom, and a region.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.IO.Compression;
using System.Windows;
using ZENRITIX.Core.IO;
using ZENRITIX.Data.EF.Mapping;

namespace ZENRITIX.Data.EF
{
	[Serializable]
	public class Location
	{
		public int Id { get; set; }

		public int? ParentId { get; set; }

		public string Name { get; set; }

		public int Type { get; set; }

		public double? Latitude { get; set; }

		public double? Longitude { get; set; }

		public double? DefaultZoom { get; set; }

        public string Region { get; set; }
	}
}
