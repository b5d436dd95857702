/*
 * Drives the layout view's status bar. The constructor adds seven labels to StatusItems, and
 * write-only properties format the cursor position, selection size, measurement unit, tool mode
 * and load queue count into them. Positions and sizes arrive in millimetres and are converted with
 * the active measurement unit, so no text is shown for them until ActiveMeasurementUnit has been
 * set. Setting the unit does not refresh text already shown; the new unit takes effect on the next
 * cursor or size update.
 */
using ZENRITIX.Core.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using Milabex.Core;


namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome
{
    public class LayoutHomeStatusBarViewModel : StatusBarViewModel
    {
        private MeasurementUnit activeMeasurementUnit;
        private Label cursorPositionXLabel;
        private Label cursorPositionYLabel;
        private Label cursorPositionUnitLabel;
        private Label toolModeLabel;
        private Label sizeXLabel;
        private Label sizeYLabel;
        private Label loadQueueCountLabel;
        private Size? size;

        public LayoutHomeStatusBarViewModel()
        {
            CreateItems();
        }

        /// <summary>
        /// The labels go into StatusItems in this order: X, Y, width, height, unit, tool mode, load
        /// queue. The two position labels get 130 and the rest get 80.
        /// </summary>
        private void CreateItems()
        {
            cursorPositionXLabel = GetStatusLabel(130);
            StatusItems.Add(cursorPositionXLabel);

            cursorPositionYLabel = GetStatusLabel(130);
            StatusItems.Add(cursorPositionYLabel);

            sizeXLabel = GetStatusLabel(80);
            StatusItems.Add(sizeXLabel);

            sizeYLabel = GetStatusLabel(80);
            StatusItems.Add(sizeYLabel);

            cursorPositionUnitLabel = GetStatusLabel(80);
            StatusItems.Add(cursorPositionUnitLabel);

            toolModeLabel = GetStatusLabel(80);
            StatusItems.Add(toolModeLabel);

            loadQueueCountLabel = GetStatusLabel(80);
            StatusItems.Add(loadQueueCountLabel);
        }

        public int LoadQueueCount
        {
            set { loadQueueCountLabel.Content = value.ToString(); }
        }

        /// <summary>
        /// When set, each cursor label also shows, in brackets, the position relative to this
        /// origin.
        /// </summary>
        public Point? CustomOrigin { get; set; }


        /// <summary>
        /// With CustomOrigin (10, 5) and a cursor at (25, 8) mm, the X label reads "X: a [b]". Here
        /// a is 25 mm and b is 15 mm, each converted to the small unit and rounded to two decimals.
        /// </summary>
        public Point CursorPosition
        {
            set
            {
                // With no unit, the update is dropped and the labels keep their previous text.
                if (activeMeasurementUnit != null)
                {
                    if (CustomOrigin == null)
                    {
                        cursorPositionXLabel.Content = string.Format("X: {0}", Math.Round(activeMeasurementUnit.ToSmallUnitFromMM(value.X), 2));
                        cursorPositionYLabel.Content = string.Format("Y: {0}", Math.Round(activeMeasurementUnit.ToSmallUnitFromMM(value.Y), 2));
                    }
                    else
                    {
                        cursorPositionXLabel.Content = string.Format("X: {0} [{1}]", Math.Round(activeMeasurementUnit.ToSmallUnitFromMM(value.X), 2),
                                                                                     Math.Round(activeMeasurementUnit.ToSmallUnitFromMM(value.X - CustomOrigin.Value.X), 2));

                        cursorPositionYLabel.Content = string.Format("Y: {0} [{1}]", Math.Round(activeMeasurementUnit.ToSmallUnitFromMM(value.Y), 2),
                                                                                     Math.Round(activeMeasurementUnit.ToSmallUnitFromMM(value.Y - CustomOrigin.Value.Y), 2));
                    }
                }
            }
        }

        /// <summary>
        /// Null collapses both size labels to zero width without clearing their text. A value
        /// restores width 80 and, when a unit is set, writes W and H rounded to two decimals.
        /// </summary>
        public Size? Size
        {
            set
            {
                size = value;

                if (size == null)
                {
                    sizeXLabel.Width = 0;
                    sizeYLabel.Width = 0;
                }
                else
                {
                    sizeXLabel.Width = 80;
                    sizeYLabel.Width = 80;

                    if (activeMeasurementUnit != null)
                    {
                        sizeXLabel.Content = string.Format("W: {0}", Math.Round(activeMeasurementUnit.ToSmallUnitFromMM(size.Value.Width), 2));
                        sizeYLabel.Content = string.Format("H: {0}", Math.Round(activeMeasurementUnit.ToSmallUnitFromMM(size.Value.Height), 2));
                    }
                }
            }
        }

        /// <summary>
        /// The value must not be null, because its SmallUnitName is read right after it is stored.
        /// </summary>
        public MeasurementUnit ActiveMeasurementUnit
        {
            set
            {
                activeMeasurementUnit = value;
                cursorPositionUnitLabel.Content = string.Format("{0}", value.SmallUnitName);
            }
        }

        /// <summary>
        /// Values other than the four listed leave the previous text on the label.
        /// </summary>
        public DocumentToolMode DocumentToolMode
        {
            set
            {
                switch (value)
                {
                    case DocumentToolMode.Drag:
                        toolModeLabel.Content = "Drag";
                        break;
                    case DocumentToolMode.None:
                        toolModeLabel.Content = "None";
                        break;
                    case DocumentToolMode.RectangleSelect:
                        toolModeLabel.Content = "Rect";
                        break;
                    case DocumentToolMode.Select:
                        toolModeLabel.Content = "Select";
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
