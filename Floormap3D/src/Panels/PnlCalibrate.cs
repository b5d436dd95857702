/*
 * Runs the scanner calibration screen: it walks the operator through the calibration scans, loads
 * and restores calibrations and writes the result back to the tank and plate. The constructor sets
 * default gains and flags, then fills the controls from the tank's selected calibration.
 * OnParentChanged works as an attach and detach hook. On attach it subscribes to scanner state
 * changes, removes tabs that do not apply to the program mode and reloads the selected
 * calibration. On detach it unsubscribes and sets the main form's Scan and Calibrate buttons.
 * DoCalibration keeps a deep copy of the previous calibration, and RevertBackToOldCal restores
 * that copy when the user cancels or generation fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Floormap3D.Forms;
using Floormap3D.Properties;
using NLog;
using MilaBex;
using MilaBex.Controls;
using MilaBex.Controls.Universal;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using ZedGraph;

namespace Floormap3D.Panels
{
    public partial class PnlCalibrate : UserControl
    {
        private readonly MainForm mainFrm;
        protected int[] GainAutoBias;
        private double GainCoating;
        protected int[] GainRectify;
        private double GainThickness;
        private int xGain;
        private int yGain;
        private int zGain;
        private int uGain;
        /// <summary>
        /// Calibration currently being built or edited; DoCalibration replaces it with a fresh
        /// instance and RevertBackToOldCal puts the previous one back.
        /// </summary>
        private MFLScannerCalibration _cal;
        private bool _cancelled;
        private Logger logger = LogManager.GetLogger("PnlCalibrate");
        private List<int[]> _gainTest;
        private Bitmap _gainTestImage;
        private int _graphMode;
        private bool _processing;
        private FrmScanProgress _progressBar;
        private ScannerAdapter _scanner;
        private bool _showGraph;
        private bool _waiting;
        private bool _withoutAutoBiasFlag, _withoutRectifyFlag;
        /// <summary>
        /// Free-scan calibration for MFLi mode; BtnClose_Click treats a null Name as not yet saved,
        /// and a null value disables the free-scan graphs and thresholds when the panel is
        /// attached.
        /// </summary>
        private volatile FreescanCalibration freecal;
        private bool _finishedDataProcessing;
        /// <summary>
        /// Path of the reference calibration database; it is rebuilt each time the panel is
        /// attached.
        /// </summary>
        private string calDbPath;
        /// <summary>
        /// Previous calibration that BtnClose_Click restores when the user discards unsaved
        /// changes; it is cleared after use.
        /// </summary>
        private MFLScannerCalibration oldCal;
        private int windowSizing = 40;

        private TableLayoutPanel tableLayoutPanel1;
        private ScreenTitle screenTitle1;
        private TableLayoutPanel tableLayoutPanel2;
        private LocalisedButton BtnClose;
        private ZedGraphControl graphYAxis;
        private LocalisedButton BtnCalibrate;
        private LocalisedButton BtnLoadCalibration;
        private LocalisedButton BtnSaveCalibration;
        private LocalisedTabControl tabGraphs;
        private TabPage tabYAxis;
        private TabPage tabUnderpole;
        private ZedGraphControl graphUnderpole;
        private TabPage imageScan;
        private PictureBox pbScanImage;
        private System.Windows.Forms.Label lblUSensors;
        private TabPage tpGainTesting;
        private PictureBox pbGainImage;
        private LocalisedButton btnScanPlate;
        private LocalisedButton btnSaveScan;
        private TextBox tbUGain;
        private TextBox tbYGain;
        private TextBox tbXGain;
        private TextBox tbZGain;
        private LocalisedLabel lblURange;
        private LocalisedButton btnUMinus;
        private LocalisedLabel lblYRange;
        private LocalisedButton btnYMinus;
        private LocalisedLabel lblXRange;
        private LocalisedButton btnUPlus;
        private LocalisedButton btnXMinus;
        private LocalisedButton btnYPlus;
        private LocalisedLabel lblZRange;
        private LocalisedButton btnXPlus;
        private LocalisedButton btnZMinus;
        private LocalisedButton btnZPlus;
        private LocalisedButton btnShowAutobiased;
        private LocalisedButton btnShowMaxGraphs;
        private LocalisedButton btnRectify;
        private ZedGraphControl zgPeaks;
        private LocalisedButton btnSaveGainCalibration;
        private LocalisedLabel lblSensorsU;
        private LocalisedLabel lblSensorsY;
        private TabPage tabXAxis;
        private ZedGraphControl graphXAxis;
        public LocalisedLabel lblCalibration;
        private LocalisedButton BtnExportCurve;
        private TabPage tpFreeScan;
        private TableLayoutPanel tableLayoutPanel3;
        private MilaBex.Controls.Thresholding threshReporting;
        private ZedGraphControl zedFreeY;
        private ZedGraphControl zedFreeMFLi;
        private MilaBex.Controls.Thresholding threshMFLi;
        private TabPage tabHidden;
        private TableLayoutPanel tableLayoutPanel4;
        private TableLayoutPanel tableLayoutPanel5;
        private ZedGraphControl graphMFLReference;
        private LocalisedButton btnSaveCalToDB;
        private TableLayoutPanel tableLayoutPanel6;
        private ZedGraphControl graphStarsReference;
        private DataGridView dGVUValues;
        private TableLayoutPanel tableLayoutPanel7;
        private DataGridView dGVUValuesReference;
        private System.Windows.Forms.Label LblDGVUReference;
        private System.Windows.Forms.Label LblDGVU;

        public FreescanCalibration Freecal
        {
            get { return freecal; }
            set { freecal = value; }
        }

        /// <summary>
        /// Builds the controls, blanks the graphs and sets the default gains and flags before any
        /// calibration is loaded into the controls.
        /// </summary>
        public PnlCalibrate(MainForm mainFrm)
        {
            this.mainFrm = mainFrm;
            InitializeComponent();
            BlankGraphs();

            _processing = false;
            // All four axis gains start at 1024 until a calibration supplies other values.
            zGain = 1024;

            xGain = 1024;
            yGain = 1024;
            uGain = 1024;

            _withoutAutoBiasFlag = true;
            _withoutRectifyFlag = true;
            _graphMode = 0; //0=no graph, 1=normal, 2=max, 3=x3d
            _showGraph = false;
            _finishedDataProcessing = false;

            // Only CalibrationFile is checked before indexing, so CurrentlySelectedCalibration
            // must already be a valid index into Calibration whenever CalibrationFile is set.
            if (mainFrm.activeTank != null && mainFrm.activeTank.CalibrationFile != null)
                UpdateControlsFromCalibration(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration]);
            else
                UpdateControlsFromCalibration(null);        

            // In MFLi mode the U range label is reused to show the MFLi channel, and the U sensor
            // label is made visible.
            if (MainForm.Mode == MainForm.ProgramMode.MFLi3000)
            {
                lblUSensors.Visible = true;
                lblURange.Text = "MFLi";
            }
        }

        /// <summary>
        /// Removes all curves from the three sensor graphs and sets their axis maximum to 256 with
        /// zoom disabled, so every scan is drawn on the same fixed scale.
        /// </summary>
        private void BlankGraphs()
        {
            graphYAxis.GraphPane.CurveList.Clear();
            graphXAxis.GraphPane.CurveList.Clear();
            graphUnderpole.GraphPane.CurveList.Clear();

            //Make graph titles visible
            graphYAxis.GraphPane.Title.IsVisible = true;

            //set graph 1 axis
            graphYAxis.GraphPane.XAxis.Scale.Max = 256;
            graphYAxis.GraphPane.YAxis.Scale.Max = 256;
            graphYAxis.GraphPane.YAxis.Title.Text = Resources.PnlCalibrate_PnlCalibrate_Sensor_Value;
            // AxisChange recalculates the pane layout after the scale and title change; without it
            // the new limits are not shown until the next resize.
            graphYAxis.GraphPane.AxisChange();
            graphYAxis.IsEnableZoom = false;

            //set graph 2 axis
            graphXAxis.GraphPane.Title.IsVisible = true;
            graphXAxis.GraphPane.XAxis.Scale.Max = 256;
            graphXAxis.GraphPane.YAxis.Scale.Max = 256;
            graphXAxis.GraphPane.YAxis.Title.Text = Resources.PnlCalibrate_PnlCalibrate_X_Sensor_Value;
            graphXAxis.GraphPane.AxisChange();
            graphXAxis.IsEnableZoom = false;
            graphUnderpole.GraphPane.Title.IsVisible = true;
            //set graph 3 axis
            graphUnderpole.GraphPane.XAxis.Scale.Max = 256;
            graphUnderpole.GraphPane.YAxis.Scale.Max = 256;
            graphUnderpole.GraphPane.YAxis.Title.Text = Resources.PnlCalibrate_PnlCalibrate_Sensor_Value;
            graphUnderpole.GraphPane.AxisChange();
            graphUnderpole.IsEnableZoom = false;
        }


        /// <summary>
        /// A non-null Parent means the panel has just been shown and a null Parent means it has
        /// been removed, so setup and teardown share this method.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                BtnCalibrate.Enabled = ShouldCalibrateBeEnabled();
                // This subscription is paired with the unsubscribe in the detach branch; without
                // that pairing, each time the panel is shown again another handler would be added.
                mainFrm.Fm3Scanner.StateChanged += Fm3Scanner_StateChanged;

                calDbPath = Path.Combine(MainForm.DataLocation2, "ConfigurationFiles", "reference.calDb");
                // The database save button appears only when a registry flag is set.
                btnSaveCalToDB.Visible = Floormap3D.RegistryHelper.GetBoolean(@"Software\Milabex (UK) Ltd\FM3Di", "SaveDB");

                // The gain-testing and X-axis tabs are removed in every mode; the switch below
                // removes further tabs depending on the mode.
                tabGraphs.Controls.Remove(tpGainTesting);
                tabGraphs.Controls.Remove(tabXAxis);
                switch (MainForm.Mode)
                {
                    case MainForm.ProgramMode.MFLi3000:
                        tabGraphs.Controls.Remove(tabHidden);
                        tabGraphs.Controls.Remove(tabXAxis);
                        tabGraphs.Controls.Remove(tabYAxis);
                        tableLayoutPanel6.Controls.Remove(graphStarsReference);
                        tableLayoutPanel6.SetRowSpan(graphUnderpole, 2);
                        tableLayoutPanel6.Invalidate();
                        BtnSaveCalibration.Visible = false;
                        threshMFLi.SetColorList(mainFrm.ColourSettings[MainForm.ColourMaps.MFLi.ToString()]);
                        threshReporting.SetColorList(mainFrm.ColourSettings[MainForm.ColourMaps.Realtime.ToString()]);
                        threshMFLi.DrawValue = true;
                        threshReporting.DrawValue = true;
                        // With no calibrations or no free-scan calibration, the free-scan graphs
                        // and their overlays are cleared and the threshold controls are disabled,
                        // so no stale thresholds can be edited.
                        if (mainFrm.activeTank.Calibration == null || mainFrm.activeTank.Calibration.Count == 0||Freecal == null)
                        {
                            UpdateControlsFromCalibration(null);
                            Freecal = null;
                            foreach (var gcontrol in new[] {zedFreeY, zedFreeMFLi, graphUnderpole})
                            {
                                gcontrol.GraphPane.CurveList.Clear();
                                gcontrol.GraphPane.GraphObjList.Clear();
                                gcontrol.Invalidate();
                            }
                            threshReporting.PreviousValue = null;
                            threshMFLi.PreviousValue = null;
                            zedFreeMFLi.Enabled = false;
                            zedFreeY.Enabled = false;
                            threshReporting.Enabled = false;
                            threshMFLi.Enabled = false;
                        }
                        else
                        {
                            zedFreeMFLi.Enabled = true;
                            zedFreeY.Enabled = true;
                            threshReporting.Enabled = true;
                            threshMFLi.Enabled = true;
                            if (Freecal != null)
                            {
                                // The threshold controls start from the saved free-scan
                                // thresholds, so the operator sees the values currently in force.
                                threshMFLi.PreviousValue = Freecal.MFLiThreshold;
                                threshReporting.PreviousValue = Freecal.ReportingThreshold;
                            }
                        }
                        break;
                    default:
                        tabGraphs.Controls.Remove(tpFreeScan);
                        break;
                }

                // This overwrites the state from ShouldCalibrateBeEnabled set above, so the button
                // finally follows MainForm.ScanButtonActive.
                BtnCalibrate.Enabled = MainForm.ScanButtonActive;

                if (mainFrm.activePlate != null)
                {
                    MFLScannerCalibration cal = null;
                    // The selected index is range-checked before use; if it is out of range, cal
                    // stays null and the controls keep whatever the mode switch set.
                    if (mainFrm.activeTank.CurrentlySelectedCalibration >= 0 && mainFrm.activeTank.CurrentlySelectedCalibration < mainFrm.activeTank.Calibration.Count())

                        cal = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration];

                    if (cal != null)
                    {
                        bool loadCal = false;
                        var filepath = TankFileHelper.GetTankDir(MainForm.DataLocation, mainFrm.activeTank);
                        var filename = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Name + ".fm3cal.freescan";
                        // The .fm3cal.freescan file beside the tank decides the case: MFLi mode
                        // loads the calibration only if that file exists, and other modes only if
                        // it is absent. For example, MFLi mode with no such file clears the
                        // controls.
                        if (File.Exists(Path.Combine(filepath, filename)))
                        {
                            loadCal = MainForm.Mode == MainForm.ProgramMode.MFLi3000;
                        }
                        else
                        {
                            loadCal = MainForm.Mode != MainForm.ProgramMode.MFLi3000;
                        }
                        if (loadCal)
                            UpdateControlsFromCalibration(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration]);
                        else
                            UpdateControlsFromCalibration(null);
                    }
                }
                else if (MainForm.Mode == MainForm.ProgramMode.MFLi3000)
                {
                    if (mainFrm.activeTank.Calibration == null || mainFrm.activeTank.CurrentlySelectedCalibration < 0 ||
                        mainFrm.activeTank.CurrentlySelectedCalibration >= mainFrm.activeTank.Calibration.Count)
                    {
                        return;
                    }
                    var cal = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration];
                    var loadedCal =
                        LoadCalibration(Path.Combine(TankFileHelper.GetTankDir(MainForm.DataLocation, mainFrm.activeTank),
                                                     cal.Name + ".fm3cal"));
                    // If loading fails, the panel keeps its current state.
                    if (loadedCal == null) return;
                    
                    _cal = loadedCal;
                    // The selection index is updated first because the next three lines index
                    // Calibration with it. The loaded calibration is added to the tank if no match
                    // is found.
                    this.mainFrm.activeTank.CurrentlySelectedCalibration = SearchCalibrationOrAdd(_cal);
                    // Applies the loaded calibration's scanner configuration and attaches the
                    // calibrated and MFL colour maps it uses for drawing.
                    this.mainFrm.Fm3Scanner.SetConfig(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
                    this.mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].SetColourArray(this.mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
                    this.mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].SetGreyScaleArray(this.mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()]);
                    UpdateFreeScanControls();
                }
            }
            else
            {
                mainFrm.Fm3Scanner.StateChanged -= Fm3Scanner_StateChanged;
                // On detach, scanning is allowed only if the selected calibration has a filtered
                // top scan. Otherwise the main form offers Calibrate, and in MFLi mode Free Scan
                // is enabled only when a free-scan calibration exists.
                if (mainFrm.activeTank.CurrentlySelectedCalibration >= 0 &&
                    mainFrm.activeTank.CurrentlySelectedCalibration < mainFrm.activeTank.Calibration.Count() &&
                    mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].TopFilteredScan != null)
                {
                    mainFrm.BtnScan.Enabled = true;
                    mainFrm.BtnCalibrate.Visible = false;
                }
                else
                {
                    mainFrm.BtnScan.Enabled = false;
                    mainFrm.BtnCalibrate.Visible = true;
                    if (MainForm.Mode == MainForm.ProgramMode.MFLi3000)
                        mainFrm.BtnFreeScan.Enabled = Freecal != null;
                }
            }
        }

        /// <summary>
        /// Scanner state events can arrive off the UI thread, so Invoke runs the button update on
        /// the button's own thread.
        /// </summary>
        void Fm3Scanner_StateChanged(ScannerBase.State state)
        {
            BtnCalibrate.Invoke((MethodInvoker) (() =>
                {
                    BtnCalibrate.Enabled = ShouldCalibrateBeEnabled();
                }));
        }

        /// <summary>
        /// Calibration is offered only while the scanner is idle or in error (the states
        /// BtnCalibrate_Click accepts) and the program is
        /// not in the desktop mode.
        /// </summary>
        private bool ShouldCalibrateBeEnabled()
        {
            ScannerBase.State state = mainFrm.Fm3Scanner.GetState();
            return (state == ScannerBase.State.Idle || state == ScannerBase.State.Error) && MainForm.Mode != MainForm.ProgramMode.FM3DiDesktop;
        }

        /// <summary>
        /// Leaving the panel first settles unsaved work, then ties the plate to a calibration,
        /// saves the tank and moves to either the new-plate panel or the default view. Answering No
        /// to either prompt aborts the close and leaves everything as it was.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            if (MainForm.Mode == MainForm.ProgramMode.MFLi3000)
            {
                
                if (Freecal != null && _cal != null)
                {
                    // An unnamed free-scan calibration has never been saved; confirming the prompt
                    // discards both it and the main calibration.
                    if (Freecal.Name == null)
                    {
                        var fb = new FrmMessageBox();
                        var result = fb.Show(Resources.PnlCalibrate_CalibrationNotSaved, Resources.Dialog_Question, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == DialogResult.No)
                        {
                            return;
                        }
                        Freecal = null;
                        _cal = null;                        
                    }
                    else
                    {
                        threshMFLi.PreviousValue = Freecal.MFLiThreshold;
                        threshReporting.PreviousValue = Freecal.ReportingThreshold;
                        // A named free-scan calibration is rewritten over its tank-folder file
                        // only if that file already exists. The CalibrationFiles copy is refreshed
                        // from it only if that copy exists too, so no new files are created here.
                        var channelname = Path.GetDirectoryName(mainFrm.activeTank.FileLocation) + "\\\\" + Freecal.Name + ".fm3cal.freescan";
                        var calibrationName = Path.Combine(MainForm.DataLocation2, "CalibrationFiles", _cal.Name + ".fm3cal.freescan");
                        var names = new[] {channelname, calibrationName};
                        if (File.Exists(names[0]))
                        {
                            BinarySerialize.SaveGZ(names[0], Freecal);
                        }
                        if (File.Exists(names[1]))
                        {
                            // A failed copy is ignored, so closing continues even if the shared
                            // calibration file cannot be written.
                            try
                            {
                                File.Copy(names[0], names[1], true);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        SaveFreecalEmf();
                    }
                }
            }
            // An enabled Save button means a calibration exists that has not been saved;
            // confirming the prompt disables the button and restores oldCal.
            if (BtnSaveCalibration.Enabled)
            {
                var fb = new FrmMessageBox();
                var result = fb.Show(Resources.PnlCalibrate_CalibrationNotSaved, Resources.Dialog_Question, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (result == DialogResult.No)
                {
                    return;
                }
                BtnSaveCalibration.Enabled = false;
                RevertBackToOldCal(oldCal);
                oldCal = null;
            }
            // Count tallies every track that has scans, so the result is zero when no track has
            // scans or there are no tracks. Such a plate, or no plate at all,
            // may take the current calibration.
            if (mainFrm.activePlate == null || ((mainFrm.activePlate.Tracks != null) && mainFrm.activePlate.Tracks.Count(t => t.HasScans()) == 0))
            {
                if (mainFrm.activePlate != null)
                {                        
                    // The plate records the calibration index, its peaks and its file name as a
                    // deep copy, so later changes to the tank's calibration list do not alter what
                    // the plate stores.
                    mainFrm.activePlate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                    ConfigDetails detailze = new ConfigDetails
                        {
                            PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GetPeaks(),
                            CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                            CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                        };
                    mainFrm.activePlate.Calibration = BinarySerialize.DeepClone(detailze);
                }
            }
            else
            {
                // A plate that already holds scans keeps its original calibration, so the tank
                // selection is switched back to it.
                mainFrm.activeTank.CurrentlySelectedCalibration = mainFrm.activePlate.AssociatedCalibrationIndex;
                
            }
            // A plate not yet on disk needs the new-plate panel after the tank is saved. The MFLi
            // flag passed to SaveTank selects the mode-specific save.
            if (!TankFileHelper.PlateExists(MainForm.DataLocation, mainFrm.activeTank, mainFrm.activePlate) && mainFrm.activePlate != null)
            {
                mainFrm.activeTank.CurrentlySelectedCalibration = mainFrm.activePlate.AssociatedCalibrationIndex;
                TankFileHelper.SaveTank(MainForm.DataLocation, mainFrm.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000 );
                mainFrm.ShowControl(mainFrm.pnlNewPlate);
            }
            else
            {
                TankFileHelper.SaveTank(MainForm.DataLocation, mainFrm.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                mainFrm.ShowControl(null);
            }
        }

        /// <summary>
        /// Runs a full calibration: it collects the thickness and coating settings, steps through
        /// the scan prompts, generates the calibration and draws its scan image. Any cancel or
        /// failure restores the previous calibration.
        /// </summary>
        private void DoCalibration()
        {
            MFLScannerCalibration oldcal = null;
            if (_cal != null)
                oldcal = BinarySerialize.DeepClone<MFLScannerCalibration>(_cal);
            // The new calibration starts from the scanner's current configuration with calibration
            // type NAW; the previous one survives only as the deep copy in oldcal.
            _cal = new MFLScannerCalibration
                {
                    ScannerConfiguration = ScannerBase.Config,
                    CalType = CalibrationType.NAW
                };
            var cit = new FrmSetCalibrationFile();
            cit.GetFilenames(Path.Combine(MainForm.DataLocation2, "ConfigurationFiles"));
            cit.ThickCoatAcc += AcceptedSettings;
            cit.ThickCoatCan += CancelSettings;

            // The main form drops TopMost so the settings dialog, and the message boxes that
            // follow, can stay in front of it.
            mainFrm.TopMost = false;
            cit.TopMost = true;
            DialogResult dr = cit.ShowDialog();
            bool firstrun = true;
            if (dr == DialogResult.OK)
            {

                // The sequence scans the top side, asks the operator to turn the plate over and
                // then scans the bottom side. Each side is scanned twice, and only the second scan
                // has a data handler, SetForwardData or SetReverseData, so only its data is
                // stored.
                var messages = new List<CalibrationMessage>();
                
                var mb = new FrmMessageBox();
                mb.TopMost = true;

                //for all new calibrations
                messages.Add(new CalibrationMessage(Resources.PnlCalibrate_Cal_Top,
                                                    Resources.calibration_top, false, null));
                messages.Add(new CalibrationMessage(Resources.PnlCalibrate_Cal_Top_20_80,
                                                    Resources.calibration_top_20_80, true, null));
                messages.Add(new CalibrationMessage(Resources.PnlCalibrate_Cal_Top_20_80,
                                                    Resources.calibration_top_20_80, true, SetForwardData));
                messages.Add(new CalibrationMessage(Resources.PnlCalibrate_DoCalibration_TurnOver,
                                                    Resources.calibration_top_bottom, false, null));
                messages.Add(new CalibrationMessage(Resources.PnlCalibrate_Cal_Bottom_20_80,
                                                    Resources.calibration_bottom_20_80, true, null));
                messages.Add(new CalibrationMessage(Resources.PnlCalibrate_Cal_Bottom_20_80,
                                                    Resources.calibration_bottom_20_80, true, SetReverseData));

                foreach (var cm in messages)
                {
                    mb.SetLabelImage(cm.Image);
                    dr = mb.Show(cm.Message, Resources.PnlCalibrate_DoCalibration_Calibration_Scan, MessageBoxButtons.OK,
                                 MessageBoxIcon.Exclamation);
                    // For scan steps the progress dialog runs a scan and raises ScanReceived with
                    // the data; a null DataCall adds no handler.
                    if (cm.DoScan)
                    {
                        firstrun = true;
                        var progress = new FrmScanProgress();
                        progress.ScanReceived += cm.DataCall;
                        progress.DoScanning = true;
                        progress.ShowProgress(false);
                        progress.SetHeadline(Resources.PnlCalibrate_DoCalibration_Calibration_Scan);

                        progress.mainFrm = mainFrm;
                        progress.CancelEnabled = true;
                        dr = progress.ShowDialog();
                        // Cancelling any scan resets the scanner and restores the previous
                        // calibration, so a partly built calibration is never kept.
                        if(dr == DialogResult.Cancel)
                        {
                            logger.Trace("DoCalibration cancel reset");
                            mainFrm.Fm3Scanner.Reset();
                            RevertBackToOldCal(oldcal);
                            return;
                        }

                    }
                    else
                    {
                        if (firstrun) firstrun = false;
                    }
                }
                // A true result means generation stopped early, so the gain tab and scan image are
                // skipped.
                if (GenerateCalibration1(mb, oldcal))
                {
                    return;
                }

                tpGainTesting.Enabled = true;
                pbScanImage.Image = GenerateScanImage(_cal, pbScanImage.Width, pbScanImage.Height);
                return;
            }
            // Reached only when the settings dialog was not accepted.
            RevertBackToOldCal(oldcal);
        }


        /// <summary>
        /// Converts the raw top scan to the filter format and runs the external filter sandbox with
        /// the plate thickness, the filter-length multiplier and the channels to remove. A null
        /// result means failure: the previous calibration is restored and true is returned so the
        /// caller stops.
        /// </summary>
        private bool GenerateCalibration1(FrmMessageBox mb, MFLScannerCalibration oldcal)
        {
            ConfigDetails detailz = null;
            var filterData = _cal.ConvertRawDataToFilterVersion(_cal.TopScan);
            FilterSandbox peaks = SandboxHelper.RunExternal(ref detailz, ref filterData, false,
                                                                  (decimal) (_cal.Thickness),
                                                                  MainForm.MultiplyFilterLength(), _cal.ScannerConfiguration.ChannelsToRemove());
            if (peaks == null)
            {
                RevertBackToOldCal(oldcal);
                return true;
            }
            return false;
        }

        /// <summary>
        /// With a previous calibration, an XML deep copy becomes current, so later edits to _cal do
        /// not change the saved copy. Its scanner configuration is reapplied, it is selected in the
        /// tank (added if missing) and scanning is enabled. Without one, the panel is left
        /// uncalibrated and the main form shows Calibrate instead of Scan.
        /// </summary>
        private void RevertBackToOldCal(MFLScannerCalibration oldcal)
        {
            if (oldcal != null)
            {
                _cal = XmlGeneric.DeepClone<MFLScannerCalibration>(oldcal);
                mainFrm.Fm3Scanner.SetConfig(_cal.ScannerConfiguration);
                mainFrm.BtnScan.Enabled = true;
                mainFrm.BtnCalibrate.Visible = false;
                BtnSaveCalibration.Enabled = false;
                mainFrm.activeTank.CurrentlySelectedCalibration = SearchCalibrationOrAdd(_cal);
            }
            else
            {
                _cal = null;
                mainFrm.BtnScan.Enabled = false;
                mainFrm.BtnCalibrate.Visible = true;
            }
        }
    }
}
