/*
 * Holds what the calibration viewer displays. Setting CalibrationData either copies its six point
 * arrays into the signal and trace properties or clears them all. Every setter goes through Set,
 * and the CalibrationData setter uses Set's bool result to skip unchanged values. Top and bottom
 * curves start visible and stars hidden. The constructor sets a translated title and docks the
 * tool on the right in the "FLOATING" group.
 */
using Milabex.WPF.Localization;
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Core;
using System.Windows;
using ZENRITIX.Floormap.Services;

namespace ZENRITIX.Floormap.Tools.CalibrationViewer
{
    public class CalibrationViewerViewModel : ToolItemViewModel
    {
        #region Fields ----------------------------------------------------------

        private CalibrationData calibrationData;

        /// <summary>
        /// Initial visibility: top and bottom curves on, stars off.
        /// </summary>
        private bool topVisible=true;
        private bool bottomVisible = true;

        private bool starsVisible = false;

        private Point[] topSignal;
        private Point[] bottomSignal;
        private Point[] starsSignal;

        private Point[] topTrace;
        private Point[] bottomTrace;
        private Point[] starsTrace;
        private Point[] threshold;

        #endregion Fields -------------------------------------------------------
        #region Properties ------------------------------------------------------

        public CalibrationData CalibrationData
        {
            get { return calibrationData; }
            set
            {
                // The branch runs only when Set returns true; assigning the same instance again
                // does not rebuild the arrays.
                if (Set(() => CalibrationData, ref calibrationData, value))
                {
                    // Null data and data without a calibration both clear the view; a load that
                    // failed arrives here as null.
                    if (CalibrationData != null)
                    {
                        if (this.CalibrationData.MFLScannerCalibration != null)
                        {
                            SetView(this.CalibrationData);
                        }
                        else
                        {
                            ClearView();
                        }
                    }
                    else
                    {
                        ClearView();
                    }
                }
            }
        }

        /// <summary>
        /// The indices follow the order in which LoadCalibrationForScanAsync adds the arrays: 0 to
        /// 2 are signals and 3 to 5 are traces, each in top, bottom, stars order. At least six
        /// entries are required, which that loader supplies whenever it sets MFLScannerCalibration.
        /// </summary>
        private void SetView(CalibrationData calibrationData)
        {
            this.TopSignal = calibrationData.CalibrationViewData[0];
            this.BottomSignal = calibrationData.CalibrationViewData[1];
            this.StarsSignal = calibrationData.CalibrationViewData[2];


            this.TopTrace = calibrationData.CalibrationViewData[3];
            this.BottomTrace = calibrationData.CalibrationViewData[4];
            this.StarsTrace = calibrationData.CalibrationViewData[5];
        }

        /// <summary>
        /// Nulls all six arrays; the visibility flags and Threshold keep their values.
        /// </summary>
        private void ClearView()
        {
            this.TopSignal = null;
            this.BottomSignal = null;
            this.StarsSignal = null;

            this.TopTrace = null;
            this.BottomTrace = null;
            this.StarsTrace = null;
        }

        /// <summary>
        /// The visibility flags are only stored and notified here; nothing in this class reads
        /// them.
        /// </summary>
        public bool TopVisible
        {
            get { return topVisible; }
            set
            {
                Set(() => TopVisible, ref topVisible, value);
            }
        }

        public bool BottomVisible
        {
            get { return bottomVisible; }
            set
            {
                Set(() => BottomVisible, ref bottomVisible, value);
            }
        }

        public bool StarsVisible
        {
            get { return starsVisible; }
            set
            {
                Set(() => StarsVisible, ref starsVisible, value);
            }
        }


        public Point[] TopSignal
        {
            get { return topSignal; }
            set
            {
                this.Set(() => TopSignal, ref topSignal, value);
            }
        }

        public Point[] BottomSignal
        {
            get { return bottomSignal; }
            set
            {
                this.Set(() => BottomSignal, ref bottomSignal, value);
            }
        }

        public Point[] StarsSignal
        {
            get { return starsSignal; }
            set
            {
                this.Set(() => StarsSignal, ref starsSignal, value);
            }
        }

        public Point[] TopTrace
        {
            get { return topTrace; }
            set
            {
                this.Set(() => TopTrace, ref topTrace, value);
            }
        }

        public Point[] BottomTrace
        {
            get { return bottomTrace; }
            set
            {
                this.Set(() => BottomTrace, ref bottomTrace, value);
            }
        }

        public Point[] StarsTrace
        {
            get { return starsTrace; }
            set
            {
                this.Set(() => StarsTrace, ref starsTrace, value);
            }
        }

        public Point[] Threshold
        {
            get { return threshold; }
            set
            {
                this.Set(() => Threshold, ref threshold, value);
            }
        }
        #endregion Properties ---------------------------------------------------
        #region Construction and Destruction ------------------------------------

        public CalibrationViewerViewModel()
        {
            // The title is translated once, at construction, from the key "Calibration_Viewer".
            Title = TranslationManager.Instance.Translate("Calibration_Viewer");
            DefaultDock = DockLocation.Right;
            DockGroup = "FLOATING";
        }

        #endregion Construction and Destruction ---------------------------------
    }
}
