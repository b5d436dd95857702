/*
 * Describes a plate on a layout whose integer PlateType chooses between a rectangular and an
 * annular set of dimensions, alongside material, reference, orientation, thickness and coating
 * settings. Size and ObjectType are both derived from PlateType, but they treat other values
 * differently: Size throws, while ObjectType falls back to Unknown. Scale is fixed at 1 and ViewId
 * at 0, so code that works with shapes gets no scaling from these members.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows;
using System.Xml.Serialization;
using ZENRITIX.Data.Model;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class PlateInfo : IShapeEntity
    {
        /// <summary>
        /// Makes a shallow copy with Id reset to 0. Size is computed on every read, so the copy
        /// needs no extra step to match its fields.
        /// </summary>
        public PlateInfo Clone()
        {
            var copy = (PlateInfo)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }

        /// <summary>
        /// Computed on every read from PlateType. For example, a rectangular plate with
        /// RectangularPlateSizeX 3 and RectangularPlateSizeY 2 gives Size(3, 2), and an annular
        /// plate uses AnnularPlateLength as the width and AnnularPlateWidth as the height. Any
        /// other type, including Sketch, throws, and System.Windows.Size throws ArgumentException
        /// when either value is negative.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public Size Size
        {
            get
            {
                switch ((Model.PlateType)PlateType)
                {
                    case Model.PlateType.Rectangular:
                        return new Size(RectangularPlateSizeX, RectangularPlateSizeY);
                    case Model.PlateType.Annular:
                        return new Size(AnnularPlateLength, AnnularPlateWidth);
                    default:
                        throw new System.Exception("Unsupported plate type");
                }
            }
        }

        public int Id { get; set; }

        public int LayoutId { get; set; }

        [NotMapped]
        [XmlIgnore]
        public int ViewId { get { return 0; } set { } }

        public string Name { get; set; }

        public int PlateType { get; set; }

        public int MaterialType { get; set; }

        public int PlateReference { get; set; }

        public int PlateOrientation { get; set; }

        public double NominalThickness { get; set; }

        public int? GroupId { get; set; } = 0;

        public int InnerCoatingType { get; set; }

        public int OuterCoatingType { get; set; }

        public double InnerCoatingThickness { get; set; }

        public double OuterCoatingThickness { get; set; }

        public int RectangularPlateNum { get; set; }

        public int RectangularPlateRow { get; set; }

        public double RectangularPlateSizeX { get; set; }

        public double RectangularPlateSizeY { get; set; }

        public int AnnularPlateNumber { get; set; }

        public double AnnularPlateAnnularLength { get; set; }

        public double AnnularPlateBaseLength { get; set; }

        public double AnnularPlateLength { get; set; }

        public double AnnularPlateWidth { get; set; }

        public double PositionX { get; set; }

        public double PositionY { get; set; }

        /// <summary>
        /// Reads 1 and ignores writes, unlike the zero scale on most other shape entities here.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public double ScaleX{ get { return 1; } set { } }

        [NotMapped]
        [XmlIgnore]
        public double ScaleY{ get { return 1; } set { } }

        public double Rotation { get; set; }

        public int ZIndex { get; set; }

        /// <summary>
        /// Not stored in the database but still written by XML serialization; FillColor and the
        /// stroke members below carry no NotMapped, so they are mapped.
        /// </summary>
        [NotMapped]
        public string LabelColor { get; set; }

        [NotMapped]
        [XmlIgnore]
        public ObjectType ObjectType
        {
            get
            {
                // Compares the raw int against the enum values, so a PlateType with no matching
                // case reports Unknown instead of throwing as Size does.
                switch (PlateType)
                {
                    case (int)Model.PlateType.Annular:
                        return ObjectType.AnnularPlate;
                    case (int)Model.PlateType.Rectangular:
                        return ObjectType.RectangularPlate;
                    case (int)Model.PlateType.Sketch:
                        return ObjectType.SketchPlate;
                    default:
                        return ObjectType.Unknown;
                }
            }
        }

        public string FillColor { get; set; }

        public string StrokeColor { get; set; }

        public double StrokeWidth { get; set; }

        public bool StrokeScaling { get; set; }

        public bool IsClosedPath { get; set; }
    }
}
