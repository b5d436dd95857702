/*
 * Describes a group of layout items with a name, description, type, drawing order and a primary
 * entity given by id and type, and implements the shape, grouping and cloning interfaces. Its
 * transform and style members exist only in memory: NotMapped keeps all of them out of the
 * database, and XmlIgnore keeps all but LabelColor out of XML output.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ZENRITIX.Data.Model;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class Group : IShapeEntity, IGroupable, ICloneable
    {
        public int Id { get; set; }

        public int LayoutId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int Type { get; set; }

        public int ZIndex { get; set; }

        public bool AllowUngroup { get; set; }

        public int PrimaryEntityId { get; set; }

        public int PrimaryEntityType { get; set; }

        /// <summary>
        /// Comes from ICloneable, so it returns object and callers must cast the result. It makes a
        /// shallow copy with Id reset to 0, and PrimaryEntityId still points at the same entity.
        /// </summary>
        public object Clone()
        {
            var copy = (Group)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }

        /// <summary>
        /// Always reads 0 and ignores writes.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public int ViewId { get { return 0; } set { } }

        [NotMapped]
        [XmlIgnore]
        public double PositionX { get; set; }

        [NotMapped]
        [XmlIgnore]
        public double PositionY { get; set; }

        [NotMapped]
        [XmlIgnore]
        public double ScaleX { get; set; }

        [NotMapped]
        [XmlIgnore]
        public double ScaleY { get; set; }

        [NotMapped]
        [XmlIgnore]
        public double Rotation { get; set; }

        [NotMapped]
        [XmlIgnore]
        public string StrokeColor { get; set; }

        /// <summary>
        /// Has no XmlIgnore, so unlike the members around it, it is written during XML
        /// serialization.
        /// </summary>
        [NotMapped]
        public string LabelColor { get; set; }

        [NotMapped]
        [XmlIgnore]
        public string FillColor { get; set; }

        [NotMapped]
        [XmlIgnore]
        public double StrokeWidth { get; set; }

        [NotMapped]
        [XmlIgnore]
        public bool StrokeScaling { get; set; }

        [NotMapped]
        [XmlIgnore]
        public bool IsClosedPath { get; set; }

        [NotMapped]
        public ObjectType ObjectType { get { return ObjectType.Group; } }
        /// <summary>
        /// Starts at 0 rather than null.
        /// </summary>
        public int? GroupId { get; set; } = 0;
    }
}
