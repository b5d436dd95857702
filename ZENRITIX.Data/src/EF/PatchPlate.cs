/*
 * Describes a plate on a layout with position, rotation, width, height, corner and arc radii and
 * thickness. It implements the shape interface but not the grouping one, even though it carries
 * GroupId. Its style members are NotMapped and XmlIgnore, except LabelColor, which XML
 * serialization still writes.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ZENRITIX.Data.Model;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class PatchPlate : IShapeEntity
    {
        public int Id { get; set; }

        public int LayoutId { get; set; }

        public int PatchPlateType { get; set; }

        public int ZIndex { get; set; }

        /// <summary>
        /// Always 0, with writes ignored, so every patch plate reports view 0.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public int ViewId { get { return 0; } set { } }

        [NotMapped]
        [XmlIgnore]
        public string StrokeColor { get; set; }

        public int? GroupId { get; set; } = 0;

        public double PositionX { get; set; }

        public double PositionY { get; set; }

        public double Rotation { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double CornerRadius { get; set; }

        public double ArcRadius { get; set; }

        public double Thickness { get; set; }

        /// <summary>
        /// Makes a shallow copy with Id reset to 0; the size, radius and position values are kept.
        /// </summary>
        public PatchPlate Clone()
        {
            var copy = (PatchPlate)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }

        [NotMapped]
        public string LabelColor { get; set; }

        [NotMapped]
        [XmlIgnore]
        public string FillColor { get; set; }

        /// <summary>
        /// The only style member with a non-zero default: new instances start at 1.0.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public double StrokeWidth { get; set; } = 1.0;

        [NotMapped]
        [XmlIgnore]
        public bool StrokeScaling { get; set; }

        [NotMapped]
        [XmlIgnore]
        public bool IsClosedPath { get; set; }

        [NotMapped]
        [XmlIgnore]
        public ObjectType ObjectType { get { return ObjectType.PatchPlate; } }

        /// <summary>
        /// ScaleX and ScaleY read as 0 and ignore writes, while Rotation above is a real stored
        /// value.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public double ScaleX{ get { return 0; }set { } }

        [NotMapped]
        [XmlIgnore]
        public double ScaleY{ get { return 0; }set { } }
    }
}
