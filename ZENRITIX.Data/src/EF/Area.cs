/*
 * Describes a region given by start and end coordinates, tied to a layout and view by id, with
 * stored statistics, thresholds, notes, name and label color, and implements the shape and
 * grouping interfaces. Members marked NotMapped are left out of the database mapping, and the two
 * location points are also marked XmlIgnore, so they exist only in memory. The transform members
 * that the shape interface requires are fixed at zero.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows;
using System.Xml.Serialization;
using ZENRITIX.Data.Model;
namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class Area : IShapeEntity, IGroupable
    {
        public int Id { get; set; }
        
        public double StartX { get; set; }

        public double StartY { get; set; }

        public double EndX { get; set; }

        public double EndY { get; set; }

        public int LayoutId { get; set; }

        public int? CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public int ZIndex { get; set; }

        public string LabelColor { get; set; }

        public double? CalculatedMinimum { get; set; }

        public double? CalculatedMaximum { get; set; }

        public double? CalculatedAverage { get; set; }

        public string Notes { get; set; }

        public string Name { get; set; }

        public int ViewId { get; set; }

        public double? MinimumThreshold { get; set; }

        public double? MaximumThreshold { get; set; }

        /// <summary>
        /// Makes a shallow copy with MemberwiseClone and resets only Id to 0, so the copy carries
        /// no key of the source. Every other value is copied as is, including CreatedBy and
        /// CreatedDate, and the MinimumLocation and MaximumLocation points, which are structs and
        /// so are copied by value.
        /// </summary>
        public Area Clone()
        {
            var copy = (Area)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }

        [NotMapped]
        [XmlIgnore]
        public Point MinimumLocation { get; set; }

        [NotMapped]
        [XmlIgnore]
        public Point MaximumLocation { get; set; }
        
        /// <summary>
        /// Reads always return 0 and writes are discarded. The same holds for PositionY, ScaleX,
        /// ScaleY and Rotation below.
        /// </summary>
        [NotMapped]
        public double PositionX { get { return 0; } set { } }

        [NotMapped]
        public double PositionY { get { return 0; } set { } }

        [NotMapped]
        public double ScaleX { get { return 0; } set { } }

        [NotMapped]
        public double ScaleY { get { return 0; } set { } }

        [NotMapped]
        public double Rotation { get { return 0; } set { } }

        [NotMapped]
        public string StrokeColor { get; set; }

        [NotMapped]
        public string FillColor { get; set; }

        [NotMapped]
        public double StrokeWidth { get; set; }

        [NotMapped]
        public bool StrokeScaling { get; set; }

        [NotMapped]
        public bool IsClosedPath { get; set; }

        [NotMapped]
        public ObjectType ObjectType => ObjectType.Area;
        /// <summary>
        /// ScanID and GroupId start at 0, not null, so a new Area reports 0 until a value is
        /// assigned.
        /// </summary>
        public int? ScanID { get; set; } = 0;
        public int? GroupId { get; set; } = 0;
    }
}
