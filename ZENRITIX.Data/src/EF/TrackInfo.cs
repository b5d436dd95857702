/*
 * Describes a track tied to a plate by PlateId, running from a position to an end point with a
 * given width, and implements the shape interface. Scale reads as 1, and rotation and ViewId as 0,
 * whatever is written to them. Its style members are kept out of the database, and all of them
 * except LabelColor are kept out of XML as well.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ZENRITIX.Data.Model;
namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class TrackInfo : IShapeEntity
    {
        public int Id { get; set; }

        public int LayoutId { get; set; }

        public int PlateId { get; set; }

        public int ZIndex { get; set; }

        public string Name { get; set; }

        public double PositionX { get; set; }

        public double PositionY { get; set; }

        /// <summary>
        /// Always 0; writes are discarded.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public int ViewId { get { return 0; } set { } }

        public double EndX { get; set; }

        public double EndY { get; set; }

        public double Width { get; set; }

        /// <summary>
        /// Fixed at 1, so code that works with shapes sees no scaling; Rotation below is fixed at
        /// 0.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public double ScaleX{ get { return 1; } set { } }

        [NotMapped]
        [XmlIgnore]
        public double ScaleY{ get { return 1; } set { } }

        [NotMapped]
        [XmlIgnore]
        public double Rotation{ get { return 0; } set { } }

        [NotMapped]
        [XmlIgnore]
        public ObjectType ObjectType { get { return ObjectType.Track; } }

        [NotMapped]
        [XmlIgnore]
        public string FillColor { get; set; }

        [NotMapped]
        [XmlIgnore]
        public string StrokeColor { get; set; }

        [NotMapped]
        public string LabelColor { get; set; }

        [NotMapped]
        [XmlIgnore]
        public double StrokeWidth { get; set; }

        [NotMapped]
        [XmlIgnore]
        public bool StrokeScaling { get; set; }

        [NotMapped]
        [XmlIgnore]
        public bool IsClosedPath { get; set; }
        public int? GroupId { get; set; } = 0;

        /// <summary>
        /// Makes a shallow copy with Id reset to 0. PlateId is kept, so the copy sits on the same
        /// plate.
        /// </summary>
        public TrackInfo Clone()
        {
            var copy = (TrackInfo)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }
    }
}
