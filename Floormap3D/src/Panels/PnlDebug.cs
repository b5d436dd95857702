/*
 * Drives a diagnostic scanner screen that resets the scanner, shows its state, reads its serial
 * number and opens the encoder ratio form. The scan button builds a fixed sensor channel layout,
 * sends it to the scanner and starts a capture into a ScannerAdapter. The stop button ends the
 * capture and writes the buffered data to a file. The adapter and stream are static fields, so
 * BtnStopClick reads whatever the most recent BtnScanClick created, even if another instance of
 * the panel created it. State-change logging is unhooked while a capture runs and hooked up again
 * on stop.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Floormap3D.Forms;
using Floormap3D.Properties;
using MilaBex.Controls;
using MilaBex.Devices.MFL;

namespace Floormap3D.Panels
{
    public partial class PnlDebug : UserControl
    {
        /// <summary>
        /// Shared by every PnlDebug instance; it is null until the first scan, and BtnStopClick
        /// checks for that before copying.
        /// </summary>
        private static ScannerAdapter _scannerAdapter;

        private static Stream _dataStream;

        private readonly MainForm frmMain;

        public PnlDebug(MainForm frmMain)
        {
            InitializeComponent();
            this.frmMain = frmMain;
        }
        /// <summary>
        /// Subscribes to state changes only while the panel sits in a parent and unsubscribes when
        /// it is removed, so a hidden panel never writes to txtBxLog.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                //control is visible
                frmMain.Fm3Scanner.StateChanged += Fm3State;
                // Shows the state right away, because StateChanged only reports later changes.
                txtBxLog.Text = frmMain.Fm3Scanner.GetState().ToString();
            }
            else
            {
                frmMain.Fm3Scanner.StateChanged -= Fm3State;
            }
        }

        private void BtnResetClick(object sender, EventArgs e)
        {
            frmMain.Fm3Scanner.Reset();
        }

        private void BtnCloseClick(object sender, EventArgs e)
        {
            frmMain.ShowControl(frmMain.pnlOptions);
        }

        /// <summary>
        /// When data is present, the message text is just its length followed by a space, for
        /// example "4096 ".
        /// </summary>
        private void DataSetReceived(byte[] data)
        {
            Enabled = false;

            FrmMessageBox msg = new FrmMessageBox();

            if (data != null)
            {
                msg.Show(String.Format("{0} ", data.Length), Resources.PnlDebug_DataSetReceived_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                msg.Show(Resources.PnlDebug_DataSetReceived__null, Resources.PnlDebug_DataSetReceived_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Enabled = true;
        }

        /// <summary>
        /// Writes the state only when it differs from frmMain.LatestState, so repeats of the same
        /// state are not logged.
        /// </summary>
        private void Fm3State(ScannerBase.State state)
        {
            if (state != frmMain.LatestState)
            {
                frmMain.SetText(txtBxLog, state.ToString(), false);
            }
        }

        private void BtnScanClick(object sender, EventArgs e)
        {
            MFLConfig myMFLConfig = new MFLConfig();
            // Starts from an identity map (entry i holds i) for all 256 slots; the parsed list
            // below then overwrites entries from index 0 up to its length, and every later slot
            // keeps its identity value.
            for (int i = 0; i < 256; i++)
            {
                myMFLConfig.SensorChannels[i] = (byte) i;
            }
            string sensors = "185,190,179,178,183,168,172,173,161,166,155,154,159,144,148,149,137,142,131,130,135,120,124,125,113,118,107,106,111,96,100,101,89,94,83,82,87,72,76,77,65,70,59,58,63,48,52,53,41,46,35,34,39,24,28,29,17,22,11,10,15,0,4,5,184,188,189,177,182,171,170,175,160,164,165,153,158,147,146,151,136,140,141,129,134,123,122,127,112,116,117,105,110,99,98,103,88,92,93,81,86,75,74,79,64,68,69,57,62,51,50,55,40,44,45,33,38,27,26,31,16,20,21,9,14,3,2,7,187,186,191,176,180,181,169,174,163,162,167,152,156,157,145,150,139,138,143,128,132,133,121,126,115,114,119,104,108,109,97,102,91,90,95,80,84,85,73,78,67,66,71,56,60,61,49,54,43,42,47,32,36,37,25,30,19,18,23,8,12,13,1,6";
            var channels = sensors.Split(',');
            for (int i = 0; i < channels.Length; i++)
                myMFLConfig.SensorChannels[i] = byte.Parse(channels[i]);
            myMFLConfig.NoOfBatches = 4;
            myMFLConfig.ChannelStart = 0;
            myMFLConfig.ChannelEnd = 255;
            myMFLConfig.BatchSize[0] = 64;
            myMFLConfig.BatchSize[1] = 64;
            myMFLConfig.BatchSize[2] = 64;
            myMFLConfig.BatchSize[3] = 64;
            myMFLConfig.Gain[0] = 0;
            myMFLConfig.Gain[1] = 0x6F4;
            myMFLConfig.Gain[2] = 0x800;
            myMFLConfig.Gain[3] = 0xFFF;
            myMFLConfig.Bias[0] = 0;
            myMFLConfig.Bias[1] = 128;
            myMFLConfig.Bias[2] = 128;
            myMFLConfig.Bias[3] = 128;
            myMFLConfig.SampleMode = 7;
            // Sets one bit per batch; with NoOfBatches = 4 this gives (1 << 4) - 1 = 15, binary
            // 1111.
            myMFLConfig.BiasFinished = (byte) ((1 << myMFLConfig.NoOfBatches) - 1);
            frmMain.Fm3Scanner.SetConfig(myMFLConfig);

            if (frmMain.Fm3Scanner != null)
            {
                // Replaces any adapter from an earlier scan; the second argument is 10 × 1024 ×
                // 1024 = 10,485,760.
                _scannerAdapter = new ScannerAdapter(frmMain.Fm3Scanner, 1024*1024*10);
            }
            else
            {
                MessageBox.Show("Scanner object null", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                
                return;
            }


            _scannerAdapter.ScanLineReceived += ScannerAdapterScanLineReceived;

            _scannerAdapter.DataSetReceived += DataSetReceived;


            // Stops state logging during the capture, so only scan-line messages reach txtBxLog
            // until BtnStopClick hooks it up again.
            frmMain.Fm3Scanner.StateChanged -= Fm3State;

            // The capture writes into this synchronized wrapper around the adapter, not into the
            // adapter directly.
            _dataStream = Stream.Synchronized(_scannerAdapter);

            //start capture
            frmMain.Fm3Scanner.StartCapture(_dataStream, false);
        }


        private void ScannerAdapterScanLineReceived(object sender, EventArgs e)
        {

            // Other EventArgs types are ignored; only ScanlineReceivedArgs carries the line and
            // overrun values that get logged.
            ScanlineReceivedArgs args = e as ScanlineReceivedArgs;
            if (args != null)
            {
                frmMain.SetText(txtBxLog, Resources.PnlDebug_scannerAdapter_ScanLineReceived_line_ + args.Line + " " + args.Overrun, false);
            }
        }


        private void BtnStopClick(object sender, EventArgs e)
        {
            // Removing the handler before adding it keeps exactly one subscription, even if Stop
            // is pressed more than once.
            frmMain.Fm3Scanner.StateChanged -= Fm3State;
            frmMain.Fm3Scanner.StateChanged += Fm3State;
            frmMain.Fm3Scanner.StopCapture(0);

            // FileMode.Create overwrites test2.dat in the working directory; if no scan has run,
            // the adapter is null and the file is left empty.
            using (FileStream filestream = new FileStream("test2.dat", FileMode.Create))
            {
                if (_scannerAdapter != null)
                {
                    // Stream.CopyTo copies from the adapter's current position to its end.
                    _scannerAdapter.CopyTo(filestream);
                }
            }
        }

        private void BtnSerialClick(object sender, EventArgs e)
        {

            LblSerial.Text = Resources.PnlDebug_BtnSerial_Click_acquiring;
            // Lets the "acquiring" text paint before GetSerial holds the UI thread.
            Application.DoEvents();
            string serialNo = frmMain.Fm3Scanner.GetSerial();
            LblSerial.Text = serialNo;
        }

        private void BtnEncoderRatio_Click(object sender, EventArgs e)
        {
            Enabled = false;

            FrmEncoderRatio frmEncoderRatio = new FrmEncoderRatio(frmMain);
            frmEncoderRatio.SetCurrentEncoderValue(frmMain.EncoderRatio);
            // Show does not wait for the form to close, so the panel is enabled again right away.
            frmEncoderRatio.Show();

            Enabled = true;
        }
    }
}
