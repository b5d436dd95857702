/*
 * Entity for a line measurement on a layout, stored as start and end coordinates with creator,
 * date, notes and an optional client flag. It implements IShapeEntity, but position, scale and
 * rotation all read 0 and discard writes. Moving it through that interface therefore changes
 * nothing, and its geometry lives only in StartX, StartY, EndX and EndY. Colour and stroke
 * properties are NotMapped and exist only in memory.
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
	public class Measurement : IShapeEntity
	{
		public int Id
		{
			get;
			set;
		}

		public int LayoutId
		{
			get;
			set;
		}

		public double StartX
		{
			get;
			set;
		}

		public double StartY
		{
			get;
			set;
		}

		public double EndX
		{
			get;
			set;
		}

		public double EndY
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

		public int ZIndex
		{
			get;
			set;
		}

		public bool? ClientFlag
		{
			get;
			set;
		}

		public string Notes
		{
			get;
			set;
		}

        public int ViewId { get; set; }

        /// <summary>
        /// Shallow copy with Id 0 that keeps the same LayoutId and ViewId unless the caller changes
        /// them.
        /// </summary>
        public Measurement Clone()
		{
			var m = (Measurement)this.MemberwiseClone();
			m.Id = 0;

			return m;
		}


		/// <summary>
		/// Unlike Marker, position is not derived from the endpoints; it stays 0 whatever StartX or
		/// EndX hold.
		/// </summary>
		[NotMapped]
		public double PositionX
		{
			get { return 0; }
			set { }
		}

		[NotMapped]
		public double PositionY
		{
			get { return 0; }
			set {}
		}

		[NotMapped]
		public double ScaleX
		{
			get { return 0; }
			set {}
		}

		[NotMapped]
		public double ScaleY
		{
			get { return 0; }
			set {}
		}

		[NotMapped]
		public double Rotation
		{
			get { return 0; }
			set {}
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
		public ObjectType ObjectType { get { return ObjectType.Measurement; } }

		/// <summary>
		/// Same 0 defaults as Marker; a caller that means no scan or group must set null
		/// explicitly.
		/// </summary>
		public int? ScanId { get; set; } = 0;

		public int? GroupId { get; set; } = 0;

	}
}
