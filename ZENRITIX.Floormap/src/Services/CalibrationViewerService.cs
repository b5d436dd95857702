/*
 * Loads an inspection scan's calibration for the calibration viewer tool and turns it into chart
 * points. When the scan-target event fires and the tool window is active, LoadCalibrationData
 * awaits LoadCalibrationForScanAsync. That method takes a one-slot semaphore and, on a thread-pool
 * task, deserializes the calibration file named by the scan's CalibrationId. It then builds six
 * point arrays: three signal curves from GetSignalData and three peak traces from GetTraceData.
 * The view model receives the result, which it reads by position, or null when there is no
 * calibration or any step throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZENRITIX.Floormap.Tools.CalibrationViewer;
using ZENRITIX.Core;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.Events;
using MilaBex.Devices.MFL;
using System.Windows;
using System.Runtime.Serialization.Formatters.Binary;
using ZENRITIX.Data.EF;
using System.Threading;
using System.Threading.Tasks;

namespace ZENRITIX.Floormap.Services
{
    /// <summary>
    /// Pairs the deserialized calibration with the six point arrays built from it. The view model
    /// reads CalibrationViewData by index: signals at 0 to 2 and traces at 3 to 5, each in top,
    /// bottom, stars order.
    /// </summary>
    public class CalibrationData
    {
        public MFLScannerCalibration MFLScannerCalibration { get; set; }
        public List<Point[]> CalibrationViewData { get; set; }
    }

    public partial class CalibrationViewerService : Service
    {
        #region Constants -------------------------------------------------------

        /// <summary>
        /// Number of samples scanned per trace row; GetSignalData reads columns dataOffset to
        /// dataOffset + 63.
        /// </summary>
        private const int SEGMENT_DATA_WIDTH = 64;
        private const int BOTTOM_DATA_INDEX = 128; // Bottom long sensor data
        /// <summary>
        /// Top and bottom offsets have the same value; the two curves differ because they read
        /// different filtered scans.
        /// </summary>
        private const int TOP_DATA_INDEX = 128; // Top long sensor data
        /// <summary>
        /// The stars curve reads columns 192 to 255, so its source rows need at least 256 entries.
        /// </summary>
        private const int STARS_DATA_INDEX = 192; // Top star sensor data
        /// <summary>
        /// Multiplies every x coordinate, for signal row indices and peak positions alike; signal
        /// row 5 is drawn at x = 10.
        /// </summary>
        private const int HORIZONTAL_SCALE = 2;// Horizontal scale factor for calibration data view         

        private const int BOTTOM_CALIBRATION_VIEW_DATA_INDEX = 0;
        private const int TOP_CALIBRATION_VIEW_DATA_INDEX = 1;
        private const int STARS_CALIBRATION_VIEW_DATA_INDEX = 2;

        #endregion Constants ----------------------------------------------------
        #region Fields ----------------------------------------------------------

        private CalibrationViewerViewModel calibrationViewerViewModel;
        /// <summary>
        /// One formatter instance serves every deserialization; the semaphore below keeps loads
        /// from running at the same time.
        /// </summary>
        private BinaryFormatter binaryFormatter = new BinaryFormatter();
        /// <summary>
        /// Initial count 1, so only one LoadCalibrationForScanAsync body runs at a time and a later
        /// scan change waits for the earlier load to release it.
        /// </summary>
        SemaphoreSlim loadSemaphore = new SemaphoreSlim(1);

        #endregion Fields -------------------------------------------------------
        #region Construction and Destruction ------------------------------------

        public CalibrationViewerService()
        {
            this.calibrationViewerViewModel = new CalibrationViewerViewModel();
            // Subscribing in the constructor tracks scan changes from creation, but
            // OnTargetScanChanged ignores them until the tool is active.
            SubscribeEvents();
        }

        #endregion Construction and Destruction ---------------------------------
        #region Event Subscriptions and Handlers --------------------------------

        internal void CreateWindow()
        {
            // Registers the view model created in the constructor, so the window shows the same
            // instance this service later updates.
            ServiceManager.GetService<IWindowManagerService>().RegisterTool(calibrationViewerViewModel, true);
        }

        #endregion Event Subscriptions and Handlers -----------------------------
        #region Event Subscriptions and Handlers --------------------------------

        private void SubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ScanTargetChangedEvent>().Subscribe(OnTargetScanChanged);
        }

        #region Event Handlers --------------------------------------------------

        private void OnTargetScanChanged(ScanTargetEventArgs args)
        {
            // Nothing here loads the calibration for a scan that changed while the tool was
            // inactive.
            if (ServiceManager.GetService<IWindowManagerService>().IsToolActive(calibrationViewerViewModel))
            {
                LoadCalibrationData(args.Scan);
            }
        }


        #endregion Event Handlers -----------------------------------------------

        #endregion Event Subscriptions and Handlers -----------------------------
        #region Methods ----------------------------------------------------------

        /// <summary>
        /// Being async void, its caller does not wait on it. Any exception from loading, including
        /// a missing or unreadable file, is swallowed, and the viewer receives null, which the view
        /// model turns into a cleared view.
        /// </summary>
        private async void LoadCalibrationData(Scan scan)
        {
            CalibrationData calibrationData = null;
            try
            {
                calibrationData = await LoadCalibrationForScanAsync(scan);
            }
            catch (Exception)
            {
                calibrationData = null;
            }
            calibrationViewerViewModel.CalibrationData = calibrationData;
        }

        private async Task<CalibrationData> LoadCalibrationForScanAsync(Scan scan)
        {
            CalibrationData calibrationData = null;
            // The wait comes before any work, so two quick scan changes are deserialized one after
            // the other rather than together.
            await loadSemaphore.WaitAsync();
            try
           {
                await Task.Run(() =>
                {
                    // A null scan or a scan with no CalibrationId leaves calibrationData null; the
                    // caller passes that on and the view model clears.
                    if (scan != null && scan.CalibrationId != null)
                    {
                        calibrationData = new CalibrationData();
                        // Deserialization comes first because every array below reads from this
                        // calibration.
                        calibrationData.MFLScannerCalibration = DeserializeCalibration(scan.CalibrationId);

                        // The order of the Add calls fixes the indices SetView reads: 0 top
                        // signal, 1 bottom, 2 stars, 3 top trace, 4 bottom, 5 stars.
                        calibrationData.CalibrationViewData = new List<Point[]>();
                        // Signal data: top, bottom and stars
                        calibrationData.CalibrationViewData.Add(GetSignalData(calibrationData.MFLScannerCalibration.TopFilteredScan, TOP_DATA_INDEX));
                        calibrationData.CalibrationViewData.Add(GetSignalData(calibrationData.MFLScannerCalibration.BottomFilteredScan, BOTTOM_DATA_INDEX));
                        // The stars curve is taken from the top filtered scan at offset 192, past
                        // the 64 columns read for the top curve.
                        calibrationData.CalibrationViewData.Add(GetSignalData(calibrationData.MFLScannerCalibration.TopFilteredScan, STARS_DATA_INDEX));

                        // Trace data: top, bottom and stars
                        calibrationData.CalibrationViewData.Add(GetTraceData(calibrationData.MFLScannerCalibration.CalibrationPeaksList, 0, PlateSide.Top));
                        calibrationData.CalibrationViewData.Add(GetTraceData(calibrationData.MFLScannerCalibration.CalibrationPeaksList, 0, PlateSide.Bottom));
                        // The stars trace uses peak set 3 with the top peak fields, while top and
                        // bottom use set 0, so CalibrationPeaksList needs at least four entries.
                        calibrationData.CalibrationViewData.Add(GetTraceData(calibrationData.MFLScannerCalibration.CalibrationPeaksList, 3, PlateSide.Top));
                    }
                });

                // Returning inside the try lets the finally release the semaphore once the task
                // has finished, including when the task threw.
                return calibrationData;
            }
            finally
            {
                loadSemaphore.Release();
            }
        }

        /// <summary>
        /// Builds a four-point polyline from one peak set: the 20, 40, 60 and 80 peaks of the
        /// chosen side. Each x is the position times HORIZONTAL_SCALE and each y is the peak value.
        /// For a PlateSide other than Top or Bottom, the preallocated array of four zero points is
        /// returned.
        /// </summary>
        private Point[] GetTraceData(MFLCalibrationPeaks[] calibrationPeaks, int index, PlateSide plateSide)
        {
            Point[] result = new Point[4];

            switch (plateSide)
            {
                case PlateSide.Top:
                    result = new Point[]
                {
                    new Point(calibrationPeaks[index].TopPeak20Position * HORIZONTAL_SCALE, calibrationPeaks[index].TopPeak20Value),
                    new Point(calibrationPeaks[index].TopPeak40Position * HORIZONTAL_SCALE, calibrationPeaks[index].TopPeak40Value),
                    new Point(calibrationPeaks[index].TopPeak60Position * HORIZONTAL_SCALE, calibrationPeaks[index].TopPeak60Value),
                    new Point(calibrationPeaks[index].TopPeak80Position * HORIZONTAL_SCALE, calibrationPeaks[index].TopPeak80Value)
                };
                    break;
                case PlateSide.Bottom:
                    result = new Point[]
                {
                    new Point(calibrationPeaks[index].BottomPeak20Position * HORIZONTAL_SCALE, calibrationPeaks[index].BottomPeak20Value),
                    new Point(calibrationPeaks[index].BottomPeak40Position * HORIZONTAL_SCALE, calibrationPeaks[index].BottomPeak40Value),
                    new Point(calibrationPeaks[index].BottomPeak60Position * HORIZONTAL_SCALE, calibrationPeaks[index].BottomPeak60Value),
                    new Point(calibrationPeaks[index].BottomPeak80Position * HORIZONTAL_SCALE, calibrationPeaks[index].BottomPeak80Value)
                };
                    break;
            }

            return result;
        }


        /// <summary>
        /// Reduces each trace row to one point: x is the row index times HORIZONTAL_SCALE, and y is
        /// the largest of the 64 samples starting at dataOffset. Because max starts at 0, a row
        /// whose samples are all negative plots at 0. Example: row 3 whose window peaks at 57
        /// becomes (6, 57). An empty list gives an empty array.
        /// </summary>
        private Point[] GetSignalData(List<int[]> sourceData, int dataOffset)
        {
            int dataWidth = SEGMENT_DATA_WIDTH;
            int numTraces = sourceData.Count;

            Point[] points = new Point[numTraces];

            for (int i = 0; i < numTraces; i++)
            {
                int max = 0;
                for (int j = 0; j < dataWidth; j++)
                {
                    int data = sourceData[i][j + dataOffset];
                    if (data > max)
                    {
                        max = data;
                    }
                }
                points[i] = new Point(i * HORIZONTAL_SCALE, max);
            }
            return points;
        }


        private MFLScannerCalibration DeserializeCalibration(string calibrationId)
        {
            // The file name is the CalibrationId itself, resolved under the file manager's
            // calibration folder. File.OpenRead throws if the file is absent, and the using block
            // closes the stream after deserialization.
            using (FileStream file = File.OpenRead(Path.Combine(ServiceManager.GetService<IFileManagerService>().CalibrationPath, calibrationId)))
            {
                // The cast throws InvalidCastException if the stored object is not an
                // MFLScannerCalibration; LoadCalibrationData then turns that into null.
                return (MFLScannerCalibration)binaryFormatter.Deserialize(file);
            }
        }


        #endregion Methods ------------------------------------------------------

    }
}
