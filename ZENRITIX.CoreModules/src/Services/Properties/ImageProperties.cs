/*
 * Exposes an image's position and rotation as editable properties in display units, converting to
 * and from the millimetres and radians kept in a ScanLayoutInfo. A changed value is applied by
 * executing an EditPropertyAction through the layout manager's action manager rather than by
 * writing the field, and an unchanged value produces no action. Refresh raises change
 * notifications so a bound property view reads the values again.
 */
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Layout;
using Milabex.WPF.Localization;
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class ImageProperties : BaseItemProperties
    {
        private ScanLayoutInfo scanLayoutInfo;
        private double previousX;
        private double previousY;
        private double previousRotation;

        /// <summary>
        /// Registers with the base class using the layout info's ScanId as the object id and the
        /// Image object type.
        /// </summary>
        public ImageProperties(ScanLayoutInfo scanLayoutInfo, LayoutManager layoutManager)
            : base(scanLayoutInfo, scanLayoutInfo.ScanId, ObjectType.Image, layoutManager)
        {
            this.scanLayoutInfo = scanLayoutInfo;
        }

        [Browsable(false)]
        public ScanLayoutInfo ScanLayoutInfo
        {
            get { return scanLayoutInfo; }
            set { scanLayoutInfo = value; }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Layout")]
        public double X
        {
            get 
            {
                // PositionX is stored in millimetres. The getter converts it to the layout's
                // current large unit, and the setter converts back before comparing.
                return LayoutManager.MeasurementUnit.ToLargeUnitFromMM(scanLayoutInfo.PositionX);
            }
            set 
            {
                var position = LayoutManager.MeasurementUnit.ToMMFromLargeUnit(value);
                if (scanLayoutInfo.PositionX != position)
                {
                    LayoutManager.ActionManager.Execute(new EditPropertyAction<double>(LayoutManager, this, scanLayoutInfo, () => scanLayoutInfo.PositionX, position), true);
                }
            }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Layout")]
        public double Y
        {
            get 
            { 
                // Y is shown with its sign flipped relative to the stored PositionY, and the
                // setter negates again, so entering the displayed value back leaves the position
                // unchanged.
                return -LayoutManager.MeasurementUnit.ToLargeUnitFromMM(scanLayoutInfo.PositionY); 
            }
            set
            {
                var position = -LayoutManager.MeasurementUnit.ToMMFromLargeUnit(value);
                if (scanLayoutInfo.PositionY != position)
                {
                    LayoutManager.ActionManager.Execute(new EditPropertyAction<double>(LayoutManager, this, scanLayoutInfo, () => scanLayoutInfo.PositionY, position), true);
                }
            }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Layout")]
        public double Rotation
        {
            get 
            {
                // Stored rotation is in radians; the displayed angle is brought into the range 0
                // to under 360 and rounded to two decimals, e.g. -90 degrees shows as 270.
                var angle = MathUtil.RadiansToDegrees((float)scanLayoutInfo.Rotation);
                if (angle < 0)
                {
                    angle = 360 + angle;
                }
                else if (angle >= 360)
                {
                    angle -= 360;
                }

                return Math.Round(angle, 2);
            }
            set 
            {
                // C# % keeps the sign, so 370 is stored as 10 degrees in radians, while -30 stays
                // negative and later reads back as 330.
                double rotation = MathUtil.DegreesToRadians(((float)value) % 360f);
                if (scanLayoutInfo.Rotation != rotation)
                {
                    LayoutManager.ActionManager.Execute(new EditPropertyAction<double>(LayoutManager, this, scanLayoutInfo, () => scanLayoutInfo.Rotation, rotation), true);
                }
            }
        }

        public override void Refresh()
        {
            RaisePropertyChanged("X");
            RaisePropertyChanged("Y");
            RaisePropertyChanged("Scale");
		    RaisePropertyChanged("Rotation");
		    RaisePropertyChanged("Width");
		    RaisePropertyChanged("Height");
        }

    }
}
