/*
 * Describes a path item with start and end coordinates, a type, notes and a name on a layout view,
 * and implements the shape and grouping interfaces so it can be handled alongside the other shape
 * entities. Only the coordinate, identity and descriptive fields are mapped to the database; the
 * style and transform members are NotMapped.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using ZENRITIX.Data.Model;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class BScan : IShapeEntity, IGroupable
    {
        public int Id { get; set; }

        public int LayoutId { get; set; }

        /// <summary>
        /// Unlike Area, GroupId here is nullable and has no initializer, so a new BScan starts with
        /// null.
        /// </summary>
        public int? GroupId { get; set; }

        public double StartX { get; set; }

        public double StartY { get; set; }

        public double EndX { get; set; }

        public double EndY { get; set; }

        public int ZIndex { get; set; }

        public int Type { get; set; }

        public string Notes { get; set; }

        public int ViewId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Makes a shallow copy with Id reset to 0. GroupId, LayoutId and ViewId are kept, so the
        /// copy stays in the same group and view.
        /// </summary>
        public BScan Clone()
        {
            var copy = (BScan)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }

        /// <summary>
        /// Fixed at 0 on read, with the setter ignored, as are the other transform members down to
        /// Rotation.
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
        public string LabelColor { get; set; }

        [NotMapped]
        public string FillColor { get; set; }

        [NotMapped]
        public double StrokeWidth { get; set; }

        [NotMapped]
        public bool StrokeScaling { get; set; }

        [NotMapped]
        public bool IsClosedPath { get; set; }

        [NotMapped]
        public ObjectType ObjectType => ObjectType.BScanPath;
    }
    
}
