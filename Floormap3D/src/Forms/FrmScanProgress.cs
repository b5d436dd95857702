/*
 * Follows one scan capture from start to operator decision. When the form is shown, it builds a
 * new ScannerAdapter over the owner's scanner, wraps it in a synchronized stream and starts the
 * capture into that stream. Scan-line events update the progress bar and distance label on the UI
 * thread, and data-set events pass their bytes to ScanReceived. When the final position arrives,
 * the distance is hidden and Accept (plus Resume if Resumable) is enabled. The owner must set
 * mainFrm and DoScanning before showing the form, and closing detaches the handlers only under
 * that same condition.
 */
#region Using Statements

using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using MilaBex;
using MilaBex.Devices.MFL;
using MilaBex.Controls;
using MilaBex.Controls.Universal;
using Floormap3D.Properties;

#endregion

namespace Floormap3D.Forms
{

    public delegate void ClickAccept();

    public delegate void ClickResume();

    public delegate void ClickCancel();

    public delegate void ReceivedScan(byte[] data);

    public partial class FrmScanProgress : Form
    {
        public FrmScanProgress()
        {
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.None;
            
            // Both panels are taken out of the designer layout, and OnShown puts back only the
            // running panel, so the finished panel is never displayed here.
            tblLayFrm.Controls.Remove(tblLayFinished);
            tblLayFrm.Controls.Remove(tblLayRunning);
            StartPosition = FormStartPosition.CenterScreen;

            DoubleBuffered = true;
            scrTitle.Text = "Floormap3Di Scan";            
        }

        public event ClickAccept AcceptHasBeenClicked;
        public event ClickResume ResumeHasBeenClicked;
        public event ClickCancel CancelHasBeenClicked;
        public event ReceivedScan ScanReceived;

        protected override void OnShown(EventArgs e)
        {
            tblLayFrm.Controls.Add(tblLayRunning, 0, 1);
            tblLayFrm.SetColumnSpan(tblLayRunning, 3);
            scrTitle.Text = Resources.FrmScanProgress_OnShown_Floormap3D_Scan_ + Text;
            scrTitle.Text = "Floormap3Di Scan";

            // Accept and Resume stay disabled until scanner_FinalPosition enables them, while
            // Cancel remains usable throughout.
            BtnResume.Enabled = false;
            BtnAccept.Enabled = false;
            
            // Without both DoScanning and mainFrm no capture starts, and the dialog only shows
            // what callers push through UpdateProgressBar, SetHeadline and SetTitle.
            if (DoScanning && mainFrm != null)
            {
                // An adapter left from an earlier showing is disposed so that each showing
                // captures into a fresh one.
                if (_scanner != null)
                {
                    _scanner.Dispose();
                    _scanner = null;
                }
                _scanner = new ScannerAdapter(mainFrm.Fm3Scanner, 10240000);
                Stream stream = Stream.Synchronized(_scanner);
                // Handlers are attached before StartCapture so that events from the first data
                // reach this form.
                _scanner.ScanLineReceived += scanner_ScanLineReceived;
                _scanner.DataSetReceived += scanner_DataSetReceived;
                mainFrm.Fm3Scanner.FinalPosition += scanner_FinalPosition;

                try
                {
                    mainFrm.Fm3Scanner.StartCapture(stream, false);
                }
                catch (Exception ex)
                {
                    // A failed start is only reported, and the dialog stays open with Accept and
                    // Resume disabled.
                    FrmMessageBox msgBox = new FrmMessageBox();
                    msgBox.Show(ex.ToString(), Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            base.OnShown(e);
        }

        private void scanner_DataSetReceived(byte[] data)
        {
            if (ScanReceived != null)
            {
                ScanReceived(data);
            }

        }

        /// <summary>
        /// Invoke is called unconditionally, so this handler expects to run off the UI thread once
        /// the form's handle exists.
        /// </summary>
        private void scanner_ScanLineReceived(object sender, EventArgs e)
        {

            ScanlineReceivedArgs sdu = e as ScanlineReceivedArgs;
            if (sdu != null)
            {
                progressBar1.Invoke(new MethodInvoker(() => progressBar1.Value = (int)Math.Min(Math.Max(sdu.Line / 1000f, 0), 100)));
                LblDistanceRun.Invoke(new MethodInvoker(() =>
                {
                    // Distance is line count times EncoderRatio and is rounded to whole
                    // millimetres in that unit, so 1234 × 0.5 becomes 617.
                    double distance = sdu.Line * mainFrm.EncoderRatio;
                    if (UnitConverter.TargetType == UnitType.MilliMeter) distance = Math.Round(distance);
                    LblDistanceRun.Text = UnitConverter.FormatTo(distance);
                }));


            }

        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The guard matches the one in OnShown, so handlers are removed only when they were
            // added.
            if (DoScanning && mainFrm != null)
            {
                _scanner.ScanLineReceived -= scanner_ScanLineReceived;
                _scanner.DataSetReceived -= scanner_DataSetReceived;
                mainFrm.Fm3Scanner.FinalPosition -= scanner_FinalPosition;
            }

        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        public void ShowProgress(bool show)
        {
            progressBar1.Visible = show;
            LblDistance.Visible = show; 
        }


        #region Public Attributes

        public bool AcceptEnabled
        {
            get { return BtnAccept.Enabled; }
            set { BtnAccept.Enabled = value; }
        }

        public bool ResumeEnabled
        {
            get { return BtnResume.Enabled; }
            set { BtnResume.Enabled = value; }
        }

        public bool CancelEnabled
        {
            get { return BtnCancel.Enabled; }
            set { BtnCancel.Enabled = value; }
        }
        /// <summary>
        /// Both must be set before the form is shown, because OnShown and scanner_FinalPosition
        /// read them.
        /// </summary>
        public bool DoScanning;
        public bool Resumable;
        #endregion

        public void ProgressBarVisible()
        {

            this.progressBar1.Visible = true;
        }

        public void ProgressBarNotVisible()
        {
            this.progressBar1.Visible = false;
        }

        private void UpdateDistanceLbl(double distance)
        {
            if (UnitConverter.TargetType == UnitType.MilliMeter)
                distance = Math.Round(distance);
            LblDistanceRun.Text = UnitConverter.FormatTo(distance);
        }


        #region Overridden Methods

        /// <summary>
        /// The form has no border style, so a one-pixel black frame is drawn around the client area
        /// instead.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        #endregion

        #region Events

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (DoScanning && mainFrm != null)
            {
                // FinalPosition is detached before closing so that a late report cannot re-enable
                // buttons on a closing form.
                mainFrm.Fm3Scanner.FinalPosition -= scanner_FinalPosition;
            }
            if (CancelHasBeenClicked != null)
            {
                CancelHasBeenClicked();
            }
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void BtnAccept_Click(object sender, EventArgs e)
        {
            if (AcceptHasBeenClicked != null)
            {
                AcceptHasBeenClicked();
            }
            // Accepting returns DialogResult.No, while Resume returns Yes and Cancel returns
            // Cancel.
            DialogResult = DialogResult.No;
            this.Close();
        }

        private void BtnResume_Click(object sender, EventArgs e)
        {
            // The form is not closed here, but on a form shown with ShowDialog, setting
            // DialogResult still ends the dialog.
            DialogResult = DialogResult.Yes;
            if (ResumeHasBeenClicked != null)
            {
                ResumeHasBeenClicked();
            }
        }

        #endregion


        public void UpdateProgressBar(int value)
        {
            // The value is clamped into the bar's range before use, so with a maximum of 100 an
            // input of 150 is shown as distance 100.
            if (value > this.progressBar1.Maximum)
                value = this.progressBar1.Maximum;
            else if (value <= this.progressBar1.Minimum)
                value = this.progressBar1.Minimum;
            UpdateDistanceLbl(value);
            this.progressBar1.Value = value;
        }

        public void SetProgressBarRange(int start, int end)
        {
            this.progressBar1.Minimum = start;
            // The maximum is the absolute value of end, so an end of −500 sets it to 500.
            this.progressBar1.Maximum = Math.Abs(end);
        }

        public void SetHeadline(string inputText)
        {
            LblStatusRun.Text = inputText;
        }

        public void SetTitle(string inputText)
        {
            this.scrTitle.Text = inputText;
        }

        public MainForm mainFrm;
        private ScannerAdapter _scanner;

        private void scanner_FinalPosition(int position)
        {
            // This handler can run on any thread, so each control is updated through Invoke when
            // InvokeRequired is set.
            if (LblDistanceRun.InvokeRequired)
                LblDistanceRun.Invoke(new MethodInvoker(() => LblDistanceRun.Visible = false));
            else
                LblDistanceRun.Visible = false;
            if (BtnAccept.InvokeRequired)
                BtnAccept.Invoke(new MethodInvoker(() => BtnAccept.Enabled = true));
            else
                BtnAccept.Enabled = true;
            if (BtnResume.InvokeRequired)
                BtnResume.Invoke(new MethodInvoker(() => BtnResume.Enabled = Resumable));
            else
                BtnResume.Enabled = Resumable;
        }
    }
}
