/*
 * Runs a calibration scan and turns its result into a new encoder ratio. The scan button disables
 * the main form, wraps the scanner in a ScannerAdapter and starts capture, then awaits an event.
 * Scan-line events update the live distance label. The final-position event asks for the true
 * distance on a numeric keypad, computes the ratio, reveals the accept button and sets the event
 * so the scan task can unsubscribe. Accepting assigns the ratio to the main form and writes it to
 * EncoderRatio.dat. Cancelling unsubscribes and resets the scanner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MilaBex;
using MilaBex.Devices.MFL;
using MilaBex.Controls;
using MilaBex.Controls.NumericKeyboard;

namespace Floormap3D.Forms
{
    public class FrmEncoderRatio : Form
    {
        /// <summary>
        /// Six decimal places in the current culture, e.g. 1.0234567 shows as "1.023457".
        /// </summary>
        private const string RATIOFMT = "{0:0.000000}";

        private readonly MainForm mainFrm;

        private int _distance;
        private int _scannedDistance;
        private double _newRatio;

        /// <summary>
        /// Blocks DoEncoderScan until UpdateFinalPosition sets it.
        /// </summary>
        private ManualResetEvent waiting = new ManualResetEvent(false);

        private ScannerAdapter _scanner;

        private IContainer components;

        private MilaBex.Controls.Universal.LocalisedLabel lblCurrentRatio;

        private MilaBex.Controls.Universal.LocalisedButton BtnScanEncoder;

        private MilaBex.Controls.Universal.LocalisedButton BtnCancel;

        private MilaBex.Controls.Universal.LocalisedLabel lblDistance;

        private MilaBex.Controls.Universal.LocalisedButton BtnAcceptNewRatio;

        private MilaBex.Controls.Universal.LocalisedLabel lblMeasuredDistance;

        private MilaBex.Controls.Universal.LocalisedLabel lblUpdatedRatio;

        private MilaBex.Controls.Universal.LocalisedLabel lblDistanceValue;

        private System.Windows.Forms.TextBox tbUpdatedDistance;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        private ScreenTitle screenTitle1;

        private System.Windows.Forms.Label lblCurrentRatioValue;
        private System.Windows.Forms.Label lblUpdatedRatioValue;

        public FrmEncoderRatio()
        {
            InitializeComponent();
            TopMost = true;
        }

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        public FrmEncoderRatio(MainForm mainFrm)
        {
            this.mainFrm = mainFrm;
            InitializeComponent();
            _newRatio = 1;
            TopMost = true;
            // Subscribes here so the scan button follows scanner readiness. Cancel and accept
            // unsubscribe it again.
            mainFrm.Fm3Scanner.StateChanged += Fm3Scanner_StateChanged;
        }

       
        private void Fm3Scanner_StateChanged(ScannerBase.State state)
        {
            // Invoke runs the change on the button's UI thread. Only the Ready state enables
            // scanning.
            BtnScanEncoder.Invoke(new MethodInvoker(delegate
            {
                if(state == ScannerBase.State.Ready)
                    BtnScanEncoder.Enabled = true;
                else BtnScanEncoder.Enabled = false; 
            }));
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Draws a one-pixel black frame, because the form is created with
            // FormBorderStyle.None.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
        }

        /// <summary>
        ///     Shows the current encoder ratio value on the form.
        /// </summary>
        public void SetCurrentEncoderValue(double encoderRatio)
        {
            lblCurrentRatioValue.Text = string.Format(RATIOFMT, encoderRatio);
        }

        private async void BtnScanEncoder_Click(object sender, EventArgs e)
        {
           
            BtnScanEncoder.Enabled = false;
            // Keeps the main form locked for the whole await, so the user cannot start other
            // scanner work mid-calibration.
            mainFrm.Enabled = false;
            await DoEncoderScan();
            mainFrm.Enabled = true;
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (_scanner != null)
            {
                this._scanner.ScanLineReceived -= UpdateProgress;
            }
            mainFrm.Fm3Scanner.StateChanged -= Fm3Scanner_StateChanged;
            mainFrm.Fm3Scanner.FinalPosition -= UpdateFinalPosition;
            mainFrm.Enabled = true;
            // Resets the scanner before closing, so an unfinished capture does not carry on after
            // the dialog is gone.
            mainFrm.Fm3Scanner.Reset();
            Close();
        }

       private async Task DoEncoderScan()
       {
           // If no configuration is loaded yet, reads it from the settings file in the folder
           // above DataLocation before any capture.
           if (ScannerBase.Config == null)
           {
               mainFrm.Fm3Scanner.SetConfig(XmlGeneric.LoadFromFile<MFLConfig>(MainForm.DataLocation + "..\\FloormapSensorSettings.FM3Settings"));
           }

           if (mainFrm.Fm3Scanner != null)
           {
               this._scanner = new ScannerAdapter(mainFrm.Fm3Scanner, 1600000L);
           }
           else
           {
               MessageBox.Show("Scanner object null", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
               return;
           }
          
           // Stream.Synchronized wraps the adapter so every read and write on it goes through one
           // lock.
           Stream scanningStream = Stream.Synchronized(_scanner);


           this._scanner.ScanLineReceived += this.UpdateProgress;
           this._scanner.DataSetReceived += this.SetDataSet;
           mainFrm.Fm3Scanner.FinalPosition += UpdateFinalPosition;

           // Shows _distance plus the same 160 offset that the progress and final labels add.
           this.lblDistanceValue.Invoke(new MethodInvoker(this.ShowInitialDistance));

           Thread.MemoryBarrier();
           // Holds the calling thread for 100 ms after the handlers are attached and before
           // capture starts.
           Thread.Sleep(100);
           Thread.MemoryBarrier();

           mainFrm.Fm3Scanner.StartCapture(scanningStream, false);

           await waiting.AsTask();
           waiting.Reset();

           // Detaches the per-scan handlers once the final position has arrived, so a later scan
           // does not attach them a second time.
           mainFrm.Fm3Scanner.FinalPosition -= UpdateFinalPosition;
           _scanner.ScanLineReceived -= this.UpdateProgress;
           this._scanner.DataSetReceived -= this.SetDataSet;

           // The handlers are gone by the time the form is re-enabled here.
           Enabled = true;
       }

        private void SetDataSet(byte[] data)
        {
            // Copies the typed distance into the distance label and shows the distance labels.
            this.Invoke(new MethodInvoker(delegate()
            {
                lblDistanceValue.Text = tbUpdatedDistance.Text;
                lblDistanceValue.Visible = true;
                lblMeasuredDistance.Visible = true;
            }));
        }

        private void UpdateProgress(object sender, EventArgs e)
        {
            // Any other EventArgs type here throws InvalidCastException.
            var v = (ScanlineReceivedArgs)e;
            _scannedDistance = v.Line;
            lblDistanceValue.Invoke(new MethodInvoker(delegate()
            {
                lblDistanceValue.Text = UnitConverter.FormatTo(_scannedDistance + 160);
            }));
        }

       private void UpdateFinalPosition(int position)
       {
           _scannedDistance = position;
           // Computing the ratio opens the modal keypad, so this handler waits for the user's
           // entry before the labels update.
           _newRatio = CalculateNewRatio();

           this.Invoke(new MethodInvoker(delegate()
           {
               lblDistanceValue.Text = UnitConverter.FormatTo(_scannedDistance + 160);
               lblUpdatedRatioValue.Text = string.Format(RATIOFMT, _newRatio);
               lblUpdatedRatio.Visible = true;
               BtnAcceptNewRatio.Visible = true;
               this.BtnScanEncoder.Enabled = false;
               this.Enabled = true;
           }));

           // Releases the awaiting DoEncoderScan so it can detach its handlers.
           waiting.Set(); // This makes our sleeping beauty task wake up
       }

        private void BtnAcceptNewRatio_Click(object sender, EventArgs e)
        {
            mainFrm.Fm3Scanner.StateChanged -= Fm3Scanner_StateChanged;
            mainFrm.EncoderRatio = _newRatio;

            try
            {
                using (var outFile = new StreamWriter("EncoderRatio.dat"))
                {
                    // InvariantCulture keeps a '.' decimal point in the file whatever the
                    // machine's locale.
                    outFile.Write(mainFrm.EncoderRatio.ToString(CultureInfo.InvariantCulture));
                }
            }
            catch (IOException ex)
            {
                // Only IOException is reported. The form still closes and the ratio stays assigned
                // in memory.
                MessageBox.Show(ex.ToString());
            }

            Close();
        }

        private double CalculateNewRatio()
        {

            FrmNumericKeyboard key = new FrmNumericKeyboard(tbUpdatedDistance);
            // Invoke runs the keypad on the UI thread and blocks until it closes, so
            // tbUpdatedDistance already holds the entry when it is parsed next.
            this.Invoke(new MethodInvoker(() => { key.ShowDialog(); key.Dispose(); }));


             // double.TryParse uses the current culture and leaves 0 if the box text is not a
             // number, which the zero-ratio check below handles.
             double entered;
             double.TryParse(tbUpdatedDistance.Text, out entered);
             double distance = UnitConverter.ConvertFrom(entered); // Tranlate the user's units to meters

            // Divides the true distance by the scanned count plus 160. Example: a converted
            // distance of 5000 with _scannedDistance 4840 gives 5000 / 5000 = 1.0.
            double val = distance / (_scannedDistance + 160);
      
            // Catches any ratio that rounds to 0. Math.Round rounds halves to even, so both 0.3
            // and 0.5 are replaced by 1.
            if ((int) Math.Round(val) == 0)
            {
                MessageBox.Show("You cannot have an encoder ratio of 0.\nRatio reset to 1.0. Please redo the scan.","Encoder Ratio of 0!",MessageBoxButtons.OK, MessageBoxIcon.Error);
                val = 1;
            }
            return val;
        }

        private void FrmEncoderRatio_Load(object sender, EventArgs e)
        {
            TopMost = true;
            // Pushes the dialog to the front on load, alongside TopMost.
            try
            {
                SetForegroundWindow(this.Handle);
            }
            catch (EntryPointNotFoundException)
            {
                // Mono's user32 has no SetForegroundWindow; TopMost alone brings the dialog forward.
            }
        }

        private void tbUpdatedDistance_TextChanged(object sender, EventArgs e)
        {
            // The designer wires this to the text box's Click event. Each click reopens the keypad
            // and recomputes the ratio from the current scanned distance.
            _newRatio = CalculateNewRatio();
            lblUpdatedRatioValue.Text = string.Format(RATIOFMT, _newRatio);  
        }

        private void ShowInitialDistance()
        {
            this.lblDistanceValue.Text = UnitConverter.FormatTo(_distance + 160);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Required method for Designer support - do not modify the contents of this method with the code editor.   
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmEncoderRatio));
            this.tbUpdatedDistance = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.BtnCancel = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblCurrentRatio = new MilaBex.Controls.Universal.LocalisedLabel();
            this.BtnAcceptNewRatio = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnScanEncoder = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblMeasuredDistance = new MilaBex.Controls.Universal.LocalisedLabel();
            this.lblUpdatedRatio = new MilaBex.Controls.Universal.LocalisedLabel();
            this.screenTitle1 = new MilaBex.Controls.ScreenTitle(this.components);
            this.lblDistance = new MilaBex.Controls.Universal.LocalisedLabel();
            this.lblDistanceValue = new MilaBex.Controls.Universal.LocalisedLabel();
            this.lblCurrentRatioValue = new System.Windows.Forms.Label();
            this.lblUpdatedRatioValue = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbUpdatedDistance
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.tbUpdatedDistance, 2);
            resources.ApplyResources(this.tbUpdatedDistance, "tbUpdatedDistance");
            this.tbUpdatedDistance.Name = "tbUpdatedDistance";
            this.tbUpdatedDistance.Click += new System.EventHandler(this.tbUpdatedDistance_TextChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.BtnCancel, 3, 5);
            this.tableLayoutPanel1.Controls.Add(this.tbUpdatedDistance, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblCurrentRatio, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.BtnAcceptNewRatio, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.BtnScanEncoder, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.lblMeasuredDistance, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblUpdatedRatio, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.screenTitle1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblDistance, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.lblDistanceValue, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.lblCurrentRatioValue, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblUpdatedRatioValue, 2, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // BtnCancel
            // 
            this.BtnCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnCancel, "BtnCancel");
            this.BtnCancel.ForeColor = System.Drawing.Color.White;
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.UseVisualStyleBackColor = false;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // lblCurrentRatio
            // 
            resources.ApplyResources(this.lblCurrentRatio, "lblCurrentRatio");
            this.tableLayoutPanel1.SetColumnSpan(this.lblCurrentRatio, 2);
            this.lblCurrentRatio.Name = "lblCurrentRatio";
            // 
            // BtnAcceptNewRatio
            // 
            this.BtnAcceptNewRatio.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnAcceptNewRatio, "BtnAcceptNewRatio");
            this.BtnAcceptNewRatio.ForeColor = System.Drawing.Color.White;
            this.BtnAcceptNewRatio.Name = "BtnAcceptNewRatio";
            this.BtnAcceptNewRatio.UseVisualStyleBackColor = false;
            this.BtnAcceptNewRatio.Click += new System.EventHandler(this.BtnAcceptNewRatio_Click);
            // 
            // BtnScanEncoder
            // 
            this.BtnScanEncoder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnScanEncoder, "BtnScanEncoder");
            this.BtnScanEncoder.ForeColor = System.Drawing.Color.White;
            this.BtnScanEncoder.Name = "BtnScanEncoder";
            this.BtnScanEncoder.UseVisualStyleBackColor = false;
            this.BtnScanEncoder.Click += new System.EventHandler(this.BtnScanEncoder_Click);
            // 
            // lblMeasuredDistance
            // 
            resources.ApplyResources(this.lblMeasuredDistance, "lblMeasuredDistance");
            this.tableLayoutPanel1.SetColumnSpan(this.lblMeasuredDistance, 2);
            this.lblMeasuredDistance.Name = "lblMeasuredDistance";
            // 
            // lblUpdatedRatio
            // 
            resources.ApplyResources(this.lblUpdatedRatio, "lblUpdatedRatio");
            this.tableLayoutPanel1.SetColumnSpan(this.lblUpdatedRatio, 2);
            this.lblUpdatedRatio.Name = "lblUpdatedRatio";
            // 
            // screenTitle1
            // 
            resources.ApplyResources(this.screenTitle1, "screenTitle1");
            this.screenTitle1.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.screenTitle1, 4);
            this.screenTitle1.ForeColor = System.Drawing.Color.White;
            this.screenTitle1.Name = "screenTitle1";
            // 
            // lblDistance
            // 
            resources.ApplyResources(this.lblDistance, "lblDistance");
            this.tableLayoutPanel1.SetColumnSpan(this.lblDistance, 2);
            this.lblDistance.Name = "lblDistance";
            // 
            // lblDistanceValue
            // 
            resources.ApplyResources(this.lblDistanceValue, "lblDistanceValue");
            this.tableLayoutPanel1.SetColumnSpan(this.lblDistanceValue, 2);
            this.lblDistanceValue.Name = "lblDistanceValue";
            // 
            // lblCurrentRatioValue
            // 
            resources.ApplyResources(this.lblCurrentRatioValue, "lblCurrentRatioValue");
            this.tableLayoutPanel1.SetColumnSpan(this.lblCurrentRatioValue, 2);
            this.lblCurrentRatioValue.Name = "lblCurrentRatioValue";
            // 
            // lblUpdatedRatioValue
            // 
            resources.ApplyResources(this.lblUpdatedRatioValue, "lblUpdatedRatioValue");
            this.tableLayoutPanel1.SetColumnSpan(this.lblUpdatedRatioValue, 2);
            this.lblUpdatedRatioValue.Name = "lblUpdatedRatioValue";
            // 
            // FrmEncoderRatio
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmEncoderRatio";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FrmEncoderRatio_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
