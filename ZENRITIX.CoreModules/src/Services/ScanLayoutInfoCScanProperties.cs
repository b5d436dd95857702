/*
 * Adapts one C-scan placed on a layout for the property editor, reading and writing its
 * ScanLayoutInfo. Stored values are in millimetres and radians. Getters convert them to the
 * layout's measurement unit and degrees, and report position against a corner offset rotated with
 * the scan. Setters that change geometry or flags do not write the entity directly. They build
 * actions and run them through the layout's ActionManager. Refresh re-announces the computed
 * values after outside changes.
 */
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Graphics;
using Milabex.Core;
using Milabex.WPF.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using ZENRITIX.CoreModules.ViewModels;

using SharpDX;
using ZENRITIX.CoreModules.ViewModels.Documents;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using System.Windows;

namespace ZENRITIX.CoreModules.Services
{
    public class ScanLayoutInfoCScanProperties : Properties.BaseItemProperties, IScanLayoutInfoProperties, IHasProperties
    {

        /// <summary>
        /// Loaded once in the constructor, only to read the scan's name.
        /// </summary>
        private Scan scan = null;

        // Entity fields
        private ScanLayoutInfo scanLayoutInfo = null;
        private Vector2 renderOffset;

        // General
        private string scanName;

        private double previousX;
        private double previousY;
        private double previousRotation;

        public ScanLayoutInfoCScanProperties(ScanLayoutInfo scanLayoutInfo, LayoutManager LayoutManager)
            : base(scanLayoutInfo, scanLayoutInfo.ScanId, ZENRITIX.Data.Model.ObjectType.CScan, LayoutManager)
        {
            this.scanLayoutInfo = scanLayoutInfo;
            // Half the stored width and height in millimetres.
            this.renderOffset = new Vector2((float)(scanLayoutInfo.ScaleX / 2),(float)(scanLayoutInfo.ScaleY / 2) );

            using (ScanController controller = new ScanController())
            {
                // The name is captured here, so Name keeps this value even if the scan is renamed
                // later.
                scan = controller.GetScan(scanLayoutInfo.ScanId);
                this.scanName = scan.Name;
            }
        }

        /// <summary>
        /// Returning the instance itself gives a stable reference, so the editor's equality check
        /// recognises a reselected item.
        /// </summary>
        public object GetProperties()
        {
            return this;
        }

        /// <summary>
        /// Hidden from the property grid; only the converted properties below are shown.
        /// </summary>
        [Browsable(false)]
        public ScanLayoutInfo ScanLayoutInfo
        {
            get { return scanLayoutInfo; }
            set { scanLayoutInfo = value; }
        }

        /// <summary>
        /// Rotates the vector (ScaleX/2, -ScaleY/2) by the stored rotation in radians. With ScaleX
        /// 100, ScaleY 40 and rotation 0, this gives (50, -20).
        /// </summary>
        Vector2 GetOriginOffset()
        {
            Vector2 originOffset = new Vector2((float)(scanLayoutInfo.ScaleX / 2), (float)(-scanLayoutInfo.ScaleY /2));
            Matrix rotationMatrix = Matrix.RotationZ((float)scanLayoutInfo.Rotation);
            return Vector2.TransformCoordinate(originOffset, rotationMatrix);
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
        [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_X_description")]
        public double PositionX
        {
            get
            {
                Vector2 originOffset = GetOriginOffset();
                // Subtracts the offset before conversion. With stored PositionX 150 mm and offset
                // X 50, the value converted is 100 mm.
                return LayoutManager.MeasurementUnit.ToLargeUnitFromMM(scanLayoutInfo.PositionX - originOffset.X, 0);
            }
            set
            {
                Vector2 originOffset = GetOriginOffset();
                // Reverses the getter: the value is converted back to millimetres and the offset
                // added, so the comparison below is done in stored units.
                double setValueAsMM = LayoutManager.MeasurementUnit.ToMMFromLargeUnit(value) + originOffset.X;

                if (scanLayoutInfo.PositionX != setValueAsMM)
                {
                    double moveDistanceMM = (setValueAsMM - scanLayoutInfo.PositionX);
                    Selection selection = new Selection(scanLayoutInfo);
                    // Bounds must be calculated before WorldBounds.Value is read for the move
                    // action.
                    selection.CalculateBounds();

                    // The move is expressed as a millimetre distance from the current position,
                    // not as an absolute target.
                    LayoutManager.ActionManager.Execute(new MoveSelectionAction(LayoutManager, selection, 
                                                            selection.WorldBounds.Value, moveDistanceMM, 0), true);
                }
            }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
        [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_Y_description")]
        public double PositionY
        {
            get
            {
                Vector2 originOffset = GetOriginOffset();
                // The Y axis is shown flipped. With stored PositionY 30 and offset Y -20, the
                // value converted is 50 mm and is displayed negated.
                return -LayoutManager.MeasurementUnit.ToLargeUnitFromMM(scanLayoutInfo.PositionY - originOffset.Y, 0);
            }
            set
            {
                Vector2 originOffset = GetOriginOffset();
                // Both the conversion and the sign flip are undone here, so a value read from the
                // getter and set back produces no move.
                double setValueAsMM = -LayoutManager.MeasurementUnit.ToMMFromLargeUnit(value) + originOffset.Y;

                if (scanLayoutInfo.PositionY != setValueAsMM)
                {
                    double moveDistanceMM = (setValueAsMM - scanLayoutInfo.PositionY);
                    Selection selection = new Selection(scanLayoutInfo);
                    selection.CalculateBounds();

                    // The distance is passed negated, matching the flipped Y axis of the getter.
                    LayoutManager.ActionManager.Execute(new MoveSelectionAction(LayoutManager, selection, 
                                                            selection.WorldBounds.Value, 0, -moveDistanceMM), true);
                }
            }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Width")]
        [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_Width_description")]
        public double Width
        {
            // Read-only; stored width in millimetres converted to the small unit and rounded to
            // three decimals.
            get { return Math.Round(LayoutManager.MeasurementUnit.ToSmallUnitFromMM(scanLayoutInfo.ScaleX, 0), 3); }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Height")]
        [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_Height_description")]
        public double Height
        {
            // Read-only; stored height converted the same way as Width.
            get { return Math.Round(LayoutManager.MeasurementUnit.ToSmallUnitFromMM(scanLayoutInfo.ScaleY, 0), 3); }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Rotation")]
        [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_Rotation_description")]
        public double Rotation
        {
            get
            {
                // In C#, % keeps the sign of its operand, so -90° stays -90 here and is raised to
                // 270 below.
                float rotation = MathUtil.RadiansToDegrees((float)scanLayoutInfo.Rotation) % 360f;
                if (rotation < 0)
                {
                    rotation = rotation + 360f;
                }

                // The angle is reported in the range [0, 360) with one decimal.
                return Math.Round(rotation, 1);
            }
            set
            {
                // The change is a relative angle. With stored rotation 0 and an entered value of
                // 450, 450 % 360 = 90°, giving a diff of about 1.571 rad.
                float diff = MathUtil.DegreesToRadians(((float)value) % 360.0f) - (float)scanLayoutInfo.Rotation;
                // The scan turns about the centre of its current world bounds.
                System.Windows.Point rotationCenter = scanLayoutInfo.WorldBounds.GetCenter();

                Selection selection = new Selection(scanLayoutInfo);
                selection.CalculateBounds();

                LayoutManager.ActionManager.Execute(new AddSelectionRotationAction(LayoutManager, selection, 
                                                        diff, rotationCenter), true);
            }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Category_general")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Name")]
        [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_Name_description")]
        public string Name
        {
            get
            {
                return scanName;
            }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Category_Display")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Force_Overlay")]
        [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_ForceOverlay_description")]
        public bool ForceOverlay
        {
            get
            {
                return scanLayoutInfo.ForceOverlay;
            }
            set
            {
                if (scanLayoutInfo.ForceOverlay != value)
                {
                    // Only a real change creates an action; the expression names the entity
                    // property the action edits.
                    LayoutManager.ActionManager.Execute(new EditPropertyAction<bool>(LayoutManager, this, scanLayoutInfo,
                                        () => scanLayoutInfo.ForceOverlay, value), true);
                }
            }
        }

        [TranslatableDisplayName("ZENRITIX.CoreModules::FlipX")]
        [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_FlipX_description")]
        public bool FlipX
        {
            get
            {
                return scanLayoutInfo.FlipX;
            }
            set
            {
                if (scanLayoutInfo.FlipX != value)
                {
                    // Same pattern as ForceOverlay, applied to FlipX.
                    LayoutManager.ActionManager.Execute(new EditPropertyAction<bool>(LayoutManager, this, scanLayoutInfo,
                                        () => scanLayoutInfo.FlipX, value), true);
                }
            }
        }
        /// <summary>
        /// Raises change notifications for the computed properties so the grid reads them again.
        /// </summary>
        public override void Refresh()
        {
            RaisePropertyChanged("PositionX");
            RaisePropertyChanged("PositionY");
            RaisePropertyChanged("Rotation");
            RaisePropertyChanged("ForceOverlay");
            RaisePropertyChanged("Width");
            RaisePropertyChanged("Height");
        }
    }
}
