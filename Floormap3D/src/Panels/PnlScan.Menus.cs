/*
 * Builds and drives the scan panel's menus: it can create a freescan plate, switch between the
 * view, track, threshold and transverse submenus, and turn the threshold slider into colour arrays
 * on plateDisplay1. The handlers share panel state. CurrentTrack counts tracks from 1 while
 * plateDisplay1.SelectedTrack counts from 0. The _processing flag stops the radio-button handlers
 * from redrawing while another step holds it. thresholdMeasured, thresholdRaw and thresholdMFLi
 * keep the slider values between visits. Freescan setup registers a calibration, builds a 2000 by
 * 300 rectangular plate with one track along its centre line, pushes the scanner configuration and
 * then reapplies thresholding. A transverse scan pumps messages until a form callback clears
 * _waiting, then appends a track and runs the scan.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Floormap3D.Controls;
using Floormap3D.Forms;
using MilaBex.Controls;
using MilaBex.Controls.Universal;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using static MilaBex.SignalProcessing.FilterSandbox;

namespace Floormap3D.Panels
{
    public partial class PnlScan : UserControl
    {
        /// <summary>
        /// Builds the freescan plate from a calibration the caller already holds; any exception
        /// thrown on the way is swallowed and reported as a false return.
        /// </summary>
        public bool MakeNewFreescanPlate(FreescanCalibration freecal)
        {
            try
            {
                BtnExport.Enabled = false;
                // freeScanCal holds the older calibration type, so the supplied calibration is
                // converted before it is registered with the tank.
                freeScanCal = freecal.GetOldCal();
                // SearchCalibrationOrAdd returns an index into activeTank.Calibration; that same
                // index becomes the plate's AssociatedCalibrationIndex and the ConfigDetails
                // CalReference below.
                _mainFrm.activeTank.CurrentlySelectedCalibration = _mainFrm.pnlCalibrate.SearchCalibrationOrAdd(freeScanCal);
                // The plate is 2000 by 300 in size; its default track width is 300 when lRBFree300
                // is checked and 250 otherwise.
                _mainFrm.activePlate = new RectangularPlate
                {
                    Row = 99999,
                    PlateNum = 99999,
                    size = new Size(2000, 300),
                    Orientation = Plate.PlateOrientation.Longitudinal,
                    Reference = Plate.PlateReference.Centre,
                    AssociatedCalibrationIndex = _mainFrm.activeTank.CurrentlySelectedCalibration,
                    DefaultTrackWidth = lRBFree300.Checked ? 300 : 250
                };
                // The single track runs at y = 150, half the plate's 300 height, from x = 0 to x =
                // 2000, so it spans the whole length along the centre line.
                var track = new Track {Position = new PointF(0, 150), End = new PointF(2000, 150)};
                _mainFrm.activePlate.Tracks.Add(track);

                // The calibration details carry an empty file name and four peak rows of 1 to 8.
                _mainFrm.activePlate.Calibration = new ConfigDetails
                {
                    CalReference = _mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = "",
                    PeaksList = new List<int[]> {new[] {1, 2, 3, 4, 5, 6, 7, 8},
                        new[] {1, 2, 3, 4, 5, 6, 7, 8},
                        new[] {1, 2, 3, 4, 5, 6, 7, 8},
                        new[] {1, 2, 3, 4, 5, 6, 7, 8}}
                };

                BtnScan.Enabled = ShouldScanButtonBeEnabled();
                SetColourForPanel();
                plateDisplay1.ShowCrosshair = true;
                plateDisplay1.ShowDataBox = true;
                // The calibration thickness is cast to int, which truncates it: 6.8 becomes 6.
                plateDisplay1.SetPlate(_mainFrm.activePlate, (int)_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].Thickness);
                // If looking up the calibration index or setting the scanner config throws, the
                // catch falls back to the last calibration in the tank; with an empty list that
                // index is -1, the catch throws too, and the outer catch returns false.
                try
                {
                    _mainFrm.activeTank.CurrentlySelectedCalibration = _mainFrm.activePlate.AssociatedCalibrationIndex;
                    _mainFrm.Fm3Scanner.SetConfig(_mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
                }
                catch (Exception)
                {
                    _mainFrm.activeTank.CurrentlySelectedCalibration = _mainFrm.activeTank.Calibration.Count - 1;
                    _mainFrm.Fm3Scanner.SetConfig(_mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
                }

                plateDisplay1.ShowDefectData = true;
                // Track numbers start at 1, so this selects the plate's only track.
                CurrentTrack = 1;

                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Invalidate();
                MainForm.ColourMaps colour = GetColourMap();
                CtlThresholding.SetColorList(_mainFrm.ColourSettings[colour.ToString()]);
                // A negative argument makes ApplyThresholding reuse the stored thresholds rather
                // than read the slider.
                ApplyThresholding(-1);
                // Lets queued paint messages run so the new plate shows before the caller goes on.
                Application.DoEvents();
            }
            catch (Exception)
            {
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// Interactive overload: the user picks thickness, coating and scanner config in a dialog.
        /// It returns false only when the dialog is cancelled; it has no try block, so exceptions
        /// reach the caller.
        /// </summary>
        public bool MakeNewFreescanPlate()
        {
            // A fresh calibration must exist before the dialog opens, because scf_ThickCoatAcc
            // writes the chosen values into freeScanCal.
            freeScanCal = new MFLScannerCalibration();

            var newCal = new FrmSetCalibrationFile();
            newCal.GetFilenames(Path.Combine(MainForm.DataLocation2, "ConfigurationFiles"));
            // The handler is attached only while the dialog is shown and detached before Dispose,
            // so the disposed form keeps no reference to this panel.
            newCal.ThickCoatAcc += scf_ThickCoatAcc;
            newCal.TopMost = true;
            var result = newCal.ShowDialog();
            newCal.ThickCoatAcc -= scf_ThickCoatAcc;
            newCal.Dispose();
            if (result == DialogResult.Cancel)
            {
                return (false);
            }
            // The name comes from the values the dialog returned; for example, thickness 6 and
            // coating 0.5 give "Freescan-6-0.5".
            freeScanCal.Name = string.Format("Freescan-{0}-{1}", freeScanCal.Thickness, freeScanCal.Coating);
            // Creates four peak sets, each with fixed values that rise by 10 for every 20 % step
            // on both the top and bottom sides.
            freeScanCal.CalibrationPeaksList = new MFLCalibrationPeaks[4];
            for (int i = 0; i < freeScanCal.CalibrationPeaksList.Length; i++)
            {
                freeScanCal.CalibrationPeaksList[i] = new MFLCalibrationPeaks
                {
                    BottomPeak20Value = 10,
                    BottomPeak40Value = 20,
                    BottomPeak60Value = 30,
                    BottomPeak80Value = 40,
                    TopPeak20Value = 10,
                    TopPeak40Value = 20,
                    TopPeak60Value = 30,
                    TopPeak80Value = 40,
                };
            }

            _mainFrm.activeTank.CurrentlySelectedCalibration = _mainFrm.pnlCalibrate.SearchCalibrationOrAdd(freeScanCal);
            // Same 2000 by 300 plate as in the other overload, built through the constructor;
            // DefaultTrackWidth is not set here.
            _mainFrm.activePlate = new RectangularPlate(99999, 99999, 2000, 300,
                Plate.PlateOrientation.Longitudinal, Plate.PlateReference.Centre)
            {
                AssociatedCalibrationIndex = _mainFrm.activeTank.CurrentlySelectedCalibration
            };
            var track = new Track {Position = new PointF(0, 150), End = new PointF(2000, 150)};
            _mainFrm.activePlate.Tracks.Add(track);

            _mainFrm.activePlate.Calibration = new ConfigDetails
            {
                CalReference = _mainFrm.activeTank.CurrentlySelectedCalibration,
                CalFilename = "",
                PeaksList = new List<int[]> {new[] {1, 2, 3, 4, 5, 6, 7, 8},
                            new[] {1, 2, 3, 4, 5, 6, 7, 8},
                            new[] {1, 2, 3, 4, 5, 6, 7, 8},
                            new[] {1, 2, 3, 4, 5, 6, 7, 8}}
            };

            BtnScan.Enabled = ShouldScanButtonBeEnabled();
            SetColourForPanel();
            plateDisplay1.ShowCrosshair = true;
            plateDisplay1.ShowDataBox = true;
            plateDisplay1.SetPlate(_mainFrm.activePlate, (int)_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].Thickness);
            try
            {
                _mainFrm.activeTank.CurrentlySelectedCalibration = _mainFrm.activePlate.AssociatedCalibrationIndex;
                _mainFrm.Fm3Scanner.SetConfig(_mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
            }
            catch (Exception)
            {
                _mainFrm.activeTank.CurrentlySelectedCalibration = _mainFrm.activeTank.Calibration.Count - 1;
                _mainFrm.Fm3Scanner.SetConfig(_mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
            }

            plateDisplay1.ShowDefectData = true;
            CurrentTrack = 1;

            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
            var colour = GetColourMap();
            CtlThresholding.SetColorList(_mainFrm.ColourSettings[colour.ToString()]);
            ApplyThresholding(-1);

            return (true);
        }

        /// <summary>
        /// Receives the dialog's chosen thickness, coating and scanner config and stores them on
        /// the freescan calibration that is being built.
        /// </summary>
        private void scf_ThickCoatAcc(double thick, double coat, MFLConfig config)
        {
            freeScanCal.Thickness = thick;
            freeScanCal.Coating = coat;
            freeScanCal.ScannerConfiguration = config;
        }

        /// <summary>
        /// Leaves the scan panel for the new-plate panel; in freescan mode it does nothing.
        /// </summary>
        private void BtnNewPlateClick(object sender, EventArgs e)
        {
            if (FreescanMode)
            {
                return;
            }

            UpdateSerialNumber();

            // Takes the plate back from the display so the plate being checked and saved is the
            // one shown.
            _mainFrm.activePlate = plateDisplay1.GetPlate();
            var empty = _mainFrm.activePlate.IsEmpty();
            // Calibration is offered only when the plate holds no data, and only an empty plate is
            // saved here.
            _mainFrm.BtnCalibrate.Enabled = empty;

            if (empty)
            {
                SavePlate(true);
            }

            // Sets the scan display and all three reference displays to measured data with defect
            // markers hidden, so the new-plate panel opens in a known state.
            plateDisplay1.DataType = DisplayType.Measured;
            _mainFrm.pnlNewPlate.pltReferenceRectangle.DataType = DisplayType.Measured;
            _mainFrm.pnlNewPlate.pltReferenceAnnular.DataType = DisplayType.Measured;
            _mainFrm.pnlNewPlate.pltReferenceSketched.DataType = DisplayType.Measured;
            _mainFrm.pnlNewPlate.pltReferenceRectangle.ShowDefectData = false;
            _mainFrm.pnlNewPlate.pltReferenceAnnular.ShowDefectData = false;
            _mainFrm.pnlNewPlate.pltReferenceSketched.ShowDefectData = false;
            _mainFrm.pnlNewPlate.SetColourForPanel();
            _mainFrm.pnlNewPlate.InitialiseTheControl();

            _mainFrm.ShowControl(_mainFrm.pnlNewPlate);
        }

        /// <summary>
        /// Clears the track selection and switches to the small overview before showing the view
        /// submenu.
        /// </summary>
        private void BtnViewMenuClick(object sender, EventArgs e)
        {
            plateDisplay1.SelectedTrack = -1;
            plateDisplay1.MiniView = true;
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();

            switchController.SwitchMenu(tblLayViewMenu);
        }

        /// <summary>
        /// Searches the tracks in the plate for ones that have not been scanned yet
        /// The first logical track is highlighted and the number is shown
        /// If the current track has not been scanned yet, this track is highlighted
        /// If all tracks have been scanned then no track is highlighted
        /// </summary>
        private void FindNextLogicalTrack()
        {
            // The scan button is disabled first; both early returns below leave it disabled.
            BtnScan.Enabled = false;
            if (CurrentTrack < 1)
            {
                plateDisplay1.SelectedTrack = -1;
                return;
            }

            // CurrentTrack counts from 1 while Tracks is indexed from 0, so CurrentTrack - 1 is
            // the current track.
            if (_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count == 0)
            {
                plateDisplay1.SelectedTrack = CurrentTrack - 1;
            }
            else
            {
                // Picks the first track with no segments. For example, if tracks 1 and 2 are
                // scanned and 3 is not, SelectedTrack becomes 2 and CurrentTrack becomes 3. This
                // path returns without re-enabling the scan button.
                for (int i = 0; i < _mainFrm.activePlate.Tracks.Count; i++)
                {
                    if (_mainFrm.activePlate.Tracks[i].Segments.Count == 0)
                    {
                        plateDisplay1.SelectedTrack = i;
                        CurrentTrack = i + 1;
                        nlrSelectTrack.Value = CurrentTrack;
                        return;
                    }
                }

                plateDisplay1.SelectedTrack = -1;
            }

            // Reached only when the current track is unscanned or when every track is scanned.
            BtnScan.Enabled = ShouldScanButtonBeEnabled();
        }

        /// <summary>
        /// Returns from any submenu to the main scan view, reselecting the next unscanned track and
        /// resetting the display.
        /// </summary>
        private void BtnBackClick(object sender, EventArgs e)
        {
            Control control = sender as Control;
            FindNextLogicalTrack();
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.MiniView = false;
            plateDisplay1.AddProveUp = false;
            plateDisplay1.SelectedProveUp = -1;
            // Stops the display from sending drawn boxes to the prove-up handler once the submenu
            // is left.
            plateDisplay1.DrawnBox -= ProcessProveUpBox;
            plateDisplay1.AutoZoom();

            // The handler is called directly as well, because setting Checked on a radio button
            // that is already checked does not raise CheckedChanged.
            if (!FreescanMode)
            {
                rBBoth.Checked = true;
                RBBothCheckedChanged(null, null);
            }
            else
            {
                rbMFL_RAW.Checked = true;
                RbMflRawCheckedChanged(null, null);
            }
            // The submenu is closed only when a control sent the event; a null sender leaves the
            // current menu in place.
            if (control != null)
            {
                switchController.SwitchMenu(null);
            }
            if (!FreescanMode)
            {
                ResetColors();
            }
            Button btn = sender as Button;
            // BtnBackTrack runs the track search a second time after the display reset.
            if (BtnBackTrack.Equals(btn))
            {
                FindNextLogicalTrack();
            }
            RefreshScreenData();
        }

        /// <summary>
        /// Restores the default thresholds: 20 % for measured data and 0 for raw data.
        /// </summary>
        private void ResetColors()
        {
            thresholdMeasured = 20;
            thresholdRaw = 0;
            ApplyThresholding(-1);
        }

        /// <summary>
        /// Syncs the track and scan selectors, the display selection, the resume button and the
        /// information box with CurrentTrack and CurrentScanSegment.
        /// </summary>
        private void RefreshScreenData()
        {
            _processing = true;
            if (_mainFrm.activePlate == null)
            {
                return;
            }
            BtnScan.Enabled = ShouldScanButtonBeEnabled();

            {
                // A value of -1 means no track is selected, which happens after a transverse scan
                // when every track is scanned; it falls back to track 1.
                if (CurrentTrack == -1)
                {
                    CurrentTrack = 1;
                }
                if (_mainFrm.activePlate.Tracks.Count == 0)
                {
                    return;
                }


                // Resume is allowed only when the track already has segments, its direction has no
                // Y component (so it runs along X), and scanning is enabled overall.
                btnResume.Enabled = ((_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 0) &&
                                     (Math.Abs(_mainFrm.activePlate.Tracks[CurrentTrack - 1].GetDirection().Y) <= float.Epsilon) &&
                                     MainForm.ScanButtonActive);
            }

            // The selectors show numbers from 1 while the display takes indexes from 0, hence the
            // subtraction.
            nlrSelectTrack.Value = CurrentTrack;
            nlrSelectScan.Value = CurrentScanSegment;
            plateDisplay1.SelectedTrack = CurrentTrack - 1;
            plateDisplay1.SelectedTrackSegment = CurrentScanSegment - 1;

            // The information box receives a one-entry list holding the plate name, marked not
            // valid.
            List<PlateInformation> plateList = new List<PlateInformation>();
            PlateInformation pltData = new PlateInformation
            {
                Plate = plateDisplay1.GetPlate().Name,
                Valid = false
            };
            plateList.Add(pltData);
            ShowInformation(plateList);

            _processing = false;
            // In MFLi3000 mode the image is not rebuilt and zoomed here; the display is only
            // invalidated.
            if (MainForm.Mode != MainForm.ProgramMode.MFLi3000)
            {
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.AutoZoom();
            }
            plateDisplay1.Invalidate();
        }

        /// <summary>
        /// Opens the track submenu and sets the track and scan selector ranges from the active
        /// plate.
        /// </summary>
        private void BtnPlateMenuClick(object sender, EventArgs e)
        {
            switchController.SwitchMenu(tblLayTrackMenu);
            _processing = true;

            TrackScanSelectionButtonEnabler();
            // With a valid current track, the scan selector's maximum becomes that track's segment
            // count.
            if (CurrentTrack > 0 && CurrentTrack <= _mainFrm.activePlate.Tracks.Count)
            {
                nlrSelectTrack.Max = _mainFrm.activePlate.Tracks.Count;
                nlrSelectTrack.Value = CurrentTrack;

                btnResume.Enabled = ((_mainFrm.activePlate.Tracks[CurrentTrack - 1].Resumable) && MainForm.ScanButtonActive);

                nlrSelectTrack.Max = _mainFrm.activePlate.Tracks.Count;
                nlrSelectScan.Max = _mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count;

                plateDisplay1.SelectedTrack = CurrentTrack - 1;
                plateDisplay1.SelectedTrackSegment = 1;
            }
            else
            {
                // Otherwise it falls back to the first track, so this path expects the plate to
                // have at least one track.
                nlrSelectTrack.Value = 1;
                plateDisplay1.SelectedTrack = 0;
                nlrSelectTrack.Max = _mainFrm.activePlate.Tracks.Count;
                nlrSelectScan.Max = _mainFrm.activePlate.Tracks[0].Segments.Count;
            }

            TrackScanSelectionButtonEnabler();
            RefreshScreenData();
            _processing = false;
        }

        /// <summary>
        /// Detaching from both threshold sources stops later slider changes from repainting while
        /// the threshold menu is closed.
        /// </summary>
        private void BtnBackThresholdClick(object sender, EventArgs e)
        {
            Control control = sender as Control;
            switchController.SwitchMenu(null);
            CtlThresholding.UpdatePercentage -= ApplyThresholding;
            thresholdButtons1.UpdatePercentage -= ApplyThresholding;
            if (_mainFrm.activePlate != null)
            {
                BtnScan.Enabled = ShouldScanButtonBeEnabled();
            }
            List<PlateInformation> plateList = new List<PlateInformation>();
            PlateInformation pltData = new PlateInformation
            {
                Plate = plateDisplay1.GetPlate().Name,
                Valid = false
            };
            plateList.Add(pltData);
            ShowInformation(plateList);
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
        }

        /// <summary>
        /// Sets up the threshold slider for the current colour map and opens the threshold submenu.
        /// </summary>
        private void BtnThresholdClick(object sender, EventArgs e)
        {
            Control control = sender as Control;
            plateDisplay1.SelectedTrack = -1;
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();

            MainForm.ColourMaps mapType = GetColourMap();
            // Calibrated maps use a 0 to 100 percentage scale in steps of 10; raw maps use a 0 to
            // 256 scale in steps of 4.
            if (mapType == MainForm.ColourMaps.Calibrated)
            {
                CtlThresholding.Maximum = 100;
                CtlThresholding.Value = thresholdMeasured;
                CtlThresholding.ScaleSteps = 10;
                CtlThresholding.DrawValue = true;
                CtlThresholding.DrawThreshold = false;
            }
            else
            {
                CtlThresholding.DrawThreshold = false;
                CtlThresholding.Maximum = 256;
                CtlThresholding.Value = thresholdRaw;
                CtlThresholding.ScaleSteps = 4;
                CtlThresholding.DrawValue = false;
            }
            // In MFLi3000 raw mode the slider shows the MFLi threshold and marks the calibration's
            // MFLi threshold as the previous value.
            if (MainForm.Mode == MainForm.ProgramMode.MFLi3000)
            {
                if (rbMFL_RAW.Checked)
                {
                    CtlThresholding.PreviousValue = _mainFrm.pnlCalibrate.Freecal.MFLiThreshold;
                    CtlThresholding.Value = thresholdMFLi;
                    CtlThresholding.DrawBar = true;
                    CtlThresholding.DrawValue = true;
                }
                else
                {
                    CtlThresholding.PreviousValue = null;
                    CtlThresholding.DrawValue = false;
                }
            }
            CtlThresholding.SetColorList(_mainFrm.ColourSettings[mapType.ToString()]);

            // The handlers are attached after the control is initialised and are removed again in
            // BtnBackThresholdClick.
            switchController.SwitchMenu(tblLayThreshold);
            CtlThresholding.InitialiseControl();
            CtlThresholding.UpdatePercentage += ApplyThresholding;
            thresholdButtons1.UpdatePercentage += ApplyThresholding;
        }

        /// <summary>
        /// Selects a rectangle to scan as the transverse track
        /// </summary>
        private void BtnTransverseClick(object sender, EventArgs e)
        {
            var frmMsg = new FrmMessageBox();
            if (!_mainFrm.activePlate.IsTransverseSupported())
            {
                frmMsg.Show(Floormap3D.Properties.Resources.PnlScan_BtnTransverse_Click_No_Transverse_Track_supported, Floormap3D.Properties.Resources.PnlScan_BtnTransverse_Click_Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            plateDisplay1.SelectedTrack = -1;
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();

            var minTransversePosition = new TextBox();
            minTransversePosition.Text = _mainFrm.activePlate.GetMinTransversePos().ToString();
            // The panel stays disabled while the transverse form is open; both exit paths below
            // enable it again.
            Enabled = false;

            var frm = new FrmTransverse(_mainFrm.activePlate);
            frm.TransverseFeedback += GetTransverseFeedback;
            frm.WeCancelled += CancelTransverseFeedback;
            _waiting = true;
            _cancelled = false;
            frm.Show();
            // Pumps messages until one of the two callbacks clears _waiting, so this call blocks
            // while the modeless form stays responsive.
            do
            {
                Application.DoEvents();
            } while (_waiting);
            frm.TransverseFeedback -= GetTransverseFeedback;
            frm.WeCancelled -= CancelTransverseFeedback;
            if (_cancelled)
            {
                Enabled = true;
                if (CurrentTrack < 1)
                {
                    CurrentTrack = 1;
                }


                // On cancel it moves to the next track when the current one is scanned and is not
                // the last.
                if ((_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 0) && (CurrentTrack != _mainFrm.activePlate.Tracks.Count))
                {
                    CurrentTrack++;
                }
                FindNextLogicalTrack();
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Refresh();
                RefreshScreenData();
                return;
            }

            // The new track uses the endpoints the form returned and the plate's default width; it
            // is appended, so its number equals the track count.
            var track = new Track {Position = _transverseFrom, End = _transverseTo, Width = _mainFrm.activePlate.DefaultTrackWidth};
            _mainFrm.activePlate.Tracks.Add(track);

            CurrentTrack = _mainFrm.activePlate.Tracks.Count;

            // The flag is set only while RunScanRoutine runs this transverse track.
            _doingATransverse = true;
            RunScanRoutine(_resume);
            _doingATransverse = false;
            BtnScan.Enabled = ShouldScanButtonBeEnabled();
            // Resets to the first unscanned track; if every track is scanned, CurrentTrack stays
            // -1 and RefreshScreenData later turns it into 1.
            CurrentTrack = -1;
            plateDisplay1.SelectedTrack = -1;
            for (int i = 0; i < _mainFrm.activePlate.Tracks.Count; i++)
            {
                if (_mainFrm.activePlate.Tracks[i].Segments.Count == 0)
                {
                    CurrentTrack = i + 1;
                    plateDisplay1.SelectedTrack = i;
                    break;
                }
            }

            // The plate is marked as modified only when auto-save is off.
            if (_mainFrm.InspectionStat.AutoSaveEnabled == false)
            {
                _mainFrm.activePlate.Modified = true;
            }
            List<PlateInformation> plateList = new List<PlateInformation>();
            PlateInformation pltData = new PlateInformation
            {
                Plate = plateDisplay1.GetPlate().Name,
                Valid = false
            };
            plateList.Add(pltData);
            ShowInformation(plateList);

            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
            RefreshScreenData();

            Enabled = true;
        }

        /// <summary>
        /// Called when the transverse form is cancelled; it ends the wait loop with the cancel flag
        /// set.
        /// </summary>
        private void CancelTransverseFeedback()
        {
            _cancelled = true;
            _waiting = false;
        }

        /// <summary>
        /// Stores the chosen transverse endpoints and ends the wait loop in BtnTransverseClick.
        /// </summary>
        private void GetTransverseFeedback(PointF fromPosition, PointF toPosition)
        {
            _transverseFrom = fromPosition;
            _transverseTo = toPosition;
            _waiting = false;
        }

        /// <summary>
        /// A percentage of 0 or more means the slider changed and its value is stored; a negative
        /// one reapplies the stored thresholds. The colour or grey array is then rebuilt from the
        /// selected calibration.
        /// </summary>
        private void ApplyThresholding(int percentage)
        {
            if (!FreescanMode)
            {
                if (percentage >= 0)
                {
                    // Raw data is shown when none of the Both, Top or Bottom buttons is checked,
                    // so the slider value goes to thresholdRaw.
                    var showingRaw = (!(rBBoth.Checked || rBTop.Checked || rBBottom.Checked));
                    if (showingRaw)
                    {
                        thresholdRaw = CtlThresholding.Value;
                    }
                    else
                    {
                        thresholdMeasured = CtlThresholding.Value;
                    }
                }
            }
            else
            {
                var thr = 0;
                if (percentage < 0)
                {
                    thr = thresholdMFLi;
                }
                else
                {
                    thr = CtlThresholding.Value;
                }
                // Only the MFL raw view uses the freescan threshold; STARS raw and MFL shaded
                // views force it to 0 and lock the slider, while thresholdMFLi keeps its old
                // value.
                if (!(rbSTARS_RAW.Checked || rbMFLshaded.Checked))
                {
                    plateDisplay1.FreescanThreshold = thr;
                    thresholdRaw = thr;
                    thresholdMFLi = thr;
                    CtlThresholding.Enabled = true;
                }
                else
                {
                    plateDisplay1.FreescanThreshold = 0;
                    thresholdRaw = 0;
                    CtlThresholding.Enabled = false;
                }
            }

            MainForm.ColourMaps map = GetColourMap();
            // With no calibration selected there is nothing to build colours from, so the display
            // keeps its current arrays.
            if (_mainFrm.activeTank.CurrentlySelectedCalibration < 0)
            {
                return;
            }
            if (map == MainForm.ColourMaps.Calibrated)
            {
                // The measured threshold is a percentage, so 20 becomes 0.2.
                plateDisplay1.SetColourArray(_mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].GenerateColourScheme(_mainFrm.ColourSettings[map.ToString()], thresholdMeasured / 100f));
            }
            else
            {
                // The raw threshold is scaled against 256, so 64 becomes 0.25.
                plateDisplay1.SetGreyArray(_mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].GenerateRawColourScheme(_mainFrm.ColourSettings[map.ToString()], thresholdRaw / 256f));
            }
            plateDisplay1.SuspiciousLineThreshold = thresholdButtons1.Value;
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
        }

        /// <summary>
        /// Sets which filtered side the display shows and forces the image to be rebuilt.
        /// </summary>
        private void ApplyTopBottomBoth(FilteredSet setType)
        {
            plateDisplay1.TopBottomBoth = setType;
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
        }

        /// <summary>
        /// CheckedChanged also fires when the button is cleared; that event is ignored, and only
        /// the newly checked button acts.
        /// </summary>
        private void RBBothCheckedChanged(object sender, EventArgs e)
        {
            if (!rBBoth.Checked)
            {
                return;
            }
            EnableThreshold();
            ApplyThresholding(-1);
            // Thresholding is always reapplied, but the display switch is skipped while another
            // step holds _processing.
            if (!_processing && rBBoth.Checked)
            {
                _processing = true;

                plateDisplay1.GreyScale = false;
                plateDisplay1.DataType = DisplayType.Measured;
                ApplyTopBottomBoth(FilteredSet.TOPBOTTOM);

                _processing = false;
            }
        }

        private void EnableThreshold()
        {
            BtnThreshold.Enabled = true;
        }

        /// <summary>
        /// Shows only the top-side data, in colour.
        /// </summary>
        private void RbTopCheckedChanged(object sender, EventArgs e)
        {
            if (!rBTop.Checked)
            {
                return;
            }

            EnableThreshold();
            ApplyThresholding(-1);
            if (!_processing && rBTop.Checked)
            {
                _processing = true;

                plateDisplay1.GreyScale = false;
                ApplyTopBottomBoth(FilteredSet.TOP);
                plateDisplay1.DataType = DisplayType.Top;
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Invalidate();

                _processing = false;
            }
        }

        /// <summary>
        /// Shows only the bottom-side data, in colour.
        /// </summary>
        private void RBBottomCheckedChanged(object sender, EventArgs e)
        {
            if (!rBBottom.Checked)
            {
                return;
            }

            EnableThreshold();
            ApplyThresholding(-1);
            if (!_processing && rBBottom.Checked)
            {
                _processing = true;

                plateDisplay1.GreyScale = false;
                plateDisplay1.DataType = DisplayType.Bottom;
                ApplyTopBottomBoth(FilteredSet.BOTTOM);
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Invalidate();

                _processing = false;
            }
        }

        /// <summary>
        /// Scans the track chosen in the selector; it resumes when that track already has segments
        /// and starts fresh when it has none.
        /// </summary>
        private void LbResumeClick(object sender, EventArgs e)
        {
            CurrentTrack = nlrSelectTrack.Value;
            RunScanRoutine(_mainFrm.activePlate.Tracks[CurrentTrack - 1].Segments.Count > 0);
            // After the scan the selectors are moved to a valid track and scan before the display
            // and information box are refreshed.
            SwitchSelectersToValidTrackAndScan(false);
            plateDisplay1.SelectedTrack = CurrentTrack - 1;
            List<PlateInformation> plateList = new List<PlateInformation>();
            PlateInformation pltData = new PlateInformation
            {
                Plate = plateDisplay1.GetPlate().Name,
                Valid = false
            };
            plateList.Add(pltData);
            ShowInformation(plateList);
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
            RefreshScreenData();
        }
    }
}
