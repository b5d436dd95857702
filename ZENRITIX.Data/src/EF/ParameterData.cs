/*
 * Entity storing one text value for a parameter, linked through the nullable ParameterId and
 * optionally scoped by the nullable UserId.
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
	public class ParameterData
	{
		public int Id { get; set; }
		public int? ParameterId { get; set; }
		public int? UserId { get; set; }
		public string ParameterValue { get; set; }
	}
}
