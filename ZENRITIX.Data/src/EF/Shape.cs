/*
 * Describes a general shape whose geometry is stored as a XAML string, together with stored
 * position, rotation, scale, drawing order and style. It implements the shape, grouping and
 * cloning interfaces. Unlike most entities here, its transform members are real stored values
 * rather than fixed ones.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using ZENRITIX.Data.Model;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class Shape : IShapeEntity, IGroupable, ICloneable
    {

        /// <summary>
        /// Returns object because of ICloneable, so callers must cast. It makes a shallow copy with
        /// Id set to 0, and the copy uses the same XAML string.
        /// </summary>
        public object Clone()
        {
            var copy = (Shape)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }

        public int Id { get; set; }

        public int LayoutId { get; set; }

        public int ViewId { get; set; }

        public double PositionX { get; set; }

        public double PositionY { get; set; }

        public double Rotation { get; set; }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public int ZIndex { get; set; }

        public string XAML { get; set; }

        [NotMapped]
        public string LabelColor { get; set; }

        /// <summary>
        /// Always reports Unknown.
        /// </summary>
        [NotMapped]
        public ObjectType ObjectType =>ObjectType.Unknown;

        public string FillColor { get; set; }

        public string StrokeColor { get; set; }

        public double StrokeWidth { get; set; }

        public bool StrokeScaling { get; set; }

        public bool IsClosedPath { get; set; }
        /// <summary>
        /// PrefabId and GroupId start at 0 rather than null.
        /// </summary>
        public int? PrefabId { get; set; } = 0;
        public int? GroupId { get; set; } = 0;
    }
}
