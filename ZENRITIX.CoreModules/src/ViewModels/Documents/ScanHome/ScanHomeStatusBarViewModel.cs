/*
 * A status bar for the scan view that shows cursor X, Y and the unit name in three labels created
 * by the base class. The active unit is set first, and after that each cursor position in
 * millimetres is converted to that unit's small unit and rounded for display.
 */
using ZENRITIX.Core.ViewModels;
using System.Windows.Controls;
using Milabex.Core;

namespace ZENRITIX.CoreModules.ViewModels.Documents.ScanHome
{
    public class ScanHomeStatusBarViewModel : StatusBarViewModel
    {
        private MeasurementUnit activeMeasurementUnit;

        /// <summary>
        /// The setter stores the unit for the cursor conversion and relabels the unit field. The
        /// value must not be null, because SmallUnitName is read straight away.
        /// </summary>
        public MeasurementUnit ActiveMeasurementUnit
        {
            set
            {
                activeMeasurementUnit = value;
                cursorPositionUnitLabel.Content = string.Format("{0}", value.SmallUnitName);
            }
        }

        private Label cursorPositionXLabel;
        private Label cursorPositionYLabel;
        private Label cursorPositionUnitLabel;


        /// <summary>
        /// Positions arrive in millimetres and are rounded to two decimals after conversion, so a
        /// converted 12.3456 shows as "X: 12.35". Until a unit is set, updates are ignored and the
        /// labels keep their old text.
        /// </summary>
        public System.Windows.Point CursorPosition
        {
            set
            {
                if (activeMeasurementUnit != null)
                {
                    cursorPositionXLabel.Content = string.Format("X: {0}", System.Math.Round(activeMeasurementUnit.ToSmallUnitFromMM(value.X, 0), 2));
                    cursorPositionYLabel.Content = string.Format("Y: {0}", System.Math.Round(activeMeasurementUnit.ToSmallUnitFromMM(value.Y, 0), 2));
                }

            }
        }

        public ScanHomeStatusBarViewModel()
            : base()
        {
            CreateItems();
        }

        /// <summary>
        /// The labels appear in the order they are added, X then Y then unit, with widths of 130,
        /// 130 and 80. They are created in the constructor so that both setters can write to them.
        /// </summary>
        private void CreateItems()
        {

            cursorPositionXLabel = base.GetStatusLabel(130);
            base.StatusItems.Add(cursorPositionXLabel);

            cursorPositionYLabel = base.GetStatusLabel(130);
            base.StatusItems.Add(cursorPositionYLabel);

            cursorPositionUnitLabel = base.GetStatusLabel(80);
            base.StatusItems.Add(cursorPositionUnitLabel);


        }




    }
}
