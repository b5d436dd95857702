/*
 * Entity for one scan, holding its file Guid, physical and data dimensions, device, source type,
 * timing, pipe and tank geometry, filter settings and segmentation. Clone copies every column with
 * Id reset to 0. GetBounds turns Width and Height into a rectangle at the origin. Two static
 * fields hold named source labels beside SourceType.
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
	public class Scan
	{
		public int Id
		{
			get;
			set;
		}

		public Guid FileId
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public int InspectionId { get; set; }

		/// <summary>
		/// Width and Height are kept apart from DataWidth and DataHeight, and GetBounds reads only
		/// Width and Height.
		/// </summary>
		public double Width { get; set; }


		public double Height { get; set; }


		public double DataWidth
		{
			get;
			set;
		}


		public double DataHeight
		{
			get;
			set;
		}

		public int? DeviceId
		{
			get;
			set;
		}

		public string CalibrationId { get; set; }

		public string SourceType { get; set; }

		public DateTime LastWriteTime { get; set; }

		public string User { get; set; }

		public string InspectionCompany { get; set; }

		public string Client { get; set; }

		public double? RefX { get; set; }

		public double? RefY { get; set; }

		public DateTime? StartTime { get; set; }

		public DateTime? StopTime { get; set; }

		public string AssetType { get; set; }

		public double? PipeStartAngle { get; set; }

		public double? PipeSweepAngle { get; set; }

		public string Comment { get; set; }

		public int? TankCourse { get; set; }

		public int ScanDirection { get; set; }

		public double? PipeDiameter { get; set; }

		public string AScanId { get; set; }

		public int SampleRate { get; set; }

		public int BufferSize { get; set; }

		public double LowPassFilterCutoff { get; set; }

		public double HighPassFilterCutoff { get; set; }

		public bool FlipRGBChannels { get; set; }

		public int SegmentCount { get; set; }

		public int SegmentIndex { get; set; }

		public int ScanGroupId { get; set; }

		/// <summary>
		/// Shallow copy with Id 0. FileId and ScanGroupId are kept, so the copy refers to the same
		/// file Guid and group until they are changed.
		/// </summary>
		public Scan Clone()
		{
			Scan s = (Scan)this.MemberwiseClone();
			s.Id = 0;

			return s;
		}

		/// <summary>
		/// Width 200 and Height 50 give a rectangle from (0,0) to (200,50). A negative Width or
		/// Height makes the Size constructor throw ArgumentException.
		/// </summary>
		public Rect GetBounds()
		{
			return new Rect(new Size(Width, Height));
		}

		/// <summary>
		/// These are static fields, not constants, so they are set at type initialisation and can
		/// be reassigned at run time.
		/// </summary>
		public static string ImageSource = "IMAGE";
		public static string CScanSource = "CSCAN";
	}
}
