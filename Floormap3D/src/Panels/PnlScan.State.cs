using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Floormap3D.Forms;
using MilaBex.Controls;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using NLog;

namespace Floormap3D.Panels
{
    /// <summary>
    /// The scanning panel: the plate display with its side menus (main, view, track, threshold,
    /// labelling, palette and free scan). This part holds its state, its start and the handlers
    /// shared by the menus.
    /// </summary>
    public partial class PnlScan : UserControl
    {
        private static Logger logger = LogManager.GetLogger("PnlScan");

        private readonly MainForm _mainFrm;
        private readonly SwitchController switchController;

        /// <summary>One-based number of the track being scanned or shown.</summary>
        public int CurrentTrack = 1;
        public int CurrentScanSegment;

        private bool _freescanMode;
        private FrmScanProgress _progressBar;
        private TrackDataSet _currentScan;
        private FrmProveUp _mb;
        private MFLScannerCalibration freeScanCal;
        private MainForm.ColourMaps colorPalettePanel1Map;
        private string _status = string.Empty;

        private bool _processing;
        private bool _cancelled;
        private bool _waiting;
        private bool _resume;
        private bool _save;
        private bool _doingATransverse;
        private bool _lengthUpdated;
        private bool faultDetected;
        private volatile bool updatingPosition;

        private int _offset;
        private int TrackLength;
        private int StartScanLocation;
        private double CurrentScanDistance;
        private int FeedbackStartScanLocation;
        private int thresholdRaw;
        private int thresholdMeasured = 20;
        private int thresholdMFLi;

        private PointF _transverseFrom;
        private PointF _transverseTo;

        /// <summary>Encoder positions from the scanner in free-scan mode, newest on top.</summary>
        private readonly ConcurrentStack<int> posStack = new ConcurrentStack<int>();

        public PnlScan(MainForm mainFrm)
        {
            InitializeComponent();
            _mainFrm = mainFrm;
            switchController = new SwitchController(tblLayScan, tblLayMenu, 220);
            switchController.SwitchMenu(null);
        }

        /// <summary>
        /// Free-scan mode (MFLi3000) has its own main menu: scan, motor, export.
        /// </summary>
        public bool FreescanMode
        {
            get { return _freescanMode; }
            set
            {
                _freescanMode = value;
                switchController.MainMenu = value ? tblLayFreescan : tblLayMenu;
                switchController.SwitchMenu(null);
            }
        }

        /// <summary>
        /// Gives the plate display the colour and grey arrays of the tank's selected calibration.
        /// </summary>
        public void SetColourForPanel()
        {
            if (_mainFrm.activeTank != null &&
                _mainFrm.activeTank.Calibration != null &&
                _mainFrm.activeTank.Calibration.Count > 0)
            {
                plateDisplay1.SetColourArray(_mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
                plateDisplay1.SetGreyArray(_mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
            }
        }

        /// <summary>
        /// Scanning needs the licence's scan module, a plate with the current track on it and a
        /// calibration in the tank.
        /// </summary>
        private bool ShouldScanButtonBeEnabled()
        {
            return MainForm.ScanButtonActive
                   && _mainFrm.activePlate != null
                   && CurrentTrack >= 1 && CurrentTrack <= _mainFrm.activePlate.Tracks.Count
                   && _mainFrm.activeTank != null && _mainFrm.activeTank.Calibration != null
                   && _mainFrm.activeTank.Calibration.Count > 0;
        }

        /// <summary>
        /// Shows the plates in the panel's title; a plate not yet valid is marked with a star.
        /// </summary>
        private void ShowInformation(List<PlateInformation> plates)
        {
            screenTitle1.Text = string.Join(", ", plates.Select(p => p.Valid ? p.Plate : p.Plate + " *"));
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            if (CheckPlateModified() == DialogResult.Cancel) return;
            updatingPosition = false;
            _mainFrm.ShowControl(null);
        }

        private void BtnZoomInClick(object sender, EventArgs e)
        {
            plateDisplay1.Zoom *= 1.25f;
        }

        private void BtnZoomOutClick(object sender, EventArgs e)
        {
            plateDisplay1.Zoom /= 1.25f;
        }

        private void BtnZoomFitClick(object sender, EventArgs e)
        {
            plateDisplay1.AutoZoom();
        }

        /// <summary>
        /// Free scan: the one track of the free-scan plate is scanned afresh, and the scanner's
        /// position is followed on the display meanwhile.
        /// </summary>
        private void BtnScanClickFreeScan(object sender, EventArgs e)
        {
            CurrentTrack = 1;
            _resume = false;
            updatingPosition = true;
            _mainFrm.Fm3Scanner.FinalPosition += FreeScanPositionHandler;
            new System.Threading.Thread(UpdateFreeScanPosition) { IsBackground = true }.Start();
            try
            {
                BtnScanClick(sender, e);
            }
            finally
            {
                updatingPosition = false;
                _mainFrm.Fm3Scanner.FinalPosition -= FreeScanPositionHandler;
            }
            BtnExport.Enabled = _mainFrm.activePlate.Tracks[0].HasScans();
        }

        /// <summary>
        /// Export in free scan: the scanned plate is saved into the tank, then the track menu opens
        /// on it.
        /// </summary>
        private void BtnPlateMenuClickFreeScan(object sender, EventArgs e)
        {
            SavePlate(false);
            BtnPlateMenuClick(sender, e);
        }

        /// <summary>
        /// Free-scan plates have a single track along their centre line and no transverse tracks.
        /// </summary>
        private void BtnTransverseClickFreeScan(object sender, EventArgs e)
        {
            new FrmMessageBox().Show(Properties.Resources.PnlScan_BtnTransverse_Click_No_Transverse_Track_supported,
                Properties.Resources.PnlScan_BtnTransverse_Click_Error, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
