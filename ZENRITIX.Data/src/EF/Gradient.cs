/*
 * Entity holding a named gradient whose Description column carries XML. GetGradientData parses
 * that text on each call, and Clone copies the row.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.IO.Compression;
using System.Windows;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.IO;
using ZENRITIX.Data.EF.Mapping;

namespace ZENRITIX.Data.EF
{
	[Serializable]
	public class Gradient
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

		/// <summary>
		/// Shallow copy with Id set to 0, so it carries no existing key.
		/// </summary>
		public Gradient Clone()
		{
			var grad = (Gradient)this.MemberwiseClone();
			grad.Id = 0;

			return grad;
		}

		public GradientData GetGradientData()
		{
			return GradientData.FromXml(Description);
		}
	}
}
