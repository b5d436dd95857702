/*
 * Entity for a point marker on a layout that implements IShapeEntity, so shape-handling code can
 * treat it like other drawable objects. Properties marked NotMapped are not stored by the context.
 * Of these, PositionX and PositionY forward to the stored X and Y, scale and rotation read 0 and
 * drop writes, and the colour and stroke values live only in memory.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.IO.Compression;
using System.Windows;
using ZENRITIX.Core.IO;
using System.Windows.Media.Imaging;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.EF.Mapping;
using ZENRITIX.Core.Media.Imaging;

namespace ZENRITIX.Data.EF
{
	[Serializable]
	public class Marker : IShapeEntity
	{
		public int Id
		{
			get;
			set;
		}


		public int Type
		{
			get;
			set;
		}

		public int? CreatedBy
		{
			get;
			set;
		}

		public DateTime? CreatedDate
		{
			get;
			set;
		}

		public double X
		{
			get;
			set;
		}

		public double Y
		{
			get;
			set;
		}

		public int LayoutId
		{
			get;
			set;
		}

		public string Text
		{
			get;
			set;
		}

		public int ZIndex
		{
			get;
			set;
		}

		public int? Index
		{
			get;
			set;
		}

		public string URI
		{
			get;
			set;
		}

		public int ViewId { get; set; }

		/// <summary>
		/// Shallow copy with Id 0. The in-memory colour and stroke values are copied too, because
		/// MemberwiseClone copies every field.
		/// </summary>
		public Marker Clone()
		{
			var m = (Marker)this.MemberwiseClone();
			m.Id = 0;

			return m;
		}

		/// <summary>
		/// Aliases for X and Y, so moving the marker through IShapeEntity updates the stored
		/// coordinates.
		/// </summary>
		[NotMapped]
		public double PositionX
		{
			get { return X; }
			set { X = value; }
		}

		[NotMapped]
		public double PositionY
		{
			get { return Y; }
			set { Y = value; }
		}

		/// <summary>
		/// A marker has no scale: reads give 0 and writes are discarded, so a value set here is
		/// never seen again.
		/// </summary>
		[NotMapped]
		public double ScaleX
		{
			get { return 0.0; }
			set { }
		}

		[NotMapped]
		public double ScaleY
		{
			get { return 0.0; }
			set { }
		}

		[NotMapped]
		public double Rotation
		{
			get { return 0.0; }
			set { }
		}

		[NotMapped]
		public string StrokeColor
		{
			get;
			set;
		}

		[NotMapped]
		public string LabelColor
		{
			get;
			set;
		}

		[NotMapped]
		public string FillColor
		{
			get;
			set;
		}

		[NotMapped]
		public double StrokeWidth
		{
			get;
			set;
		}

		[NotMapped]
		public bool StrokeScaling
		{
			get;
			set;
		}

		[NotMapped]
		public bool IsClosedPath
		{
			get;
			set;
		}

		[NotMapped]
		public ObjectType ObjectType
		{
			get { return ObjectType.Marker; }
		}

		/// <summary>
		/// Defaults to 0 rather than null, so a new marker saves 0 unless a caller sets another
		/// value or null.
		/// </summary>
		public int? ScanId { get; set; } = 0;

		public int? GroupId { get; set; } = 0;
	}
}
