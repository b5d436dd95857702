/*
 * Holds the scan panel's data work: where a track's next scan segment starts, checking and storing
 * raw scanner data, progress and result feedback, and saving the plate. Raw data arrives as a byte
 * array of 320-byte records; FaultyDataSet checks it, and SetDataSet either copies it into
 * _currentScan.RawData or shows an error and resets the scanner. CalculateOffset,
 * CalculateNextScanLocation and FindNewStartX derive positions from the active plate's track at
 * CurrentTrack - 1 and its existing segments, branching on whether the track runs along Y
 * (longitudinal) or not (transverse) and on forward versus reverse segments. Progress-bar updates
 * go through Invoke, and the progress-bar button handlers each set one flag and clear _waiting.
 * SavePlate runs pre-save processing on every segment before writing the plate file.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using Floormap3D.Forms;
using MilaBex;
using Floormap3D.Properties;
using Floormap3D.Controls;
using MilaBex.Controls;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using MilaBex.Controls.Universal;
using ZENRITIX.LicenseServer.Data;


namespace Floormap3D.Panels
{
    public partial class PnlScan : UserControl
    {
        private bool NotOnPlate(int offset, bool reversed)
        {
            return false;
        }

        private int CalculateOffset(bool reverse)
        {
            // The orientation is taken from the track chosen in nlrSelectTrack, which is
            // one-based; normalizing lets the axis test below compare unit components.
            var direction = (_mainFrm.activePlate).Tracks[nlrSelectTrack.Value - 1].GetDirection();

            //need to know if this is going to be transverse or longitudinal. 
            direction.Normalize();

            // Longitudinal means the unit direction lies almost on the Y axis, e.g. (0.05, 0.998);
            // a diagonal such as (0.6, 0.8) fails both limits and takes the transverse branch.
            var longtitudinal = (Math.Abs(direction.Y) > 0.99 && Math.Abs(direction.X) < 0.1);
            const double debugOffset = 0.0;

            if (longtitudinal)
            {
                // Reverse longitudinal: with no segments (null or empty) the result is the negated
                // start X, e.g. Position.X 250.7 gives -250, since the int cast truncates toward
                // zero.
                if (reverse)
                {
                    if ( _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments == null)
                    {
                        return -(int)( _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X);
                    }
                    if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0)
                    {
                        return -(int)( _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X);
                    }
                    // With segments present the result is start X minus the track length, e.g.
                    // 250.7 - 1200 = -949.3, truncated to -949.
                    return (int)( _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X - _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length() + debugOffset);
                }

                // A CurrentTrack past the last track yields 0 here, before any forward-branch
                // indexing.
                if (CurrentTrack > _mainFrm.activePlate.Tracks.Count)
                {
                    return 0;
                }

                if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments == null)
                {
                    return (int)( _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X);
                }
                if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0)
                {
                    // An empty segment list on a longitudinal track returns the end point's Y, not
                    // an X value.
                    return (int)( _mainFrm.activePlate.Tracks[CurrentTrack - 1].End.Y);
                }
                // Otherwise the offset is the end of the last scanned stretch: last segment StartX
                // 400 with ScannedLength 350.4 gives 750.
                return (int)(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count - 1].StartX +  _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[ _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count - 1].ScannedLength + debugOffset);
            }

            //else if transverse
            if (reverse)
            {
                if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments == null)
                {
                    return -(int)(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X);
                }
                if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0)
                {
                    return -(int)(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X);
                }
                // Outside Advanced mode, reverse transverse offset is start X plus track length
                // minus the last segment's StartX, e.g. 100 + 2000 - 600 = 1500.
                if (_mainFrm.activePlate.Mode != global::MilaBex.FileFormats.FMTank.Plate.ScanMode.Advanced)
                {
                    return (int)(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X + 
                        _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length() - 
                        _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count - 1].StartX + 
                        debugOffset);
                }
                // In Advanced mode the last segment is not consulted: start X minus track length.
                return (int)(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X - _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length() + debugOffset);
            }

            if (CurrentTrack > _mainFrm.activePlate.Tracks.Count)
            {
                return 0;
            }
            if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments == null)
            {
                return (int)(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X);
            }
            
            if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0)
            {
                // With no segments yet, a track pointing toward +X starts at its Position,
                // otherwise at its End.
                if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().X > 0)
                {
                    return (int)(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X);
                }
                return (int)(_mainFrm.activePlate.Tracks[CurrentTrack - 1].End.X);
            }
                
            // Same end-of-last-segment rule as the longitudinal branch.
            return (int)(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count - 1].StartX + 
                _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count - 1].ScannedLength + debugOffset);
        }

        /// <summary>
        /// Set this scan for later "Resume"
        /// </summary>
        private void SetLaterResume()
        {
            // Marks the current track resumable and moves to the next track, except on the last
            // track where CurrentTrack stays put.
            _mainFrm.activePlate.Tracks[CurrentTrack - 1].Resumable = true;
            if (CurrentTrack != _mainFrm.activePlate.Tracks.Count)
                CurrentTrack++;
            // The display's track index is zero-based while CurrentTrack is one-based.
            plateDisplay1.SelectedTrack = CurrentTrack - 1;
            BtnScan.Enabled = ShouldScanButtonBeEnabled();
            // The flag asks the display to rebuild its image before Update repaints it.
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Update();
            RefreshScreenData();
        }

        /// <summary>
        /// Because of some faults in MFL2038, some data might not have been collected,
        /// If the should happen, recollect the data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool FaultyDataSet(byte[] data)
        {
            var lastLine = 0;
            var error = false;
            // Missing data counts as faulty, so SetDataSet's caller never gets a null accepted as
            // good.
            if (data == null)
                return true;

            var sb = new StringBuilder();
            // Data is read as 320-byte records; e.g. 6410 bytes leaves remainder 10 and marks the
            // set faulty, though the records are still checked.
            if (data.Length % 320 != 0)
            {
                sb.AppendFormat("fault detected: data length {0}, not multiple of 320 (remainder {1})\n", data.Length, data.Length % 320);
                error = true;
            }
            
            int distance = 1000;
            // Starting at -1000 means the first gap found is always more than 1000 mm away and is
            // only recorded.
            int lastMissingPostion = -distance;

            //the data after Length/320 -20 are corrupt junk, do not check
            for (int i = 0; i < data.Length / 320 - 20; i++)
            {
                // Each record begins with a 32-bit line position in mm, read in machine byte order
                // by BitConverter.
                var currentLine = BitConverter.ToInt32(data, i * 320);
                // Consecutive lines are expected 2 mm apart; a gap counts only when the record's
                // stop flag (byte 62) is zero and after the first six records.
                if (lastLine + 2 != currentLine && data[i * 320 + 62] == 0 && i>5)
                {
                    sb.AppendFormat("fault detected: missing line between {0}mm and {1}mm\n", lastLine, currentLine);

                    // One gap is tolerated; a second within 1000 mm of the last recorded one fails
                    // the set. E.g. gaps at 500 and 1300: 500 - (-1000) = 1500 records 500, then
                    // 1300 - 500 = 800 sets the error.
                    if (currentLine - lastMissingPostion > distance)
                    {
                        sb.AppendFormat("lastMissingPostion was {0}, updated to {1}", lastMissingPostion, currentLine);
                        lastMissingPostion = currentLine;
                    }
                    else
                    {
                        sb.AppendFormat("lastMissingPostion was {0}, generate error", lastMissingPostion);
                        error = true;
                    }
                }

                // A non-zero byte 28 is only written to the log and never sets the error.
                if (data[i*320+28] != 0)
                {
                    sb.AppendFormat("data[28] = {0} != 0 at {1}mm\n", data[i*320+28], currentLine);
                }

                // The stop flag must be exactly 0 or 1; any other value fails the set.
                if (data[i * 320 + 62] != 0 && data[i * 320 + 62] != 1)
                {
                    error = true;
                    sb.AppendFormat("fault detected: stop flag = {0} at {1}mm\n", data[i * 320 + 62], currentLine);
                }
                if (data[i * 320 + 61] != 0) //overflowFlag
                {
                    error = true;
                    sb.AppendFormat("fault detected: overflow flag = {0} at {1}mm\n", data[i * 320 + 61], currentLine);
                }

                // The comparison always uses the previous record's line, even if that record was
                // itself reported as faulty.
                lastLine = currentLine;

            }
            // The whole report is logged in one trace call, and an empty one is logged too.
            logger.Trace(sb.ToString());                
                
            return error;
        }

        private void SetDataSet(byte[] data)
        {
            // Null data leaves RawData and faultDetected untouched.
            if (data != null)
            {
                // faultDetected keeps the check's result for the rest of the panel.
                faultDetected = FaultyDataSet(data);
                if (faultDetected)
                {
                    // Clearing _waiting before the modal dialog mirrors what the progress-bar
                    // handlers do when they end a wait.
                    _waiting = false;
                    using (var dialog = new FrmMessageBox())
                    {
                        dialog.Show(
                            Resources.PnlScan_UnexpectedEventRescan, 
                            Resources.Dialog_Error, 
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    // The scanner is reset after the dialog closes, and RawData keeps whatever it
                    // held before.
                    _mainFrm.Fm3Scanner.Reset();
                    return;
                }

                // Only sets whose length is a multiple of 320 get here, so the copy fills whole
                // rows of the two-dimensional array with no bytes left over.
                _currentScan.RawData = new byte[data.Length/320, 320];
                for (int i = 0; i < (data.Length/320); i++)
                for (int j = 0; j < 320; j++)
                {
                    _currentScan.RawData[i, j] = Convert.ToByte(data[320*i + j]);
                }
            }
        }

        private TrackDataSet GenerateNewDataSet(int currentScan, int currentTrack, bool reverse)
        {
            var ret = new TrackDataSet();
            ret.EncoderRatio = _mainFrm.EncoderRatio;

            // Returns null for a track number past the end or a one-based segment number past the
            // segment count; CurrentScanSegment is then not advanced.
            if (currentTrack > _mainFrm.activePlate.Tracks.Count)
            {
                return null;
            }
            if (currentScan > _mainFrm.activePlate.Tracks[currentTrack - 1].Segments.Count)
            {
                return null;
            }
           
            // Prefers the last segment scanned in the same direction; if none exists, falls back
            // to the segment at the one-based currentScan.
            var lastSegment = (_mainFrm.activePlate.Tracks[currentTrack - 1].Segments.FindLast (track => track.Reverse == reverse) != null ?
                _mainFrm.activePlate.Tracks[currentTrack - 1].Segments.FindLast(track => track.Reverse == reverse) : _mainFrm.activePlate.Tracks[currentTrack - 1].Segments[currentScan - 1]);
            // The new segment starts where that segment ended.
            ret.StartX = lastSegment.StartX + lastSegment.ScannedLength;
            // Its length is the straight-line track length minus the new start: Position (0,0),
            // End (0,3000), previous segment 0 + 1200 gives StartX 1200 and ScannedLength 1800.
            ret.ScannedLength = Math.Sqrt(Math.Pow(_mainFrm.activePlate.Tracks[currentTrack - 1].Position.X - _mainFrm.activePlate.Tracks[currentTrack - 1].End.X, 2) + Math.Pow(_mainFrm.activePlate.Tracks[currentTrack - 1].Position.Y - _mainFrm.activePlate.Tracks[currentTrack - 1].End.Y, 2)) - ret.StartX;
            
            CurrentScanSegment++;
            return ret;
        }

        private void UpdateSerialNumber()
        {
            if (_mainFrm.Fm3Scanner.GetState() == ScannerBase.State.I_am_Scanning)
            {
                // The serial is filled in only while scanning and only when the tank has none yet,
                // so an existing serial is kept.
                if ((_mainFrm.activeTank.EquipmentSerial == null) || _mainFrm.activeTank.EquipmentSerial.Equals(string.Empty))
                {
                    _mainFrm.activeTank.EquipmentSerial = _mainFrm.Fm3Scanner.GetSerial();

                    //Save only the tank
                    TankFileHelper.SaveTank(MainForm.DataLocation, _mainFrm.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                }
            }
        }

        private void UpdateFinalPosition(int position)
        {
            if (_progressBar != null)
            {
                try
                {
                    // Each progress-bar change goes through Invoke so it runs on the thread that
                    // owns the control.
                    _progressBar.Invoke(new MethodInvoker(() => _progressBar.AcceptEnabled = true));
                    // Resume is offered only for scans that are not transverse; Accept is offered
                    // for both.
                    if (!_doingATransverse)
                    {
                        _progressBar.Invoke(new MethodInvoker(() => _progressBar.ResumeEnabled = true));
                    }
                    _progressBar.Invoke(new MethodInvoker(() => _progressBar.SetHeadline(Resources.PnlScan_UpdateFinalPosition_Scanning_Complete)));
                }
                catch (Exception)
                {
                    //Not that big of an issue we we have closed the progress bar prior
                }
            }

            // The final position is scaled by EncoderRatio, e.g. 5000 × 0.2 gives 1000, and set
            // even when the progress bar was already closed.
            _currentScan.ScannedLength = position*_mainFrm.EncoderRatio;
            _lengthUpdated = true;
        }

        private void ChangeOffset(string val, bool check)
        {
            // val is parsed with Double.Parse in the current culture, so non-numeric text throws
            // before StartX changes, and then converted from display units.
            _currentScan.StartX = CalculateNextScanLocation(check, UnitConverter.ConvertFrom(Double.Parse(val)));
            // For annular plates the start is made relative to the track's start X.
            if (plateDisplay1.GetPlate().GetType() == typeof(AnnularPlate))
            {
                var track = _mainFrm.activePlate.Tracks[CurrentTrack - 1];
                _currentScan.StartX = _currentScan.StartX - track.Position.X;
            }
            // Reverse is set only after the new start is computed from the check argument.
            _currentScan.Reverse = check;
        }

        private double CalculateNextScanLocation(bool check, double val)
        {
            // FeedbackStartScanLocation keeps the start from before this call; UpdateProgress adds
            // the received line to it for its range test.
            FeedbackStartScanLocation = (int)_currentScan.StartX;
            if (!check)
            {
                // Forward with no forward segments yet: the offset is added to the current start;
                // otherwise FindNewStartX continues past the furthest forward segment.
                if (_mainFrm.activePlate.Tracks[CurrentTrack -  1].Segments.FindAll(track => !track.Reverse).Count == 0)
                {
                    return _currentScan.StartX + val;
                }
            }
            if (!check)
            {
                if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.FindAll(track => !track.Reverse).Count != 0)
                {
                    return FindNewStartX(false, val);
                }
            }

            // Reverse with no reverse segments measures back from the far end: BaseLength on
            // annular plates, the track length on the others, e.g. 2000 - 50 = 1950.
            if (_mainFrm.activePlate is AnnularPlate)
            {
                var plate = _mainFrm.activePlate as AnnularPlate;
                if (check)
                {
                    if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.FindAll(track => track.Reverse).Count == 0)
                    {
                        return plate.BaseLength - val;
                    }
                }
            }
            else if (check)
            {
                if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.FindAll(track => track.Reverse).Count == 0)
                {
                    return _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length() - val;
                }
            }
            if (check)
            {
                if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.FindAll(track => track.Reverse).Count != 0)
                {
                    // Once reverse segments exist, every plate type continues from them through
                    // FindNewStartX.
                    return FindNewStartX(true, val);
                }
            }
            return _currentScan.StartX + val;
        }

        private double FindNewStartX(bool reverse, double distance)
        {
            TrackDataSet scan;
            var offset = 0.0;
            var direction = (_mainFrm.activePlate).Tracks[nlrSelectTrack.Value - 1].GetDirection();

            //need to know if this is going to be transverse or longitudinal. 
            direction.Normalize();
            // Same near-Y-axis test as CalculateOffset decides longitudinal versus transverse.
            if (Math.Abs(direction.Y) > 0.99 && Math.Abs(direction.X) < 0.1)
            {
                if (!reverse)
                {
                    var query = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Where(t => !t.Reverse).Select(t => t.StartX);

                    if (!query.Any()) return distance;
                    // Finds the forward segment with the largest StartX, comparing truncated
                    // values so fractional starts still match.
                    scan = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Find(t => ((int)(t.StartX) == (int)query.Max()));
                    if (scan == null) return distance;
                    // On rectangular Advanced-mode plates whose track points toward -Y the result
                    // is shifted back by the full track length.
                    if (_mainFrm.activePlate.GetType() == typeof(RectangularPlate) &&
                        _mainFrm.activePlate.Mode == global::MilaBex.FileFormats.FMTank.Plate.ScanMode.Advanced &&
                        _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Y < 0)
                    {
                        var dist = _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection();
                        offset = -dist.Length();
                    }
                    // On the forward longitudinal path Position.X is not added, unlike the transverse
                    // forward path below.
                    return scan.StartX + scan.ScannedLength + distance + offset;
                }

                else
                {
                    var query = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Where(t => t.Reverse).Select(t => t.StartX);

                    // No reverse segment yet: start at the track's X plus the gap; otherwise the
                    // reverse segment with the smallest StartX is used and the result is computed
                    // at the end.
                    if (!query.Any()) return _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X + distance;
                    scan = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Find(t => ((int)(t.StartX) == (int)query.Min()));
                    if (_mainFrm.activePlate.GetType() == typeof(RectangularPlate) &&
                        _mainFrm.activePlate.Mode == global::MilaBex.FileFormats.FMTank.Plate.ScanMode.Advanced &&
                        _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Y < 0)
                    {
                        var dist = _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection();
                        offset = -dist.Length();
                    }
                }
            }
            else
            {
                if (!reverse)
                {
                    var query = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Where(t => !t.Reverse).Select(t => t.StartX);

                    if (!query.Any()) return distance;
                    scan = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Find(t => ((int)(t.StartX) == (int)query.Max()));
                    if (scan == null) return distance;
                    // The transverse shift applies when the track points toward -X rather than -Y.
                    if (_mainFrm.activePlate.GetType() == typeof(RectangularPlate) &&
                        _mainFrm.activePlate.Mode == global::MilaBex.FileFormats.FMTank.Plate.ScanMode.Advanced &&
                        _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().X < 0)
                    {
                        var dist = _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection();
                        offset = -dist.Length();
                    }
                    // Unlike the longitudinal forward case, the track's start X is added here.
                    return scan.StartX + _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X + scan.ScannedLength + distance + offset;
                }

                else
                {
                    var query = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Where(t => t.Reverse).Select(t => t.StartX);

                    if (!query.Any()) return _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X + distance;
                    scan = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Find(t => ((int)(t.StartX) == (int)query.Min()));
                    if (_mainFrm.activePlate.GetType() == typeof(RectangularPlate) &&
                        _mainFrm.activePlate.Mode == global::MilaBex.FileFormats.FMTank.Plate.ScanMode.Advanced &&
                        _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().X < 0)
                    {
                        offset = -_mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Length();
                    }
                }
            }
            // Reverse result steps back from the chosen segment: StartX 1500 + Position.X 0 -
            // length 300 - gap 50 = 1150; if no segment matched, Position.X + gap + shift.
            return scan != null ? scan.StartX + _mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X - scan.ScannedLength - distance + offset : (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Position.X + distance + offset);
        }

        private void ClearEventSubscriptions()
        {
            // Detaching the three handlers keeps later button clicks on this progress bar from
            // setting _resume, _save or _cancelled.
            _progressBar.CancelHasBeenClicked -= SetupCancel;
            _progressBar.ResumeHasBeenClicked -= SetupResume;
            _progressBar.AcceptHasBeenClicked -= SetupSave;
        }

        private void UpdateProgress(object sender, EventArgs e)
        {
            // Events that are not ScanlineReceivedArgs, or arriving with no progress bar, are
            // ignored.
            var data = e as ScanlineReceivedArgs;
            if (_progressBar == null || data == null)
            {
                return;
            }
            try
            {
                if (!_progressBar.Disposing || !_progressBar.IsDisposed)
                {
                    // The bar is moved only for non-negative lines whose sum with
                    // FeedbackStartScanLocation stays below 100000; the headline is set either
                    // way.
                    if ((FeedbackStartScanLocation + data.Line < 100000) && (data.Line > -1))
                    {
                        if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0)
                        {
                            if (_currentScan.Reverse)
                            {
                                _progressBar.Invoke(new MethodInvoker(() => _progressBar.UpdateProgressBar(TrackLength - (int) _currentScan.StartX + (int) ((CurrentScanDistance + data.Line)*_mainFrm.EncoderRatio))));
                            }
                            else
                            {
                                _progressBar.Invoke(new MethodInvoker(() => _progressBar.UpdateProgressBar((int) _currentScan.StartX + (int) ((CurrentScanDistance + data.Line)*_mainFrm.EncoderRatio))));
                            }
                        }
                        else
                        {
                            // Later segments show only the distance scanned in this run, scaled by
                            // EncoderRatio.
                            _progressBar.Invoke(new MethodInvoker(() => _progressBar.UpdateProgressBar((int)((CurrentScanDistance + data.Line)*_mainFrm.EncoderRatio))));
                        }
                    }
                    _progressBar.Invoke(new MethodInvoker(() => _progressBar.SetHeadline(Resources.PnlScan_UpdateProgress_Scanning_in_Progress)));
                }
                
            }
            catch (Exception)
            {
                //Ignore exception on shutdown
            }
        }

        private void SetupResume()
        {
            // Each progress-bar handler sets its own flag and clears _waiting, so the waiting code
            // can read which button ended the wait.
            _resume = true;
            _waiting = false;
        }

        private void SetupSave()
        {
            _save = true;
            _waiting = false;
        }

        private void SetupCancel()
        {
            _cancelled = true;
            _waiting = false;
        }

        /// <summary>
        /// Save the plate to file
        /// </summary>
        /// <param name="autosaved"></param>
        private void SavePlate(bool autosaved)
        {
            if (_mainFrm.activePlate == null)
                return;
            // A plate missing from the tank's list is added before saving, so the tank also lists
            // it.
            if (!_mainFrm.activeTank.Plates.Contains(_mainFrm.activePlate))
                _mainFrm.activeTank.Plates.Add(_mainFrm.activePlate);
            //Save the plate
            //Do presaving fix
            foreach (var track in _mainFrm.activePlate.Tracks)
            {
                foreach (var scan in track.Segments)
                {
                    // Every segment in every track runs PreSaveProcessing before the file is
                    // written.
                    scan.filterSandbox.PreSaveProcessing();
                }
            }

            // The calibration peaks come from the tank calibration at the plate's
            // AssociatedCalibrationIndex.
            TankFileHelper.SavePlate(MainForm.DataLocation, _mainFrm.activeTank, _mainFrm.activePlate, _mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].CalibrationPeaksList);

            // Modified is cleared only after the save call returns; an exception from it leaves
            // the plate marked modified.
            _mainFrm.activePlate.Modified = false;
        }

        private void BtnSavePlateClick(object sender, EventArgs e)
        {
            SavePlate(false);
        }

        /// <summary>
        /// Check if plate has been modified and save it if it has been modified
        /// </summary>
        /// <returns></returns>
        private DialogResult CheckPlateModified()
        {
            // With no plate or no changes the method returns Yes without asking, so callers treat
            // it like a completed save.
            if (_mainFrm.activePlate != null && _mainFrm.activePlate.Modified)
            {
                var frmMsgBox = new FrmMessageBox();
                var result = frmMsgBox.Show(Resources.PnlScan_CheckPlateModified_, Resources.PnlScan_CheckPlateModified_Question, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                frmMsgBox.Dispose();
                // Only Yes saves; No and Cancel are returned for the caller to act on.
                if (result == DialogResult.Yes)
                {
                    SavePlate(false);
                }
                return result;
            }
            return DialogResult.Yes;
        }

        public void MakeNewFreescanPlate(object sender, EventArgs e)
        {
            // Builds the new freescan plate first, then runs the transverse freescan handler with
            // null sender and arguments.
            MakeNewFreescanPlate();
            BtnTransverseClickFreeScan(null, null);
        }
    }
}
