/*
 * Handles the scan panel's track, scan-segment and label (prove-up) controls: it deletes tracks or
 * segments, keeps the selectors in step, switches the raw display modes, reprocesses segment data,
 * and adds, edits or removes prove-up items. Selector values are 1-based, while the plate's track,
 * segment and prove-up lists are indexed from 0, so most code subtracts one before it indexes. The
 * handlers share the _processing flag, so a selector change made from code does not run another
 * handler's body while one is busy. After a change, the code usually recalculates the plate's
 * defect extents, saves the plate, resyncs the selectors and buttons, then sets
 * plateDisplay1.UpdateThePlateImage and repaints.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonTools;
using Floormap3D.Controls;
using Floormap3D.Forms;
using Floormap3D.Properties;
using Microsoft.Xna.Framework;
using MilaBex;
using MilaBex.Controls;
using MilaBex.Controls.Forms;
using MilaBex.FileFormats.FMTank;
using MilaBex.Controls.Universal;

namespace Floormap3D.Panels
{
    public partial class PnlScan : UserControl
    {
        #region Track Navigation
        /// <summary>
        /// After a Yes answer, the selected track is removed from the plate (and its track file
        /// deleted) or only emptied of segments, depending on its direction, before defects,
        /// saving, selectors and display are refreshed.
        /// </summary>
        private void BtnDelTrackClick(object sender, EventArgs e)
        {
            var mb = new FrmMessageBox();
            DialogResult res = mb.Show(Resources.PnlScan_btnDelTrack_Click_Are_you_sure_you_wish_to_delete_the_selected_track___This_action_cannot_be_undone_,
                Resources.PnlScan_btnDelTrack_Click_Delete_Track, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (res == DialogResult.Yes)
            {
                // if a track has a direction parallal to the direction of travel, we can delete the track – otherwise we delete its data
                Vector2 dir = _mainFrm.activePlate.Tracks[nlrSelectTrack.Value - 1].GetDirection();
                                  // Normalising makes the components comparable as a unit vector;
                                  // for example, a direction of (0, 5) becomes (0, 1).
                                  dir.Normalize();
                // For a unit vector, this holds whenever Y is non-zero and the direction is not
                // exactly along X. So (0, 1) takes the removal branch, while (1, 0) falls to the
                // else branch, which keeps the track but empties it.
                if (Math.Abs(dir.Y) > float.Epsilon && Math.Abs(dir.X) < 1f)
                {
                    // The track is removed while nlrSelectTrack.Value still holds its 1-based
                    // position; only after that is the selector stepped back.
                    _mainFrm.activePlate.Tracks.Remove(_mainFrm.activePlate.Tracks[nlrSelectTrack.Value-1]);
                    
                    // now switch to a valid track
                    if (nlrSelectTrack.Value > 1)
                    { nlrSelectTrack.Value -= 1; }

                    // The selector's maximum shrinks by one to match the shortened track list.
                    nlrSelectTrack.Max -= 1;

                    // Builds the track file's path from the plate's data folder, using the
                    // selector value as it stands after the step back above.
                    string folderPath = Path.Combine(TankFileHelper.GetPlateDir(MainForm.DataLocation, _mainFrm.activeTank),
                                                                                _mainFrm.activePlate.Name);
                    // strip extention
                    string ext = Path.GetExtension(folderPath);
                    // For example, a combined path "Data\Plate1.ext" becomes "Data\Plate1", then
                    // "Data\Plate1\Plate1", and "_<n>_.fm3track" is appended.
                    var folder = folderPath.Substring(0, folderPath.Length - ext.Length);
                    folderPath = folder + "\\" + folder.Substring(folder.LastIndexOf("\\") + 1);
                    File.Delete(folderPath + "_" + nlrSelectTrack.Value + "_.fm3track");

                }
                else
                {
                    // The track stays in the list, so later track numbers do not shift; only its
                    // recorded segments are dropped, and it can no longer be resumed.
                    _mainFrm.activePlate.Tracks[nlrSelectTrack.Value - 1].Segments.Clear();
                    _mainFrm.activePlate.Tracks[nlrSelectTrack.Value - 1].Resumable = false;
                }

                // The extremes are recomputed against the peaks of the plate's associated
                // calibration, because the removed data may have held the current maximum or
                // minimum.
                _mainFrm.activePlate.CalculateMaxDefect(_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].CalibrationPeaksList);
                _mainFrm.activePlate.CalculateMinDefect(_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].CalibrationPeaksList);

                // The save follows the auto-save setting; the plate is marked modified afterwards
                // either way.
                SavePlate(_mainFrm.InspectionStat.AutoSaveEnabled);
                _mainFrm.activePlate.Modified = true;
                // Passing false keeps CurrentTrack and only resyncs the delete buttons and the
                // selector limits with the current lists.
                SwitchSelectersToValidTrackAndScan(false);
                TrackScanSelectionButtonEnabler();

                // The information panel gets a single entry for this plate, flagged as not valid.
                var pinfo = new List<PlateInformation>();
                var p = new PlateInformation
                {
                    Plate = plateDisplay1.GetPlate().Name,
                    Valid = false
                };
                pinfo.Add(p);
                ShowInformation(pinfo);
                // UpdateThePlateImage asks the display to rebuild its plate image; Update then
                // paints at once.
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Update();
                RefreshScreenData();

            }
        }

        /// <summary>
        /// After a Yes answer, removes the selected scan segment from the current track; a
        /// Y-direction track that holds only that one segment is removed as a whole instead.
        /// </summary>
        private void BtnDelScanPartClick(object sender, EventArgs e)
        {
            var mb = new FrmMessageBox();
            // Running the scan selector handler first copies the selector value into
            // CurrentScanSegment, when that value is in range and no other handler holds
            // _processing.
            NlrSelectScanValueChanged(nlrSelectScan, null);
            DialogResult res = mb.Show(Resources.PnlScan_btnDelScanPart_Click_Are_you_sure_you_wish_to_delete_the_selected_scan___This_action_cannot_be_undone_,
                Resources.PnlScan_btnDelScanPart_Click_Delete_Scan, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (res == DialogResult.Yes)
            {
                //if this is the only scan, and this track is a normal track then we remove the track
                // if a track has a direction parallal to the direction of travel, we can delete the track – otherwise we delete its data
                Vector2 dir = _mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection();
                          dir.Normalize();
                // A unit vector's |Y| never exceeds 1, so the X test and the segment count decide
                // the branch. For example, (0, -1) with one segment removes the track, while (0.6,
                // 0.8) loses only the selected segment.
                if (Math.Abs(dir.Y) - 1f < double.Epsilon && Math.Abs(dir.X) < double.Epsilon && _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 1)
                {
                    _mainFrm.activePlate.Tracks.Remove(_mainFrm.activePlate.Tracks[CurrentTrack - 1]);
                    // CurrentTrack steps back unless the first track was removed, in which case it
                    // stays at 1.
                    if (CurrentTrack > 1) CurrentTrack--;
             
                }
                else
                {
                   
                    // The segment is taken by its 0-based position, CurrentScanSegment - 1, and
                    // removed as an object from the same list.
                    _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Remove(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments[CurrentScanSegment - 1]);
                   
                    // The selector's value and maximum both drop by one to follow the shortened
                    // segment list.
                    nlrSelectScan.Value -= 1;
                    nlrSelectScan.Max -= 1;
                    // The display's 0-based segment index follows the selector. When it is already
                    // 0, the first segment stays selected and the selector is put back to 1; for
                    // example, deleting segment 1 of 3 leaves segment 1 of 2 selected.
                    if (plateDisplay1.SelectedTrackSegment > 0) 
                    {
                         plateDisplay1.SelectedTrackSegment -=1;
                    }
                    else
                    {
                        plateDisplay1.SelectedTrackSegment = 0;
                         nlrSelectScan.Value = 1;
                    }
                }
                
                // Modified is cleared and the plate is saved with false passed, unlike the track
                // delete, which follows the auto-save setting.
                _mainFrm.activePlate.Modified = false;
                SavePlate(false);
               

                // With false, CurrentTrack is kept (it has already been stepped back above if
                // needed) and the selector limits are read again from the lists.
                SwitchSelectersToValidTrackAndScan(false);
                TrackScanSelectionButtonEnabler();
               
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Invalidate();
                RefreshScreenData();
                // The scan button is re-evaluated because the track and segment data it depends on
                // have just changed.
                BtnScan.Enabled = ShouldScanButtonBeEnabled();
            }

        }
        #endregion

        #region Controls Events
        /// <summary>
        /// Runs when the track selector moves. The _processing guard keeps the scan selector
        /// changes made here from running NlrSelectScanValueChanged's body, should those changes
        /// raise that event.
        /// </summary>
        private void nlrSelectTrack_ValueChanged(object sender, EventArgs e)
        {
            
            if (!_processing)
            {
                _processing = true;
                var oNLR = sender as NumericLeftRight;
                // A value outside 1..Tracks.Count leaves CurrentTrack as it was; the code below
                // still runs against that track.
                if (oNLR != null && ((oNLR.Value <= _mainFrm.activePlate.Tracks.Count) && (oNLR.Value > 0)))
                {
                    CurrentTrack = oNLR.Value;
                    plateDisplay1.SelectedTrack = CurrentTrack - 1;
                    plateDisplay1.UpdateThePlateImage = true;
                    plateDisplay1.Invalidate();
                    plateDisplay1.Update();
                }
                // Clamps the scan selector to the chosen track's segment count; for example, a
                // value of 5 on a track with 3 segments becomes 3, and a value below 1 becomes 1.
                nlrSelectScan.Max = _mainFrm.activePlate.Tracks[CurrentTrack-1].Segments.Count;
                if (nlrSelectScan.Value > _mainFrm.activePlate.Tracks[CurrentTrack-1].Segments.Count) nlrSelectScan.Value = _mainFrm.activePlate.Tracks[CurrentTrack-1].Segments.Count;
                else if (nlrSelectScan.Value < 1) nlrSelectScan.Value = 1;

                CurrentScanSegment = nlrSelectScan.Value;

                // The display takes the 0-based index of the segment chosen above.
                plateDisplay1.SelectedTrackSegment = CurrentScanSegment - 1;


                TrackScanSelectionButtonEnabler();
                // The information panel is reset to a single not-valid entry for the plate, as
                // after a track delete.
                var pinfo = new List<PlateInformation>();
                var p = new PlateInformation
                {
                    Plate = plateDisplay1.GetPlate().Name,
                    Valid = false
                };
                pinfo.Add(p);
                ShowInformation(pinfo);
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Invalidate();
                _processing = false;
            }
        }

        /// <summary>
        /// The range is checked against the track shown by nlrSelectTrack, while the display is
        /// given CurrentTrack; the two are kept equal by the track selector handler.
        /// </summary>
        private void NlrSelectScanValueChanged(object sender, EventArgs e)
        {
            
            if (!_processing)
            {
                _processing = true;
                var oNLR = sender as NumericLeftRight;
                if (oNLR != null && ((oNLR.Value <= _mainFrm.activePlate.Tracks[nlrSelectTrack.Value - 1].Segments.Count) && (oNLR.Value > 0)))
                {
                    CurrentScanSegment = oNLR.Value;
                    plateDisplay1.SelectedTrack = CurrentTrack - 1;
                    plateDisplay1.SelectedTrackSegment = CurrentScanSegment - 1;
                    plateDisplay1.UpdateThePlateImage = true;
                    plateDisplay1.Invalidate();
                }

                // Button states and the repaint run even when the value was out of range and
                // nothing was selected.
                TrackScanSelectionButtonEnabler();
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Invalidate();
                _processing = false;
            }
        }

        /// <summary>
        /// Brings the track selector within the track count, then sets the delete and resume
        /// buttons and the status labels for the selected track.
        /// </summary>
        private void TrackScanSelectionButtonEnabler()
        {
            // For example, with 4 tracks left after a removal, a selector value of 5 is set back
            // to 4.
            if (nlrSelectTrack.Value > _mainFrm.activePlate.Tracks.Count)
            {
                nlrSelectTrack.Value = _mainFrm.activePlate.Tracks.Count;
            }

            //cannot delete/resume when we are scanning
            _mainFrm.activePlate.Tracks[nlrSelectTrack.Value - 1].GetDirection().Normalize();
            // Deleting a track or a scan both need at least one recorded segment on the selected
            // track.
            btnDelTrack.Enabled = _mainFrm.activePlate.Tracks[nlrSelectTrack.Value-1 ].Segments.Count > 0;
            btnDelScanPart.Enabled = btnDelTrack.Enabled;
            // Resume needs segments, a direction with no Y component (tested on the raw,
            // unnormalised direction), and MainForm.ScanButtonActive.
            btnResume.Enabled = _mainFrm.activePlate.Tracks[nlrSelectTrack.Value - 1].Segments.Count > 0 && Math.Abs(_mainFrm.activePlate.Tracks[nlrSelectTrack.Value - 1].GetDirection().Y) <= float.Epsilon && MainForm.ScanButtonActive;
            lblStatus.Text = ScanningStatus();
            // The coordinates label joins _status and the scanning status with a hyphen, for
            // example "<status>-T2/5".
            LblCoordinates.Text = _status + "-" + lblStatus.Text;
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
        }

        /// <summary>
        /// With deleted true, steps CurrentTrack back by one and selects segment 1 when that track
        /// has data. With false, re-reads the delete buttons and selector limits for CurrentTrack;
        /// when CurrentTrack is below 1, nothing is changed.
        /// </summary>
        private void SwitchSelectersToValidTrackAndScan(bool deleted)
        {
            if (deleted)
            {
                CurrentTrack--;
                if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 0)
                {
                    CurrentScanSegment = 1;
                }
            }
            else
            {
                if (CurrentTrack >= 1)
                {
                    btnDelTrack.Enabled = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count() > 0;
                    btnDelScanPart.Enabled = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count() > 0;
                    nlrSelectTrack.Max = _mainFrm.activePlate.Tracks.Count();
                    nlrSelectScan.Max = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count();
                    // The track value is set only after both maxima have been updated from the
                    // lists.
                    nlrSelectTrack.Value = CurrentTrack;
                }
            }
        }

        private void RbMflRawCheckedChanged(object sender, EventArgs e)
        {
            // The handler runs on both check and uncheck; only the button becoming checked goes
            // on.
            if (!rbMFL_RAW.Checked) return;
            // enable Threshold!
            EnableThreshold();

            // Thresholding is applied before the _processing guard, so it runs even while another
            // handler holds the flag.
            ApplyThresholding(-1);
            if (!_processing)
            {
                _processing = true;
                plateDisplay1.GreyScale = true;
                // Data type 4 with sensor bank 0 selects greyscale raw peaks from the bank the
                // inline comment names as the upper array.
                plateDisplay1.DataType = 4; //RAW_PEAK
                plateDisplay1.SelectSensorBank(0); // defaulted to Upper Side Sensor Array.
                
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Invalidate();
                _processing = false;
            }
        }

        private void RbStarsRawCheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the MFL handler but shows data type 5 from sensor bank 3.
            if (!rbSTARS_RAW.Checked) return;
            // enable Threshold!
            EnableThreshold();
            ApplyThresholding(-1);
            if (!_processing)
            {
                _processing = true;
                plateDisplay1.GreyScale = true;
                plateDisplay1.DataType = 5; //STARS_PEAK
                plateDisplay1.SelectSensorBank(3); // defaulted to Lower Side Sensor Array.
               
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Invalidate();
                _processing = false;
            }
        }
        #endregion

        #region Reprocessing

        /// <summary>
        /// Reprocesses every segment of every track on the active plate with the current
        /// calibration, ratio file, plate thickness and filter length, advancing the progress bar
        /// once per track, and reports any segments that could not be filtered.
        /// </summary>
        private void LbRegenerateClick(object sender, EventArgs e)
        {
            var progress1 = new FrmGeneralProgressBar();
            progress1.SetLocationToScreenCentre();
            progress1.SetMarkers(1, _mainFrm.activePlate.Tracks.Count, 1);
            progress1.SetText("Re-processing scan data");
            progress1.Show();

            string errors=string.Empty;

            foreach (var track in _mainFrm.activePlate.Tracks)
            {
                for (int i = 0; i < track.Segments.Count; i++)
                {
                    // The work is done on a deep copy, so a segment whose filtering fails stays in
                    // the track unchanged; only a successful copy replaces the original.
                    var reprocessed = BinarySerialize.DeepClone(track.Segments[i]);
                    // The auto bias comes from the plate's associated calibration, while the
                    // channels to remove come from the tank's currently selected calibration.
                    reprocessed.GenerateFilterSandbox(_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].AutoBias, _mainFrm.activePlate.Calibration, _mainFrm.RatioFilename, (decimal)_mainFrm.activePlate.Thickness, MainForm.MultiplyFilterLength(), _mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration.ChannelsToRemove());
                    // A null filter sandbox counts as data too short; the message reports the
                    // segment's 1-based position i + 1 labelled as a track.
                    if (reprocessed.filterSandbox == null)
                        errors += String.Format("Track {0} not processed, data too short!\n", i + 1);
                    else
                    {
                        // The replaced segment gets new extremes, and its cached textures are
                        // cleared so it is drawn from the new data.
                        track.Segments[i] = reprocessed;
                        track.Segments[i].SetMaxDefect();
                        track.Segments[i].SetMinDefect();
                        track.Segments[i].ClearTextureCache();
                    }
                    
                }
                // The plate extremes are recomputed after each track, so they cover every segment
                // processed so far.
                _mainFrm.activePlate.CalculateMaxDefect(_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].CalibrationPeaksList);
                _mainFrm.activePlate.CalculateMinDefect(_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].CalibrationPeaksList);

                progress1.IncreaseProgress();
                
            }
            
            progress1.Hide();
            progress1.Dispose();
            if (errors.Length > 0)
                MessageBox.Show(errors);

            // The display is given the plate again, with the associated calibration index as the
            // second argument, before its image is rebuilt.
            plateDisplay1.SetPlate(_mainFrm.activePlate, _mainFrm.activePlate.AssociatedCalibrationIndex);
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
            RefreshScreenData();
        }
        #endregion

        #region Labelling Panel

        /// <summary>
        /// Switches to the labelling menu and selects the first prove-up. The list selector's
        /// maximum is one above the item count (3 items give 4), and both the selector and the edit
        /// button are disabled when there are no items.
        /// </summary>
        private void BtnLabellingClick(object sender, EventArgs e)
        {
            switchController.SwitchMenu(tblLayLabeling);
            // _processing is held while the list selector is set, so NlrListItemValueChanged skips
            // its body during this setup.
            _processing = true;

            NlrListItem.Value = 1;
            plateDisplay1.SelectedProveUp = 1;
            NlrListItem.Max = _mainFrm.activePlate.ProveUps.Count + 1;
            NlrListItem.Enabled = _mainFrm.activePlate.ProveUps.Count != 0;
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
            BtnEditItem.Enabled = !(_mainFrm.activePlate.ProveUps.Count == 0);
            _processing = false;
        }

        /// <summary>
        /// Process ProveUp box
        /// </summary>
        /// <param name="box"></param>
        private void ProcessProveUpBox(RectangleF box)
        {
            // disable future coordinates!
            plateDisplay1.DrawnBox -= ProcessProveUpBox;

            // The prove-up form is shown modelessly, so this method returns before the item
            // exists; AddNewProveUp builds it when the form reports back.
            _mb = new FrmProveUp();
            _mb.UserFeedback += AddNewProveUp;
            _mb.Show();

            // The selection is set from the item count before the new item is added.
            plateDisplay1.SelectedProveUp = _mainFrm.activePlate.ProveUps.Count - 1;
            if (_mainFrm.activePlate != null)
            {
                // The second argument passed here is the calibration thickness cast to int,
                // whereas the reprocessing code passes the calibration index.
                plateDisplay1.SetPlate(_mainFrm.activePlate, (int)_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].Thickness);

                _mainFrm.activePlate.Modified = true;
            }
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Refresh();
        }

        /// <summary>
        /// Builds a new prove-up from the form's comment, type and percentage, numbered one past
        /// the current count and stamped with the current time and the tank operator, positioned at
        /// the box dragged on the display, then adds it, saves and widens the list selector.
        /// </summary>
        private void AddNewProveUp(string comment, ProveUpType type, int percent)
        {
            plateDisplay1.AddProveUp = false;
            // Unsubscribing first means any later feedback from the same form cannot add a second
            // item.
            _mb.UserFeedback -= AddNewProveUp;
            // A plate with no list yet gets an empty one, so the first item is numbered 1.
            if (_mainFrm.activePlate.ProveUps == null) _mainFrm.activePlate.ProveUps = new List<ProveUp>();
            var item = new ProveUp
                           {
                               Number = _mainFrm.activePlate.ProveUps.Count + 1,
                               Date = DateTime.Now,
                               Operator = _mainFrm.activeTank.Operator,
                               Comment = comment,
                               Percentage = percent,
                               Item = type
                           };
            // The dragged rectangle becomes a path so it can be moved into world coordinates with
            // the display's matrix.
            var gp = new GraphicsPath();
            gp.AddRectangle(plateDisplay1.DraggedBox);
            item.Location = gp;
            // transform and store!
            gp.Transform(plateDisplay1._TransformScreen2World);
            _mainFrm.activePlate.ProveUps.Add(item);
            SavePlate(false);
            // For example, after the fourth item is added the selector allows up to 5, and editing
            // becomes available.
            NlrListItem.Max = _mainFrm.activePlate.ProveUps.Count + 1;
            NlrListItem.Enabled = _mainFrm.activePlate.ProveUps.Count != 0;
            BtnEditItem.Enabled = !(_mainFrm.activePlate.ProveUps.Count == 0);
        }

        /// <summary>
        /// Puts the display into add mode and subscribes ProcessProveUpBox to DrawnBox; that
        /// handler unsubscribes itself on the first drawn box.
        /// </summary>
        private void BtnAddItemClick(object sender, EventArgs e)
        {
            plateDisplay1.AddProveUp = true;
            // allow movement of mouse so coordinates are highlighted!
            plateDisplay1.DrawnBox += ProcessProveUpBox;
        }

        /// <summary>
        /// Runs when the label selector moves, selecting that prove-up when it exists and otherwise
        /// clamping the selector.
        /// </summary>
        private void NlrListItemValueChanged(object sender, EventArgs e)
        {
            if (!_processing)
            {
                _processing = true;
                var oNLR = sender as NumericLeftRight;
                // An in-range value selects that item and tightens the maximum to the item count,
                // unlike the count plus one used elsewhere.
                if (oNLR != null && ((oNLR.Value <= _mainFrm.activePlate.ProveUps.Count) && (oNLR.Value > 0)))
                {
                    plateDisplay1.SelectedProveUp = oNLR.Value;
                    NlrListItem.Max = _mainFrm.activePlate.ProveUps.Count;
                    lblStatus.Text = ScanningStatus();
                    LblCoordinates.Text = _status + "-" + lblStatus.Text;
                    plateDisplay1.UpdateThePlateImage = true;
                    plateDisplay1.Invalidate();
                    _processing = false;
                    return;
                }
                // An out-of-range value restores the count plus one maximum and clamps, for
                // example 4 with 3 items becomes 3.
                NlrListItem.Max = _mainFrm.activePlate.ProveUps.Count + 1;
                if (NlrListItem.Value > _mainFrm.activePlate.ProveUps.Count) NlrListItem.Value = _mainFrm.activePlate.ProveUps.Count;
                else if (NlrListItem.Value < 1) NlrListItem.Value = 1;
                lblStatus.Text = ScanningStatus();
                LblCoordinates.Text = _status + "-" + lblStatus.Text;
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Invalidate();
                _processing = false;
            }
        }

        /// <summary>
        /// Removes the first item whose Number matches, not the item at that list position; returns
        /// false when no item has that number.
        /// </summary>
        private bool RemoveProveUpItem(int number)
        {
            var pu = _mainFrm.activePlate.ProveUps.Find(i => i.Number == number);
            if (pu == null) return false;
            _mainFrm.activePlate.ProveUps.Remove(pu);
            return true;
        }

        /// <summary>
        /// After a Yes answer, removes the prove-up numbered by the selector, renumbers the rest,
        /// steps the selector back and refreshes the display.
        /// </summary>
        private void BtnRemoveItemClick(object sender, EventArgs e)
        {
            var mb = new FrmMessageBox();
            DialogResult res = mb.Show(Resources.PnlScan_BtnRemoveItem_Click_,
                Resources.PnlScan_BtnRemoveItem_Click_Delete_Item, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (res != DialogResult.Yes) return;
            int labelNumber = NlrListItem.Value;
            // The result is not checked; renumbering and the selector step still run when no item
            // matched.
            RemoveProveUpItem(labelNumber);

            ReshuffleProveUps();
            // For example, removing item 3 selects item 2, while removing item 1 selects the last
            // item, or 0 when the list is now empty.
            NlrListItem.Value = NlrListItem.Value > 1 ? NlrListItem.Value - 1 : _mainFrm.activePlate.ProveUps.Count;
            plateDisplay1.SelectedProveUp = NlrListItem.Value;
            if (_mainFrm.activePlate != null)
            {
                plateDisplay1.SetPlate(_mainFrm.activePlate, (int)_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].Thickness);

                _mainFrm.activePlate.Modified = true;
                NlrListItem.Enabled = _mainFrm.activePlate.ProveUps.Count != 0;
                BtnEditItem.Enabled = !(_mainFrm.activePlate.ProveUps.Count == 0);
            }
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Refresh();
        }

        /// <summary>
        /// Renumbers prove-ups consecutively from 1 in list order (1, 3, 4 becomes 1, 2, 3),
        /// deletes the plate folder's .fm3proveup files, and then saves the plate.
        /// </summary>
        private void ReshuffleProveUps()
        {
            int newId = 1;
            foreach (var pu in _mainFrm.activePlate.ProveUps)
            {
                if (pu.Number != newId) pu.Number = newId;
                newId++;
            }
            string folderPath = Path.Combine(TankFileHelper.GetPlateDir(MainForm.DataLocation, _mainFrm.activeTank),
                                                                        _mainFrm.activePlate.Name);
            // strip extention
            string ext = Path.GetExtension(folderPath);
            // Path.GetExtension returns null only for a null path, which this check covers.
            if (ext != null)
            {
                var folder = folderPath.Substring(0, folderPath.Length - ext.Length);
                // The files are deleted from the plate folder itself, not from the nested folder
                // used for track files.
                EmptyFolderOfFiles(folder, ".fm3proveup");
            }
            SavePlate(false);

        }
        private void EmptyFolderOfFiles(string folder, string extension)
        {
            // Only the top level is searched, with the pattern "*" followed by the extension, for
            // example "*.fm3proveup".
            string[] files = Directory.GetFiles(folder, "*" + extension, SearchOption.TopDirectoryOnly);

            foreach (string file in files)
            {
                File.Delete(file);
            }
        }
        /// <summary>
        /// Opens the prove-up form prefilled with the selected item's comment, type and percentage
        /// (passed as text); UpdateProveUp applies the result when the form reports back.
        /// </summary>
        private void BtnEditItemClick(object sender, EventArgs e)
        {
            int labelNumber = NlrListItem.Value;
            // The item is taken by position labelNumber - 1, which matches its Number because
            // ReshuffleProveUps keeps numbers consecutive from 1.
            _mb = new FrmProveUp(_mainFrm.activePlate.ProveUps[labelNumber - 1].Comment
                                                , _mainFrm.activePlate.ProveUps[labelNumber - 1].Item
                                                 , _mainFrm.activePlate.ProveUps[labelNumber - 1].Percentage.ToString());
            _mb.UserFeedback += UpdateProveUp;
            _mb.Show();

            plateDisplay1.SelectedProveUp = labelNumber;
            if (_mainFrm.activePlate != null)
            {
                plateDisplay1.SetPlate(_mainFrm.activePlate, (int)_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].Thickness);
                // The plate is marked modified as soon as the editor opens, before any change is
                // confirmed.
                _mainFrm.activePlate.Modified = true;
            }

            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Refresh();
        }

        /// <summary>
        /// The selector value is read when the form reports back, so the edit goes to the item
        /// selected at that moment.
        /// </summary>
        private void UpdateProveUp(string comment, ProveUpType type, int percent)
        {
            _mb.UserFeedback -= UpdateProveUp;
            int labelNumber = NlrListItem.Value;
            _mainFrm.activePlate.ProveUps[labelNumber - 1].Comment = comment;
            _mainFrm.activePlate.ProveUps[labelNumber - 1].Item = type;
            _mainFrm.activePlate.ProveUps[labelNumber - 1].Percentage = percent;

            plateDisplay1.SelectedProveUp = labelNumber;
            if (_mainFrm.activePlate != null)
            {
                plateDisplay1.SetPlate(_mainFrm.activePlate, (int)_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].Thickness);

                _mainFrm.activePlate.Modified = true;
            }

            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Refresh();
        }

        #endregion

        #region Utilities
        /// <summary>
        /// Returns "T&lt;current&gt;/&lt;count&gt;" in normal mode, for example "T2/5", or the
        /// free-scan calibration's name in free-scan mode; it returns an empty string when the
        /// plate or its track list is null.
        /// </summary>
        private string ScanningStatus()
        {
            if (!FreescanMode)
            {
                if (_mainFrm.activePlate != null && _mainFrm.activePlate.Tracks != null)
                    return "T" + CurrentTrack + "/" + _mainFrm.activePlate.Tracks.Count;
            }
            else
            {
                return _mainFrm.pnlCalibrate.Freecal.Name;
            }
            return string.Empty;
        }

        
        #endregion

        /// <summary>
        /// Regenerates the calibration, then reprocesses every segment in the same way as
        /// LbRegenerateClick, except that the thickness comes from the plate's associated
        /// calibration rather than from the plate.
        /// </summary>
        private void lbCalRegen_Click(object sender, EventArgs e)
        {

            RegenerateCalibration();

            var progress1 = new FrmGeneralProgressBar();
            progress1.SetLocationToScreenCentre();
            progress1.SetMarkers(1, _mainFrm.activePlate.Tracks.Count, 1);
            progress1.SetText("Re-processing Calibration data");
            progress1.Show();

            string errors = string.Empty;

            foreach (var track in _mainFrm.activePlate.Tracks)
            {
                for (int i = 0; i < track.Segments.Count; i++)
                {
                    var reprocessed = BinarySerialize.DeepClone(track.Segments[i]);
                    // The thickness is converted to decimal to match the sandbox parameter, as in
                    // the plate-thickness variant.
                    reprocessed.GenerateFilterSandbox(_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].AutoBias, _mainFrm.activePlate.Calibration, _mainFrm.RatioFilename, (decimal)_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].Thickness, MainForm.MultiplyFilterLength(), _mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration.ChannelsToRemove());
                    if (reprocessed.filterSandbox == null)
                        errors += String.Format("track {0} not processed, data too short!", i + 1);
                    else
                    {
                        track.Segments[i] = reprocessed;
                        track.Segments[i].SetMaxDefect();
                        track.Segments[i].SetMinDefect();
                        track.Segments[i].ClearTextureCache();
                    }

                }

                _mainFrm.activePlate.CalculateMaxDefect(_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].CalibrationPeaksList);
                _mainFrm.activePlate.CalculateMinDefect(_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].CalibrationPeaksList);

                progress1.IncreaseProgress();

            }

            progress1.Hide();
            progress1.Dispose();
            if (errors.Length > 0)
                MessageBox.Show(errors);

            // The display is given the plate and calibration index again, so the image is rebuilt
            // from the reprocessed segments.
            plateDisplay1.SetPlate(_mainFrm.activePlate, _mainFrm.activePlate.AssociatedCalibrationIndex);
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
            RefreshScreenData();
        }
    }
}
