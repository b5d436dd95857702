/*
 * Shows a scanner's output live while a floor scan is captured, then checks the finished data set
 * and passes it to subscribers of ScanReceived. OnShown builds a ScannerAdapter on MainFrm's
 * scanner and hooks its scan-line and data-set events, then changes Accept into a start-scan
 * button. BtnAcceptDoScan_Click queues StartCapture on MainFrm's thread. Each scan line feeds the
 * display, the title and a one-second timer that keeps Cancel disabled while lines keep arriving.
 * scanner_DataSetReceived rejects short scans, hands the data on, logs gaps in the scan numbers
 * and re-enables Accept, which then closes the form with OK because haveScanData is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Floormap3D.Properties;
using NLog;
using MilaBex;
using MilaBex.Controls;
using MilaBex.Devices.MFL;

namespace Floormap3D.Forms
{
    public partial class FrmScanLive : Form
    {
        /// <summary>
        /// Must be assigned before the form is shown, because OnShown creates the adapter only when
        /// this is set; the click and threshold handlers use its Fm3Scanner.
        /// </summary>
        public MainForm MainFrm;
        public bool AutoClose;
        private ScannerAdapter scanner;
        /// <summary>
        /// Set only after a data set passes the length check; BtnClose_Click turns it into
        /// DialogResult.OK, otherwise Cancel.
        /// </summary>
        private bool haveScanData;
        /// <summary>
        /// Created in OnShown and restarted on every scan line, so it ticks only after a second
        /// with no lines.
        /// </summary>
        private System.Windows.Forms.Timer cancelButtonMonitor;
        public ColourSettingsList BiLevel;
        public ColourSettingsList Gradient;
        private ColourSettingsList colorSettings;
        /// <summary>
        /// Passed to AutoStopChannel subscribers when a scan completes.
        /// </summary>
        private volatile byte[] autoStopChannels = new byte[64];
        private readonly Logger logger = LogManager.GetLogger("FrmScanLive");
        private FrmScanLiveMode _mode = FrmScanLiveMode.MFLScan;

        public FrmScanLive()
        {
            InitializeComponent();
            thresholding1.UpdatePercentage += thresholding1_UpdatePercentage;
            scrTReady.Text = string.Empty;
        }

        public event ReceivedScan ScanReceived;

        public event EventHandler<EventArgsGeneric<byte[]>> AutoStopChannel;

        public event EventHandler<bool> ScanWidth300;

        public bool AutoStop
        {
            get { return ChkBxAutoStop.Checked; }
            // Detaches the CheckedChanged handler while setting, so a programmatic change does not
            // call SetAutoStop on the scanner.
            set
            {
                ChkBxAutoStop.CheckedChanged -= ChkBxAutoStop_CheckedChanged;
                ChkBxAutoStop.Checked = value;
                ChkBxAutoStop.CheckedChanged += ChkBxAutoStop_CheckedChanged;
            }
        }

        public int AutoStopThreshold
        {
            get { return thresholding1.Value; }
            // Maps the 0–256 slider value onto the display's 0–1 threshold (64 becomes 0.25), then
            // rebuilds the colour list so a bi-level palette splits at the new value.
            set
            {
                thresholding1.Value = value;
                liveDataDisplay1.Threshold = value / 256f;
                MakeColourList();
            }
        }

        public int? AutoStopThresholdPrevious
        {
            get { return thresholding1.PreviousValue; }
            set { thresholding1.PreviousValue = value; }
        }

        public FrmScanLiveMode Mode
        {
            get { return _mode; }
            // Calibration checks the gradient option, which raises lRBGradient_CheckedChanged and
            // applies the Gradient list, then locks auto-stop, colour choice and the slider. Scan
            // mode unlocks auto-stop and the colour options and redraws the bar and value, but
            // leaves thresholding1.Enabled as it was.
            set
            {
                _mode = value;
                switch (_mode)
                {
                    case FrmScanLiveMode.MFLCalibration:
                        ChkBxAutoStop.Enabled = false;
                        lRBGradient.Checked = true;
                        lRBGradient.Enabled = false;
                        lRBBiLevel.Enabled = false;
                        thresholding1.Enabled = false;
                        thresholding1.DrawBar = false;
                        thresholding1.DrawValue = false;
                        thresholding1.Invalidate();
                        break;
                    default:
                        ChkBxAutoStop.Enabled = true;
                        lRBGradient.Enabled = true;
                        lRBBiLevel.Enabled = true;
                        thresholding1.DrawBar = true;
                        thresholding1.DrawValue = true;
                        thresholding1.Invalidate();
                        break;
                }
            }
        }

        public ColourSettingsList ColorSettings
        {
            get { return colorSettings; }
            // Outside scan mode the display threshold is 0, so calibration colours the full range.
            set
            {
                colorSettings = value;
                thresholding1.SetColorList(value);
                if (Mode == FrmScanLiveMode.MFLScan)
                {
                    liveDataDisplay1.Threshold = thresholding1.Value / 256f;
                }
                else {
                    liveDataDisplay1.Threshold = 0;
                }
                liveDataDisplay1.Colours = value;
            }
        }

        public enum FrmScanLiveMode
        {
            MFLCalibration,
            MFLScan
        }

        /// <summary>
        /// Bi-level takes precedence and is tweaked at the slider fraction, e.g. the designer value
        /// 25 gives 25/256 ≈ 0.098. If the checked option's list is null, the current colours stay.
        /// </summary>
        private void MakeColourList()
        {
            if (BiLevel != null && lRBBiLevel.Checked)
            {
                ColorSettings = BiLevel.TweakList(thresholding1.Value/256f);
            }
            else if (Gradient != null && lRBGradient.Checked)
            {
                ColorSettings = Gradient;
            }
        }

        /// <summary>
        /// Raised when the slider moves: reapplies the value through AutoStopThreshold, which
        /// rebuilds the colours, and sends the auto-stop state and threshold to the scanner so a
        /// running capture uses them.
        /// </summary>
        private void thresholding1_UpdatePercentage(int percentValue)
        {
            AutoStopThreshold = thresholding1.Value;
            liveDataDisplay1.Threshold = thresholding1.Value / 256f;
            MainFrm.Fm3Scanner.SetAutoStop(ChkBxAutoStop.Checked, AutoStopThreshold);
        }

        /// <summary>
        /// Attached to Accept by the designer and again after a scan is started.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            DialogResult = haveScanData ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The form has no border, so a one-pixel black frame is drawn; the -1 keeps the right
            // and bottom edges inside the form.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
        }

        /// <summary>
        /// Releases the adapter and timer that OnShown created, then detaches this form's handlers
        /// from the adapter.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (scanner != null)
            {
                scanner.Dispose();
                scanner.ScanLineReceived -= StartCancelButtonMonitor;
            }
            cancelButtonMonitor?.Stop();
            cancelButtonMonitor?.Dispose();
            base.OnClosing(e);
            if (MainFrm == null || scanner == null)
            {
                return;
            }
            scanner.ScanLineReceived -= liveDataDisplay1.ScanLineReceived;
            scanner.ScanLineReceived -= ChangeTitle;
            scanner.ScanLineReceived -= StartCancelButtonMonitor;
            scanner.DataSetReceived -= scanner_DataSetReceived;
        }

        protected override void OnShown(EventArgs e)
        {
            switch (Mode)
            {
                case FrmScanLiveMode.MFLCalibration:
                    screenTitle1.Text = Resources.FrmScanLive_MFLCalibration;
                    break;
                default:
                    screenTitle1.Text = Resources.FrmScanLive_MFLScan;
                    break;
            }

            if (lRBBiLevel.Checked)
            {
                MakeColourList();
            }
            else if (lRBGradient.Checked)
            {
                ColorSettings = Gradient;
            }
            if (MainFrm == null)
            {
                return;
            }
            // The adapter exists only from here on, so the scanning handlers below rely on MainFrm
            // having been set.
            scanner = new ScannerAdapter(MainFrm.Fm3Scanner, 10240000L);
            liveDataDisplay1.SetScannerAdapter(scanner);
            scanner.ScanLineReceived += liveDataDisplay1.ScanLineReceived;
            scanner.ScanLineReceived += ChangeTitle;
            scanner.ScanLineReceived += StartCancelButtonMonitor;
            scanner.DataSetReceived += scanner_DataSetReceived;
            ScannerAdapter.ScanUpdate = 16000;
            BtnAccept.Text = "Start Scan";
            // The first click now starts capture instead of closing; BtnAcceptDoScan_Click swaps
            // the handlers back.
            BtnAccept.Click -= BtnClose_Click;
            BtnAccept.Click += BtnAcceptDoScan_Click;
            scrTReady.Text = Resources.FrmScanLive_PressToScan;

            base.OnShown(e);
            cancelButtonMonitor = new System.Windows.Forms.Timer();
            // Cancel is re-enabled once 1000 ms pass without a scan line.
            cancelButtonMonitor.Interval = 1000;
            cancelButtonMonitor.Tick += cancelTimer_Tick;
        }

        /// <summary>
        /// Raised from the adapter for every scan line, so timer and control changes are marshalled
        /// with BeginInvoke. The first line starts the timer and locks Cancel, auto-stop and the
        /// slider; later lines restart the timer.
        /// </summary>
        private void StartCancelButtonMonitor(object sender, EventArgs e)
        {
            if (!cancelButtonMonitor.Enabled)
            {
                this.BeginInvoke((MethodInvoker) (() =>
                {
                    cancelButtonMonitor.Start();
                    BtnCancel.Enabled = false;
                    ChkBxAutoStop.Enabled = false;
                    thresholding1.Enabled = false;
                }));
                return;
            }
            this.BeginInvoke((MethodInvoker) (() =>
            {
                cancelButtonMonitor.Stop();
                cancelButtonMonitor.Start();
            }));
        }

        /// <summary>
        /// A tick means a second passed with no scan line: Cancel comes back and the timer waits
        /// for the next line to restart it.
        /// </summary>
        private void cancelTimer_Tick(object sender, EventArgs e)
        {
            if (!BtnCancel.Enabled)
            {
                BtnCancel.BeginInvoke((MethodInvoker) (() => BtnCancel.Enabled = true));
                cancelButtonMonitor.Stop();
            }
        }

        private void BtnAcceptDoScan_Click(object sender, EventArgs e)
        {
            // Subscribers get null before capture begins, then whether the 300 width option is
            // checked.
            ScanReceived?.Invoke(null);
            ScanWidth300?.Invoke(sender, lRB300.Checked);
            BtnAccept.Click -= BtnAcceptDoScan_Click;
            BtnAccept.Click += BtnClose_Click;
            // Accept stays disabled until the data set has been processed.
            BtnAccept.Enabled = false;
            BtnAccept.Text = "Accept";
            scrTReady.Text = Resources.FrmScanLive_ReadyToScan;
            MainFrm.BeginInvoke((MethodInvoker) delegate
            {
                try
                {
                    // Runs on MainFrm's thread; a failure is shown on this form and Cancel is
                    // re-enabled.
                    MainFrm.Fm3Scanner.StartCapture(scanner, ChkBxAutoStop.Checked, AutoStopThreshold);
                }
                catch (Exception ex)
                {
                    this.BeginInvoke((MethodInvoker) (() =>
                    {
                        new FrmMessageBox().Show(ex.ToString(), Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        BtnCancel.Enabled = true;
                    }));
                }
            });
        }

        private void ChangeTitle(object sender, EventArgs e)
        {
            // Unsubscribes itself, so only the first scan line changes the title.
            scanner.ScanLineReceived -= ChangeTitle;
            this.BeginInvoke((MethodInvoker) (() =>
            {
                scrTReady.Text = "Scanning";
            }));
        }

        private void scanner_DataSetReceived(byte[] data)
        {
            scanner.ScanLineReceived -= StartCancelButtonMonitor;
            cancelButtonMonitor.Stop();
            // Data is split into 320-byte rows and more than 100 whole rows are needed: 32,320
            // bytes give 101 rows and pass, 32,319 give 100 and are rejected. On rejection Accept
            // stays disabled, so the user can only cancel.
            if (data == null || data.Length/320 <= 100)
            {
                BtnAccept.Invoke((MethodInvoker) (() =>
                {
                    new FrmMessageBox().Show(Resources.PnlScan_ShortScan_ScanAgain, Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    BtnAccept.Enabled = false;
                    BtnCancel.Enabled = true;
                }));
                return;
            }
            haveScanData = true;
            AutoStopChannel?.Invoke(this, new EventArgsGeneric<byte[]>(autoStopChannels));
            // Invoke waits until the UI shows the processing state before ScanReceived runs on
            // this thread.
            Invoke((MethodInvoker) (() =>
            {
                BtnCancel.Enabled = false;
                scrTReady.Text = Resources.FrmScanLive_Processing;
            }));
            if (ScanReceived != null)
            {
                ScanReceived(data);
                logger.Trace("checking for missing scan lines");
                var found = false;
                var lastScannumber = -1;
                // Each row starts with a 32-bit scan number read in the machine's byte order.
                // Numbers rising by more than 2 are logged, e.g. 10 then 14 gives "10 expected 12
                // got 14"; steps of 1 or 2 and decreases pass.
                for (var i = 0; i + 4 <= data.Length; i += 320)
                {
                    var scannumber = BitConverter.ToInt32(data, i);
                    if (lastScannumber >= 0 && (scannumber - lastScannumber) > 2)
                    {
                        logger.Error("  {0} expected {1} got {2}\n", lastScannumber, (lastScannumber + 2), scannumber);
                        found = true;
                    }
                    lastScannumber = scannumber;
                }
                if (!found)
                {
                    logger.Trace("  none found");
                }
            }
            // Accept now closes with OK because haveScanData is set.
            BeginInvoke((MethodInvoker) (() =>
            {
                BtnAccept.Enabled = true;
                BtnCancel.Enabled = false;
                scrTReady.Text = Resources.FrmScanLive_FinishedProcessing;
                if (AutoClose)
                {
                    Close();
                    DialogResult = DialogResult.OK;
                }
            }));
        }

        private void ChkBxAutoStop_CheckedChanged(object sender, EventArgs e)
        {
            // Sends the new checkbox state with the current slider value; the AutoStop setter
            // bypasses this.
            MainFrm.Fm3Scanner.SetAutoStop(ChkBxAutoStop.Checked, thresholding1.Value);
        }

        /// <summary>
        /// Shared by both colour options; the unchecking event is ignored so work runs once per
        /// switch. The bar is drawn only for gradient in scan mode.
        /// </summary>
        private void lRBGradient_CheckedChanged(object sender, EventArgs e)
        {
            var radioButton = sender as RadioButton;
            if (radioButton == null || !radioButton.Checked)
            {
                return;
            }
            liveDataDisplay1.BiLevel = lRBBiLevel.Checked;
            thresholding1.DrawBar = ! lRBBiLevel.Checked && Mode == FrmScanLiveMode.MFLScan;
            if (radioButton.Equals(lRBBiLevel))
            {
                MakeColourList();
            }
            else if (radioButton.Equals(lRBGradient))
            {
                ColorSettings = Gradient;
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // Stops the capture, then closes with Cancel even when scan data was received.
            MainFrm.Fm3Scanner.StopCapture(-1);
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
