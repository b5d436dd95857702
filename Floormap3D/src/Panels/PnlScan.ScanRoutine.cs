/*
 * Runs one scan pass over the selected track of the active plate, from the operator's offset entry
 * to a processed, displayed segment. For a normal track the code builds or continues a
 * TrackDataSet from the recorded segments; for a transverse track it starts a fresh one. It then
 * asks for a start or resume offset in FrmResume and streams scanner output through a
 * ScannerAdapter into event handlers. While those handlers run, the method pumps
 * Application.DoEvents and waits on shared fields (_waiting, _cancelled, faultDetected,
 * _lengthUpdated, _currentScan.RawData, _resume, _save). It then trims the raw data, attaches
 * calibration, builds the filter sandbox and texture, refreshes the display and may autosave. A
 * resume request makes the method call itself for the next segment.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using Floormap3D.Forms;
using NLog;
using MilaBex;
using MilaBex.Controls;
using MilaBex.Devices;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using System.Drawing;
using Floormap3D.Properties;
using Microsoft.Xna.Framework;
using ZENRITIX.LicenseServer.Data;
using NLog.Targets;

#endregion

namespace Floormap3D.Panels
{
#region Delegates

#endregion
    public partial class PnlScan
    {
        #region Other

        
        /// <summary>
        /// CurrentTrack is 1-based, so every track access uses CurrentTrack - 1. resume selects the
        /// resume-offset dialog instead of the start-offset dialog. Progress depends on handlers
        /// elsewhere in the class changing the shared flags while this method pumps messages, so it
        /// does not return until capture ends or a dialog stops it.
        /// </summary>
        void RunScanRoutine(bool resume)
        {
            // Any exception not handled below is logged, shown as "Internal Error", and the
            // application is then closed by Application.Exit.
            try //exception
            {
                // A track flagged resumable but holding no segments has nothing to continue from,
                // so the flag is cleared before the dialog logic below reads it.
                if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0) //remove from list if resumable and have no data
                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Resumable = false;
                // _resume and _save are set during capture by the progress-window handlers;
                // clearing them here stops a choice from the previous pass from triggering a
                // recursion or a track advance.
                _resume = false; //reset resume scan flag
                _save = false;
                _offset = 0;
                Enabled = false;
                // Total distance already covered on this track, e.g. segments of 300 and 250 give
                // 550.
                CurrentScanDistance = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Sum(len => len.ScannedLength);
                // Placeholder dataset with no raw data; the branches below replace it, except when
                // resuming a track that is still resumable.
                _currentScan = new TrackDataSet {RawData = null, EncoderRatio = _mainFrm.EncoderRatio};

                if (CurrentTrack > _mainFrm.activePlate.Tracks.Count)
                    throw new Exception(Resources.PnlScan_RunScanRoutine_Track_doesn_t_exist);

                // Regular tracks take their suggested offsets from the plate geometry; the else
                // branch handles a transverse scan, which always starts from a fresh dataset.
                if (!_doingATransverse)
                {
                    // Setup is redone for a fresh scan, or for a resume on a track that is no
                    // longer resumable.
                    if ((!resume) || (resume && !_mainFrm.activePlate.Tracks[CurrentTrack - 1].Resumable))
                    {
                        if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 0)
                        {
                            // With segments already recorded, the next dataset is derived from
                            // them; a null result means the recorded data could not be found, so
                            // the panel is re-enabled and nothing is scanned.
                            _currentScan = GenerateNewDataSet(CurrentScanSegment, CurrentTrack, false);
                            if (_currentScan == null) //did not find previously recorded data! (corrupt file??)
                            {
                                Enabled = true;
                                return;
                            }
                            // The segment counter points at the last recorded segment, using the
                            // 1-based count.
                            CurrentScanSegment = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count;
                            _offset = CalculateOffset(_currentScan.Reverse);
                        }
                        else
                        {
                            // First segment of an empty track: it starts at X 0, and its
                            // ScannedLength is the length of the whole track direction vector.
                            _currentScan = new TrackDataSet {EncoderRatio = _mainFrm.EncoderRatio};
                            CurrentScanSegment = 1;
                            _currentScan.StartX = 0.0;
                            _currentScan.ScannedLength = _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length();
                            _offset = CalculateOffset(_currentScan.Reverse);
                        }
                    }

                    // The same dialog type serves both start and resume. Its DialogResult decides
                    // whether capture goes ahead, and its UserFeedback event is routed to
                    // ChangeOffset while it is open.
                    var box = new FrmResume();
                    DialogResult result;

                    if (resume)
                    {
                        // The reverse checkbox defaults to the direction of the last recorded
                        // segment, or to forward when there is none.
                        var reverse = false;
                        if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 0)
                        {
                            reverse =
                                _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[
                                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count - 1].Reverse;
                        }
                        // The numeric limit passed is the track length less MinimumDistance, e.g.
                        // 1000 - 50 = 950, so a resumed offset still leaves that minimum distance
                        // to scan.
                        box.EnableDataEntry(Resources.PnlScan_RunScanRoutine_Enter_Resumed_Offset, "0",
                                            Resources.PnlScan_RunScanRoutine_Direction_Reversed_, true, "0",
                                            _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length() -
                                            _mainFrm.MinimumDistance, FindNewStartX(false, 0.0), reverse);
                        box.UserFeedback += ChangeOffset;
                        Enabled = false;
                        // On annular plates the keypad minimum is the track origin X converted to
                        // display units; other plate types allow 0.
                        if (_mainFrm.activePlate is AnnularPlate)
                            box.KeyboardMinimum =
                                (decimal)
                                UnitConverter.ConvertTo(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X);
                        else
                            box.KeyboardMinimum = 0;

                        box.SetKeyboardMaximum();

                        result = box.Show(Resources.PnlScan_RunScanRoutine_Please_enter_the_scan_resume_offset,
                                          Resources.PnlScan_RunScanRoutine_Scan_Resume_Offset,
                                          MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                        Enabled = true;
                        // After the dialog the track is marked resumable, and the offset is
                        // recomputed for the chosen direction before the on-plate check uses it.
                        _mainFrm.activePlate.Tracks[CurrentTrack - 1].Resumable = true;
                        _offset = CalculateOffset(_currentScan.Reverse);
                        // An offset that lands off the plate stops the routine without scanning.
                        // The scan button is turned off when the track already has data or
                        // CurrentTrack is past the track count, and in that second case
                        // CurrentTrack becomes -1.
                        if (NotOnPlate(_offset, _currentScan.Reverse))
                        {
                            MessageBox.Show(Resources.PnlScan_OffPlate, Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            if (CurrentTrack > _mainFrm.activePlate.Tracks.Count || _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count != 0)
                            {
                                if (CurrentTrack > _mainFrm.activePlate.Tracks.Count)
                                    CurrentTrack = -1;


                                BtnScan.Enabled = false;
                            }
                            return;
                        }
                    }
                    else
                    {
                        // Both values stay 0 for plate and mode combinations that match neither
                        // branch below, so the dialog then offers a zero offset.
                        var enteredOffset = 0.0;
                        var defaultOffset = 0.0;
                        // The suggested start offset is the next free X plus the start margin,
                        // taken from the track origin. For a raster rectangular plate scanned
                        // toward -X, the track length is also subtracted. Example: a next free X
                        // of 0, a margin of 50, position X of 1000 and length 800 give 250.
                        if (_mainFrm.activePlate.GetType() == typeof (AnnularPlate) ||
                            (_mainFrm.activePlate.GetType() == typeof (RectangularPlate) &&
                             _mainFrm.activePlate.Mode == Plate.ScanMode.Parallel) ||
                            (_mainFrm.activePlate.GetType() == typeof (RectangularPlate) &&
                             _mainFrm.activePlate.Mode == Plate.ScanMode.Raster &&
                             _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().X > 0))
                        {
                            // Annular plates, parallel rectangular plates and raster tracks
                            // running toward +X add the track origin X, e.g. next free X 0 +
                            // margin 50 + origin 1000 = 1050.
                            enteredOffset = FindNewStartX(false, 0.0) + _mainFrm.ScanConfig.MarginStart +
                                            _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X;
                            defaultOffset = enteredOffset;
                        }
                        else if (_mainFrm.activePlate.GetType() == typeof (RectangularPlate) && _mainFrm.activePlate.Mode == Plate.ScanMode.Raster &&
                                 _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().X < 0)
                        {
                            enteredOffset = FindNewStartX(false, 0.0) + _mainFrm.ScanConfig.MarginStart +
                                            _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X - _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length();
                            defaultOffset = enteredOffset;
                        }
                        else
                            Console.WriteLine(@"default offset");

                        // This limit also subtracts the start margin, so both the margin and
                        // MinimumDistance stay clear of the track end, e.g. 1000 - 50 - 50 = 900.
                        box.EnableDataEntry(Resources.PnlScan_RunScanRoutine_Enter_Offset,
                                            UnitConverter.ConvertTo(enteredOffset).ToString(UnitConverter.TargetFormat),
                                            Resources.PnlScan_RunScanRoutine_Direction_Reversed_, true,
                                            UnitConverter.ConvertTo(defaultOffset).ToString(UnitConverter.TargetFormat),
                                            _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length() -
                                            _mainFrm.MinimumDistance - _mainFrm.ScanConfig.MarginStart,
                                            FindNewStartX(false, 0.0), false);
                        box.UserFeedback += ChangeOffset;
                        Enabled = false;
                        // Annular keypad range runs from the track origin X up to End.X -
                        // Position.X - MinimumDistance, e.g. origin 200 and end 1200 with a
                        // minimum of 50 give 200 to 950; other plates let the dialog set its own
                        // bounds.
                        if (plateDisplay1.GetPlate().GetType() == typeof(AnnularPlate))
                        {
                            box.KeyboardMinimum =
                                (decimal)
                                UnitConverter.ConvertTo(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X);
                            box.KeyboardMaximum =
                                (decimal)
                                UnitConverter.ConvertTo(_mainFrm.activePlate.Tracks[CurrentTrack - 1].End.X -
                                                        _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X - _mainFrm.MinimumDistance);
                        }
                        else
                            box.SetKeyboardBounds();

                        // This start dialog is shown with only an OK button, unlike the resume
                        // dialog, which offers OK and Cancel.
                        result = box.Show(Resources.PnlScan_RunScanRoutine_Please_enter_the_scan_start_offset,
                                          Resources.PnlScan_RunScanRoutine_Scan_Start_Offset,
                                          MessageBoxButtons.OK, MessageBoxIcon.Question);

                        Enabled = true;

                        // Same off-plate check as in the resume path, but here CurrentTrack is
                        // left unchanged and only a track that already has data disables the scan
                        // button.
                        if (NotOnPlate(_offset, _currentScan.Reverse))
                        {
                            MessageBox.Show(Resources.PnlScan_OffPlate, Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count != 0)
                            {
                                BtnScan.Enabled = false;
                            }
                            return;
                        }
                    }

                    // Cancel or Ignore skips this track: the next logical track is selected, the
                    // plate is reported as not valid through ShowInformation, and the plate image
                    // and screen data are redrawn.
                    if (result == DialogResult.Ignore || result == DialogResult.Cancel)
                    {
                        FindNextLogicalTrack();
                        plateDisplay1.SelectedTrack = CurrentTrack - 1;
                        var item = new List<PlateInformation>();
                        var tmpPlate = new PlateInformation
                                           {
                                               Plate =
                                                   plateDisplay1.GetPlate().Name,
                                               Valid = false
                                           };
                        item.Add(tmpPlate);

                        ShowInformation(item);
                        plateDisplay1.UpdateThePlateImage = true;
                        this.plateDisplay1.Refresh();

                        RefreshScreenData();
                        Enabled = true;
                        return;
                    }
                    // Before scanning, data entry is hidden and ChangeOffset is detached, so the
                    // dialog no longer feeds offsets; a Retry result then returns without capture.
                    box.HideDataEntry();
                    box.UserFeedback -= ChangeOffset;
                    if (result == DialogResult.Retry)
                        return;
                }

                else
                {
                    // Transverse scans start as segment 1 at StartX 0 with a zero offset, whatever
                    // the track already holds.
                    _currentScan = new TrackDataSet { EncoderRatio = _mainFrm.EncoderRatio };
                    CurrentScanSegment = 1;
                    _currentScan.StartX = 0.0;

                    _offset = 0;
                    var box = new FrmResume();
                    DialogResult result;
                    if (resume)
                    {
                        var reverse = false;
                        if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 0)
                        {
                            reverse =
                                _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[
                                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count - 1].Reverse;
                        }
                        // The imperial and metric branches differ only in how the default
                        // start-margin text is formatted: default ToString for imperial, two
                        // decimals otherwise.
                        if (UnitConverter.TargetType == UnitType.Imperial)
                        {
                            box.EnableDataEntry(Resources.PnlScan_RunScanRoutine_Enter_Resumed_Offset, "0",
                                                Resources.PnlScan_RunScanRoutine_Direction_Reversed_,
                                                true, UnitConverter.ConvertTo(double.Parse(_mainFrm.ScanConfig.MarginStart.ToString())).ToString(),
                                                UnitConverter.ConvertTo(
                                                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length() -
                                                    _mainFrm.MinimumDistance),
                                                FindNewStartX(false, 0.0), reverse);
                        }
                        else
                        {
                            box.EnableDataEntry(Resources.PnlScan_RunScanRoutine_Enter_Resumed_Offset, "0",
                                                Resources.PnlScan_RunScanRoutine_Direction_Reversed_,
                                                true, UnitConverter.ConvertTo(double.Parse(_mainFrm.ScanConfig.MarginStart.ToString())).ToString("0.00"),
                                                UnitConverter.ConvertTo(
                                                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length() -
                                                    _mainFrm.MinimumDistance),
                                                FindNewStartX(false, 0.0), reverse);
                        }
                        // In the transverse resume dialog the resume option and reverse checkbox
                        // are disabled and three buttons are offered; LaterResume is routed to
                        // SetLaterResume only while the dialog is open.
                        box.SetKeyboardBounds();
                        box.DisableResume();
                        box.EnableReverseCheckbox(false);
                        box.UserFeedback += ChangeOffset;
                        box.LaterResume += SetLaterResume;
                        Enabled = false;
                        result = box.Show(Resources.PnlScan_RunScanRoutine_Please_enter_the_scan_resume_offset,
                                          Resources.PnlScan_RunScanRoutine_Scan_Resume_Offset,
                                          MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question);
                        Enabled = true;
                        box.LaterResume -= SetLaterResume;
                        _mainFrm.activePlate.Tracks[CurrentTrack - 1].Resumable = true;
                        // The normalised direction tests whether the track runs along Y: |Y| >
                        // 0.99 and |X| < 0.1, e.g. (0.02, 0.9998) qualifies.
                        var tempVect = _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection();
                        tempVect.Normalize();
                        if ((Math.Abs(tempVect.Y) > 0.99) && (Math.Abs(tempVect.X) < 0.1))
                        {
                            // A Y-direction track resumes just past its last segment, e.g. last
                            // StartX 100 + ScannedLength 400 + offset 20 gives StartX 520.
                            _currentScan.StartX = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count - 1].StartX + _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count - 1].ScannedLength + _offset;
                        }
                        else
                        {
                            // Otherwise the offset becomes the integer part of StartX, which is 0
                            // here because StartX was set to 0.0 above.
                            _offset = (int)_currentScan.StartX;
                        }
                    }
                    else
                    {
                        // The transverse start dialog defaults to the start margin and suggests
                        // the track length less MinimumDistance, both converted to display units.
                        box.EnableDataEntry(Resources.PnlScan_RunScanRoutine_Enter_Offset,
                                            UnitConverter.ConvertTo(_mainFrm.ScanConfig.MarginStart).ToString(UnitConverter.TargetFormat),
                                            Resources.PnlScan_RunScanRoutine_Direction_Reversed_,
                                            true,
                                            UnitConverter.ConvertTo(
                                                _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length() -
                                                _mainFrm.MinimumDistance).ToString(UnitConverter.TargetFormat),
                                            _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length() -
                                            _mainFrm.MinimumDistance,
                                            FindNewStartX(false, 0.0), false);
                        box.EnableReverseCheckbox(false);
                        box.SetKeyboardBounds();
                        box.UserFeedback += ChangeOffset;
                        box.DisableResume();
                        Enabled = false;

                        result = box.Show(Resources.PnlScan_RunScanRoutine_Please_enter_the_scan_start_offset,
                                          Resources.PnlScan_RunScanRoutine_Scan_Start_Offset,
                                          MessageBoxButtons.OK, MessageBoxIcon.Question);

                        Enabled = true;
                    }
                    // Cancel or Ignore returns with the panel enabled. Retry first detaches
                    // ChangeOffset and then also returns.
                    if (result == DialogResult.Ignore || result == DialogResult.Cancel)
                    {
                        Enabled = true;
                        return;
                    }
                    box.HideDataEntry();
                    box.UserFeedback -= ChangeOffset;
                    if (result == DialogResult.Retry)
                    {
                        Enabled = true;
                        return;
                    }
                    // A transverse segment records the full track length as its scanned length.
                    _currentScan.ScannedLength = _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length();
                }
                // Sendo start message
                _waiting = true;
                faultDetected = false;

                // Without a scanner object nothing can be captured, so the routine reports the
                // error and returns.
                if (_mainFrm.Fm3Scanner == null)
                {
                    MessageBox.Show(@"Scanner object null", Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The adapter is the Stream that StartCapture writes into, and its events deliver
                // scan lines and the finished dataset; the using block disposes it on every exit
                // from the block, including early returns.
                using (var scannerAdapter = new ScannerAdapter(_mainFrm.Fm3Scanner, 10240000L))
                {
                    // A new progress window is created for each pass; its Cancel, Resume and
                    // Accept buttons are routed to SetupCancel, SetupResume and SetupSave.
                    _progressBar = new FrmScanProgress();
                    _progressBar.UpdateProgressBar(0);
                    _progressBar.TopMost = true;
                    _progressBar.ResumeEnabled = false;
                    _progressBar.AcceptEnabled = false;
                    _cancelled = false;
                    faultDetected = false;
                    _progressBar.CancelHasBeenClicked += SetupCancel;
                    _progressBar.ResumeHasBeenClicked += SetupResume;
                    _progressBar.AcceptHasBeenClicked += SetupSave;
                    // Track length and start position are truncated to int because the progress
                    // bar works in whole units.
                    TrackLength = (int) _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length();
                    StartScanLocation = (int) _currentScan.StartX;


                    Enabled = false;

                    // The window is shown minimised and only restored to normal after the capture
                    // handlers are attached.
                    _progressBar.WindowState = FormWindowState.Minimized;

                    _progressBar.Show();
                    // A reverse scan counts down from the far end: TrackLength - StartX +
                    // FeedbackStartScanLocation, e.g. 1000 - 200 + 0 = 800. A forward scan starts
                    // at StartX + FeedbackStartScanLocation.
                    if (_currentScan.Reverse)
                    {
                        // Progress updates go through Invoke so they run on the thread that owns
                        // the progress window.
                        _progressBar.Invoke(new MethodInvoker(() =>
                                                                  {
                                                                      _progressBar.SetProgressBarRange(0, TrackLength);
                                                                      _progressBar.UpdateProgressBar(TrackLength - (int) _currentScan.StartX + FeedbackStartScanLocation);
                                                                      _progressBar.SetHeadline(Resources.PnlScan_RunScanRoutine_Begin_Scanning);
                                                                      _progressBar.SetTitle(Resources.PnlScan_RunScanRoutine_Scan_Track);
                                                                  }));
                    }
                    else
                    {
                        _progressBar.Invoke(new MethodInvoker(
                                                              () =>
                                                              _progressBar.SetProgressBarRange(0,TrackLength)
                                                                   )
                            );

                        if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0)
                            _progressBar.Invoke(
                                new MethodInvoker(
                                    () =>
                                    _progressBar.UpdateProgressBar((int) _currentScan.StartX +FeedbackStartScanLocation)));

                        else
                        {
                            _progressBar.Invoke(
                                new MethodInvoker(
                                    () =>
                                    _progressBar.UpdateProgressBar((int)_currentScan.StartX + FeedbackStartScanLocation)));
                        }
                        _progressBar.Invoke(
                            new MethodInvoker(() => _progressBar.SetHeadline(Resources.PnlScan_RunScanRoutine_Begin_Scanning)));
                        _progressBar.Invoke(
                            new MethodInvoker(() => _progressBar.SetTitle(Resources.PnlScan_RunScanRoutine_Scan_Track)));
                    }

                    // The handlers are attached before StartCapture so that no scan line, dataset
                    // or final position is missed; each exit path below detaches them again.
                    scannerAdapter.ScanLineReceived += UpdateProgress;
                    scannerAdapter.DataSetReceived += SetDataSet;
                    _mainFrm.Fm3Scanner.FinalPosition += UpdateFinalPosition;

                    // Cleared so that the second wait loop does not end on a value left over from
                    // an earlier pass.
                    _lengthUpdated = false;
                    _progressBar.WindowState = FormWindowState.Normal;

                    _cancelled = false;

                    try
                    {
                        // A throw from StartCapture is treated as a cancel: progress is closed,
                        // handlers are detached, the error is logged, the scanner board is reset
                        // and the panel is re-enabled.
                        _mainFrm.Fm3Scanner.StartCapture((Stream) scannerAdapter, false);
                    }
                    catch (Exception errorms)
                    {
                        _cancelled = true;
                        _progressBar.Close();
                        var box = new FrmMessageBox();
                        box.Show(@"Internal Error", Resources.Dialog_Error, MessageBoxButtons.OK,
                                 MessageBoxIcon.Error);
                        scannerAdapter.ScanLineReceived -= UpdateProgress;
                        scannerAdapter.DataSetReceived -= SetDataSet;
                        _mainFrm.Fm3Scanner.FinalPosition -= UpdateFinalPosition;
                        ClearEventSubscriptions();
                        logger.Trace(errorms);
                        logger.Trace("reseting board");
                        _mainFrm.Fm3Scanner.Reset();
                        Enabled = true;
                        return;
                    }

                    // The progress window stays on top of the main form while messages are pumped
                    // until _waiting is cleared; the UI keeps responding through DoEvents even
                    // though this method has not returned.
                    if (!_cancelled)
                    {
                        _progressBar.TopMost = true;
                        _mainFrm.TopMost = false;

                        do
                        {
                            Application.DoEvents();
                        } while (_waiting);

                        // On a fault the progress window is closed here, before the abort handling
                        // below.
                        if (faultDetected)
                            _progressBar.Close();
                    }
                    // Abort path: handlers are detached, capture is stopped, and for a transverse
                    // scan that recorded nothing the last track in the list is removed and
                    // CurrentTrack moves to the new last track.
                    if (_cancelled || faultDetected)
                    {
                        scannerAdapter.ScanLineReceived -= UpdateProgress;
                        scannerAdapter.DataSetReceived -= SetDataSet;
                        logger.Trace(string.Format("aborting: cancelled ({0}), faultDetected ({1})", _cancelled,
                                     faultDetected));
                        _mainFrm.Fm3Scanner.FinalPosition -= UpdateFinalPosition;
                        _mainFrm.Fm3Scanner.StopCapture(0);
                        ClearEventSubscriptions();
                        Enabled = true;
                        if (_doingATransverse)
                        {
                            if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0)
                            {
                                _mainFrm.activePlate.Tracks.RemoveAt(_mainFrm.activePlate.Tracks.Count - 1);
                                CurrentTrack = _mainFrm.activePlate.Tracks.Count;
                            }
                        }
                        // A track that already holds data advances CurrentTrack unless it is the
                        // last track. The scan button is then enabled only for an empty track
                        // while MainForm.ScanButtonActive is set.
                        if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 0 &&
                            CurrentTrack != _mainFrm.activePlate.Tracks.Count)
                        {
                            CurrentTrack++;
                        }
                        BtnScan.Enabled = (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0) &&  MainForm.ScanButtonActive;
                        plateDisplay1.SelectedTrack = CurrentTrack - 1;
                        // Only a user cancel resets the scanner board; an abort caused by a fault
                        // leaves it as it is.
                        if (_cancelled)
                        {
                          logger.Trace("RunScanRoutine reset");
                            _mainFrm.Fm3Scanner.Reset();
                        }
                        RefreshScreenData();
                        return;
                    }
                    // Normal completion: subscriptions are cleared, progress is hidden, and
                    // messages are pumped until raw data arrives or _lengthUpdated is set.
                    ClearEventSubscriptions();
                    _progressBar.Hide();

                    do
                    {
                        Application.DoEvents();
                    } while ((_currentScan.RawData == null) && (!_lengthUpdated));

                    _mainFrm.Fm3Scanner.FinalPosition -= UpdateFinalPosition;
                    scannerAdapter.ScanLineReceived -= UpdateProgress;
                    scannerAdapter.DataSetReceived -= SetDataSet;

                    // The flag is reset for the next pass, and the plate records the calibration
                    // that was selected for this scan.
                    _lengthUpdated = false;
                    _mainFrm.activePlate.AssociatedCalibrationIndex = _mainFrm.activeTank.CurrentlySelectedCalibration;
                    var tempVect = _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection();
                    tempVect.Normalize();
                    // Counts the raw-data rows that fit between the start and the end of the
                    // track, treating each row as 2 distance units. Forward uses (length - StartX)
                    // / 2, e.g. (1000 - 200) / 2 = 400; reverse uses StartX / 2, e.g. 600 / 2 =
                    // 300.
                    int usefulDataLength;
                    if (_currentScan.Reverse == false)
                        usefulDataLength = (int) ((_mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length()
                                                   - _currentScan.StartX)/2);
                    else
                        usefulDataLength = (int) (_currentScan.StartX/2);
                    // If fewer rows arrived than fit, the count drops to the rows received.
                    // Surplus rows are overscan, e.g. 410 rows against 400 gives (410 - 400) * 2 =
                    // 20 lost, which is above 10 and discards the scan.
                    if (_currentScan.RawData != null && usefulDataLength > _currentScan.RawData.GetLength(0))
                        usefulDataLength = _currentScan.RawData.GetLength(0);
                    else if ((_currentScan.RawData != null))
                    {
                        var dataLost = (_currentScan.RawData.GetLength(0) - usefulDataLength)*2.0;
                        if (dataLost > 10.0)
                        {
                            var box = new FrmMessageBox();
                            box.Show(
                                string.Format(Resources.PnlScan_Overscan,
                                              UnitConverter.ConvertTo(dataLost).
                                                  ToString(UnitConverter.TargetFormat),
                                              UnitConverter.TargetType.ToString().ToLower()),
                                Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Enabled = true;
                            
                            // On overscan a track with a non-zero Y direction is removed and
                            // CurrentTrack moves to the new last track; a track running purely
                            // along X is kept. The no-data case below uses the same rule.
                            if (
                                !(Math.Abs(_mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Y - 0) <
                                  float.Epsilon))
                            {
                                _mainFrm.activePlate.Tracks.RemoveAt(CurrentTrack - 1);
                                CurrentTrack = _mainFrm.activePlate.Tracks.Count;
                            }
                            BtnScan.Enabled = (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0) &&  MainForm.ScanButtonActive;
                            // Re-runs the scan selector's change handler so the panel reflects the
                            // track list as it now stands.
                            NlrSelectScanValueChanged(nlrSelectScan, null);
                            return;
                        }
                    }

                    // Nothing was recorded: the error is shown and the same Y-direction rule
                    // decides between removing the track and updating the scan button.
                    if (_currentScan.RawData == null)
                    {
                        MessageBox.Show(Resources.PnlScan_NoDataRecorded, Resources.Dialog_Error);
                        Enabled = true;
                        if (Math.Abs(_mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Y - 0) <
                            float.Epsilon)
                        {
                            BtnScan.Enabled = (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0) && MainForm.ScanButtonActive;
                        }
                        else
                        {
                            _mainFrm.activePlate.Tracks.RemoveAt(CurrentTrack - 1);
                            CurrentTrack = _mainFrm.activePlate.Tracks.Count;
                        }
                        return;
                    }
                    // Array.Copy walks a 2D array in row-major order, so copying rawData.Length
                    // elements (rows times columns) keeps exactly the first usefulDataLength rows.
                    var rawData = new byte[usefulDataLength, _currentScan.RawData.GetLength(1)];
                    Array.Copy(_currentScan.RawData, 0, rawData, 0, rawData.Length);
                    _currentScan.RawData = rawData;

                    // Calibration details come from the currently selected calibration: its peaks,
                    // its index and its file name.
                    var config = new ConfigDetails
                                     {
                                         PeaksList =
                                             _mainFrm.activeTank.Calibration[
                                                 _mainFrm.activeTank.CurrentlySelectedCalibration].
                                             GetPeaks(),
                                         CalReference = _mainFrm.activeTank.CurrentlySelectedCalibration,
                                         CalFilename =
                                             _mainFrm.activeTank.
                                             CalibrationFile[_mainFrm.activeTank.CurrentlySelectedCalibration]
                                     };
                    _mainFrm.activePlate.Calibration = config;
                    // The plate shares this config object, while the track receives its own copy
                    // from XmlGeneric.DeepClone.
                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Calibration = XmlGeneric.DeepClone(config);

                    // The new segment is added, and CurrentScanSegment becomes its 1-based index.
                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Add(_currentScan);
                 
                    CurrentScanSegment = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count;
                    
                    // When a resume was requested the track stays resumable; the scan button ends
                    // up off because the track now has at least one segment.
                    if (_resume)
                    {
                        _mainFrm.activePlate.Tracks[CurrentTrack - 1].Resumable = true;
                        BtnScan.Enabled = ((!_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Any()) && MainForm.ScanButtonActive);
                    }
                    // The header is split off before the filter sandbox is built. The sandbox uses
                    // the calibration's auto bias, the plate calibration, the ratio file, the
                    // plate thickness, the filter-length multiplier and the channels to drop for
                    // the default track width.
                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[CurrentScanSegment - 1].SplitHeaderData();
                    var noChannelsToRemove = _mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration.ChannelsToRemove(_mainFrm.activePlate.DefaultTrackWidth);
                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[CurrentScanSegment - 1].GenerateFilterSandbox(
                        _mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].AutoBias,
                        _mainFrm.activePlate.Calibration,
                        _mainFrm.RatioFilename,
                        (decimal) _mainFrm.activePlate.Thickness,
                        MainForm.MultiplyFilterLength(), noChannelsToRemove);

                    // A null sandbox means the scan was too short, so the scanner board is reset
                    // and the new segment is discarded.
                    if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[CurrentScanSegment - 1].filterSandbox == null)
                    {
                        var box = new FrmMessageBox();
                        box.Show(Resources.PnlScan_ScanTooShort,
                                 Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        _mainFrm.Fm3Scanner.Reset();
                        // A Y-direction track with other segments loses only the new one; if that
                        // was its only segment the whole track is removed and CurrentTrack steps
                        // back. Other tracks just drop the segment.
                        if (Math.Abs(tempVect.Y) > 0.99 && Math.Abs(tempVect.X) < 0.1)
                        {
                            if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 1)
                            {
                                _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.RemoveAt(CurrentScanSegment - 1);
                                CurrentScanSegment = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count;
                                plateDisplay1.UpdateThePlateImage = true;
                                plateDisplay1.Update();
                            }
                            else
                            {
                                _mainFrm.activePlate.Tracks.RemoveAt(CurrentTrack - 1);
                                CurrentTrack--;
                                CurrentScanSegment = 1;
                                plateDisplay1.UpdateThePlateImage = true;
                                plateDisplay1.Update();
                            }
                        }
                        else
                        {
                            _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.RemoveAt(CurrentScanSegment - 1);
                            CurrentScanSegment--;
                            plateDisplay1.UpdateThePlateImage = true;
                            plateDisplay1.Update();
                        }
                        Enabled = true;
                        resume = false;
                        BtnScan.Enabled = ShouldScanButtonBeEnabled();
                        RefreshScreenData();
                        return;
                    }
                    // With the sandbox in place, its watersheds are cleared and the texture is
                    // built from the calibration colours, the selected top/bottom view and the
                    // threshold value.
                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[CurrentScanSegment - 1].filterSandbox.ClearWaterSheds();
                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[CurrentScanSegment - 1]
                        .GenerateTexture(_mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].
                                             ColourArray, 2,
                                         plateDisplay1.TopBottomBoth, thresholdButtons1.Value);
                    // Defect extremes are set for the segment first and then recalculated for the
                    // whole plate against the calibration peaks.
                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[CurrentScanSegment - 1].SetMaxDefect();
                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[CurrentScanSegment - 1].SetMinDefect();
                    _mainFrm.activePlate.CalculateMaxDefect(
                        _mainFrm.activeTank.Calibration[
                            _mainFrm.activeTank.CurrentlySelectedCalibration].CalibrationPeaksList);
                    _mainFrm.activePlate.CalculateMinDefect(
                        _mainFrm.activeTank.Calibration[
                            _mainFrm.activeTank.CurrentlySelectedCalibration].CalibrationPeaksList);
                    _mainFrm.activePlate.AssociatedCalibrationIndex = _mainFrm.activeTank.CurrentlySelectedCalibration;
                    _mainFrm.activePlate.Calibration = config;
                    // The display is reloaded with the thickness of the associated calibration and
                    // the plate is marked modified; an autosave below clears that mark again.
                    if (_mainFrm.activePlate != null)
                    {
                        plateDisplay1.SetPlate(_mainFrm.activePlate,
                                               (int) _mainFrm.activeTank.Calibration[
                                                   _mainFrm.activePlate.AssociatedCalibrationIndex].Thickness);
                        _mainFrm.activePlate.Modified = true;
                    }
                    if (_mainFrm.InspectionStat.AutoSaveEnabled)
                    {
                        SavePlate(true);
                        _mainFrm.activePlate.Modified = false;
                    }
                    // Resume: the next dataset continues in the direction of the last segment, the
                    // flags are cleared and the routine calls itself to prompt for and scan the
                    // next segment, so each resume adds one nested call.
                    if (_resume)
                    {
                        var lastSegmentReversed = false;
                        if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 0)
                        {
                            lastSegmentReversed =
                                _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[
                                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count - 1].Reverse;
                        }
                        _currentScan = GenerateNewDataSet(CurrentScanSegment, CurrentTrack, lastSegmentReversed);
                        plateDisplay1.SelectedTrack = CurrentTrack - 1;
                        _resume = false;
                        _save = false;
                        BtnScan.Enabled = ShouldScanButtonBeEnabled();
                        plateDisplay1.UpdateThePlateImage = true;
                        plateDisplay1.Update();
                        RunScanRoutine(true);
                        Enabled = true;
                        return;
                    }
                    // Accept: the track is marked resumable and CurrentTrack moves to the next
                    // track, which is selected only if it exists and is empty; on the last track
                    // nothing advances and the selection is cleared.
                    if (_save)
                    {
                        if (CurrentTrack != _mainFrm.activePlate.Tracks.Count)
                        {
                            _mainFrm.activePlate.Tracks[CurrentTrack - 1].Resumable = true;
                            CurrentTrack++;
                            if (_mainFrm.activePlate.Tracks.Count >= CurrentTrack &&
                                _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0)
                            {
                                plateDisplay1.SelectedTrack = CurrentTrack - 1;
                            }
                            else
                            {
                                plateDisplay1.SelectedTrack = -1;
                            }
                        }
                        else
                        {
                            _mainFrm.activePlate.Tracks[CurrentTrack - 1].Resumable = true;
                            plateDisplay1.SelectedTrack = -1;
                            plateDisplay1.UpdateThePlateImage = true;
                            plateDisplay1.Invalidate();
                        }
                    }
                    // While the track menu is shown, the display selection follows the track
                    // selector's value.
                    if (tblLayScan.Controls.Contains(tblLayTrackMenu))
                    {
                        plateDisplay1.SelectedTrack = nlrSelectTrack.Value - 1;
                        plateDisplay1.SelectedTrackSegment = nlrSelectTrack.Value - 1;
                        plateDisplay1.UpdateThePlateImage = true;
                        plateDisplay1.Invalidate();
                    }
                    // The scan button is recomputed, then forced off whenever the current track
                    // already has data.
                    Enabled = true;
                    BtnScan.Enabled = ShouldScanButtonBeEnabled();
                    if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 0)
                    {
                        BtnScan.Enabled = false;
                    }
                    if (_mainFrm.activePlate != null)
                    {
                        plateDisplay1.SetPlate(_mainFrm.activePlate,
                                               (int) _mainFrm.activeTank.Calibration[
                                                   _mainFrm.activePlate.AssociatedCalibrationIndex].Thickness);
                    }
                    plateDisplay1.SelectedTrack = CurrentTrack - 1;
                    plateDisplay1.UpdateThePlateImage = true;
                    plateDisplay1.Update();
                    RefreshScreenData();
                }
            }
            catch (Exception errorms)
            {
                logger.Trace(errorms);
                var box = new FrmMessageBox();
                box.Show(@"Internal Error", Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            // Reached after normal completion and after the catch; the early returns inside the
            // try skip this line.
            Cursor.Position = new System.Drawing.Point(0,0);
           
        }
        #endregion
    }
}
