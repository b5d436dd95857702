/*
 * Keeps the plate display in step with a free-scan encoder and starts a scan of the current track.
 * FreeScanPositionHandler pushes in-range positions onto posStack. UpdateFreeScanPosition loops
 * while updatingPosition is true: each pass takes the newest position, scales it by the encoder
 * ratio and hands it to plateDisplay1 on that control's own thread. BtnScanClick checks the track
 * index, the scanner state and the free disk space, switches the display to the compare view and
 * calls RunScanRoutine, then refreshes the status text, plate information and screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using Floormap3D.Controls;
using MilaBex.Controls;
using MilaBex.Controls.Universal;
using MilaBex.Devices.MFL;
using static MilaBex.SignalProcessing.FilterSandbox;

namespace Floormap3D.Panels
{
    public partial class PnlScan : UserControl
    {
        private void UpdateFreeScanPosition()
        {
	        try
	        {
	            while(updatingPosition)
	            {
		            var newPos = 0;
		            // TryPop returns the most recently pushed position, and clearing the stack
		            // then drops the older ones, so the display jumps to the latest position
		            // instead of replaying a backlog.
		            if (posStack.TryPop(out newPos))
		            {
			            posStack.Clear();
						// For example, an EncoderRatio of 0.5 turns an encoder count of 1000 into
						// a display position of 500.
						var pos = (float)(newPos * _mainFrm.EncoderRatio);
						// Invoke runs the update on the thread that owns plateDisplay1 and waits
						// for it to finish, because this loop runs on another thread.
						plateDisplay1.Invoke(new MethodInvoker(() =>
							{
								plateDisplay1.UpdateThePlateImage = true;
								plateDisplay1.FreescanModePosition = pos;
								plateDisplay1.Invalidate();
							}));
					}
		            // The display is updated at most about 20 times a second; when nothing was
		            // pushed, the pass only sleeps.
		            Thread.Sleep(50);
	            }
	        }
            catch (ThreadAbortException)
            {
                logger.Trace("UpdateFreeScanPosition aborted");
            }
        }

        private void FreeScanPositionHandler(int position)
        {
            // Only positions strictly between -40000 and 40000 reach the display; any others are
            // logged and dropped.
            if (position > -40000 && position < 40000)
            {
                posStack.Push(position);
            }
            else
                logger.Trace("FreeScanPositionHandler({0}), not forwarded", position);
        }

        #region Button Handlers

        private void BtnScanClick(object sender, EventArgs e)
        {
            // CurrentTrack counts from 1, so CurrentTrack - 1 must be a valid index into Tracks;
            // otherwise the button is disabled and nothing else happens.
            if (CurrentTrack - 1 < 0 || CurrentTrack - 1 >= _mainFrm.activePlate.Tracks.Count)
            {
                BtnScan.Enabled = false;
                return;
            }

            if (_mainFrm.Fm3Scanner.GetState() != ScannerBase.State.Ready)
            {
	            var fmb = new FrmMessageBox();
	            fmb.Show(Properties.Resources.PnlCalibrate_BtnCalibrate_Click_Scanner_not_available___Please_connect_power_scanner_and_try_again,
		            Properties.Resources.PnlScan_BtnScan_Click_Scanner_Error,
		            MessageBoxButtons.OK, MessageBoxIcon.Error);
	            return;
            }

            // Free space is read only for drive C through WMI (under Mono, which has no WMI, for the
            // drive of the data folder); below 512,000,000 bytes, roughly 488 MB, the scan is refused.
            ulong freeSpace;
            try
            {
            var disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
            disk.Get();
            freeSpace = ulong.Parse(disk["FreeSpace"].ToString());
            }
            catch (NotImplementedException) { freeSpace = (ulong)new System.IO.DriveInfo(System.IO.Path.GetFullPath(MainForm.DataLocation2)).AvailableFreeSpace; }
            if (freeSpace < 512000000ul)
            {
	            var fmb = new FrmMessageBox();
	            fmb.Show(Properties.Resources.PnlScan_DiskFull,
		            Properties.Resources.Dialog_Error,
		            MessageBoxButtons.OK, MessageBoxIcon.Error);
	            return;
            }

            _processing = true;
            
			plateDisplay1.GreyScale = false;
			plateDisplay1.DataType = FilteredDisplayType.Compare;
            ApplyTopBottomBoth(FilteredSet.TOPBOTTOM);

            _processing = false;
            try
            {
	            // A track with no segments has nothing to resume, so a fresh scan is forced; an
	            // out-of-range index also falls back to a fresh scan.
	            if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0)
	            {
		            _mainFrm.activePlate.Tracks[CurrentTrack - 1].Resumable = false;
		            _resume = false;
	            }
			}
            catch (ArgumentOutOfRangeException)
            {
                _resume = false;
            }
            RunScanRoutine(_resume);

            plateDisplay1.AutoZoom();
            plateDisplay1.UpdateThePlateImage = true;

            if (!_mainFrm.InspectionStat.AutoSaveEnabled)
            {
                _mainFrm.activePlate.Modified = true;
            }

            lblStatus.Text = ScanningStatus();
            LblCoordinates.Text = _status + "-" + lblStatus.Text;

            FindNextLogicalTrack();
            var plates = new List<PlateInformation>();
            // The scanned plate is listed with Valid set to false.
            var plate = new PlateInformation
            {
                Plate = plateDisplay1.GetPlate().Name,
                Valid = false,
            };
            plates.Add(plate);
            ShowInformation(plates);
            plateDisplay1.Refresh();

		    RefreshScreenData();

            // Lets pending UI messages run before the handler returns.
            Application.DoEvents();
        }
        #endregion
    }
}
