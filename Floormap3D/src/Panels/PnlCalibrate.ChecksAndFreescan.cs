/*
 * Checks calibration plate peaks, restores a tank's saved calibration and runs free-scan
 * calibrations, writing the results to disk. CheckCalibrationSuccess fits a least-squares line
 * through the four top peaks of each data set. Every peak must lie within a fixed band around that
 * line, and peak positions, ratios and spacing must also pass range checks.
 * DrawExistingCalibration restores the tank's selected calibration into the controls and scan
 * image. In MFLi3000 mode, DoFreescanCalibration loads a configuration, runs a live scan whose
 * ScanReceived handler reprocesses data into Freecal, and then points the export button at
 * BtnExportCurveSave_Click, which names and stores the calibration and saves the graph metafiles.
 * The fields _cal, oldCal and Freecal carry the calibration between these steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Windows.Forms;
using Floormap3D.Forms;
using Floormap3D.Properties;
using MilaBex;
using MilaBex.Controls;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using ZedGraph;
using Floormap3D;
using MilaBex.Controls.Universal;
using MilaBex.Devices;
using Point = System.Drawing.Point;

namespace Floormap3D.Panels
{
    public partial class PnlCalibrate : UserControl
    {
        /// <summary>
        /// Returns false at the first top peak value outside 0 to 255 inclusive, so a 40-point
        /// value of 256 fails while 255 passes.
        /// </summary>
        private bool AreTopPeaksValid(MFLCalibrationPeaks peaks)
        {
            if (peaks.TopPeak20Value > 255 || peaks.TopPeak20Value < 0) return false;
            if (peaks.TopPeak40Value > 255 || peaks.TopPeak40Value < 0) return false;
            if (peaks.TopPeak60Value > 255 || peaks.TopPeak60Value < 0) return false;
            if (peaks.TopPeak80Value > 255 || peaks.TopPeak80Value < 0) return false;
            return true;
        }

        /// <summary>
        /// Applies the same 0 to 255 inclusive range test as AreTopPeaksValid to the four bottom
        /// peak values.
        /// </summary>
        private bool AreBottomPeaksValid(MFLCalibrationPeaks peaks)
        {
            if (peaks.BottomPeak20Value > 255 || peaks.BottomPeak20Value < 0) return false;
            if (peaks.BottomPeak40Value > 255 || peaks.BottomPeak40Value < 0) return false;
            if (peaks.BottomPeak60Value > 255 || peaks.BottomPeak60Value < 0) return false;
            if (peaks.BottomPeak80Value > 255 || peaks.BottomPeak80Value < 0) return false;
            return true;
        }

        /// <summary>
        /// Scanline event handler that moves the progress bar, marshalling the update onto the
        /// bar's thread through Invoke.
        /// </summary>
        private void UpdateProgress(object sender, EventArgs eventArgs)
        {
            // The direct cast sits outside the try, so an event carrying other argument types
            // throws here instead of being caught below.
            var args = (ScanlineReceivedArgs) eventArgs;

            // Any exception from Invoke or the bar is caught and ignored, so a failed update
            // leaves the progress unchanged.
            try
            {
                if (args.Line < 100000 && args.Line > -1)
                {
                    _progressBar.Invoke((MethodInvoker)(() => { _progressBar.UpdateProgressBar((int)(args.Line * mainFrm.EncoderRatio)); }));
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// CalibrationPeaksList is indexed up to 3, so it must hold at least four entries. Worked
        /// ratio rule: with an 80-point value of 200, the 40-point value must be at least 60 and
        /// the 60-point value at most 200.
        /// </summary>
        private bool CheckCalibrationSuccess(MFLScannerCalibration cal)
        {
            // Only the line-fit band test runs here (full is false); results combine with &=, so
            // both sets are always evaluated.
            bool passed = CheckDataSet(cal, 2, false);
            passed &= CheckDataSet(cal, 1, false);

            // 40% must reach 30% of 80%, and 60% must not exceed 80%
            if (cal.CalibrationPeaksList[3].TopPeak40Value < cal.CalibrationPeaksList[3].TopPeak80Value * 0.3f || cal.CalibrationPeaksList[3].TopPeak60Value > cal.CalibrationPeaksList[3].TopPeak80Value)
            {
                // Only records the failure; the position and spacing checks below still run and
                // may return early.
                passed = false;
            }

            // a check to see if 80% is valid
            if (!Check80PercentOk(cal.CalibrationPeaksList[1].TopPeak80Position))
            {
                // Fails when the 80-point position of set 1 lies outside the 153 to 242 range
                // accepted by Check80PercentOk; sets 2 and 3 get the same test below.
                return false;
            }

            if (!Check80PercentOk(cal.CalibrationPeaksList[2].TopPeak80Position))
            {
                return false;
            }

            if (!Check80PercentOk(cal.CalibrationPeaksList[3].TopPeak80Position))
            {
                return false;
            }

            //Check windows

            if (!WindowCheck(cal.CalibrationPeaksList[1], 1)) return false;

            // With integer division, window 1 gives a minimum gap of 0 and windows 2 and 3 give a
            // minimum of 1, so these calls require neighbouring peak positions to differ by at
            // least 1.
            if (!WindowCheck(cal.CalibrationPeaksList[1], 2)) return false;

            if (!WindowCheck(cal.CalibrationPeaksList[1], 3)) return false;

            if (!WindowCheck(cal.CalibrationPeaksList[2], 1)) return false;

            if (!WindowCheck(cal.CalibrationPeaksList[2], 2)) return false;

            if (!WindowCheck(cal.CalibrationPeaksList[2], 3)) return false;

            if (!WindowCheck(cal.CalibrationPeaksList[3], 1)) return false;

            if (!WindowCheck(cal.CalibrationPeaksList[3], 2)) return false;
           
            if (!WindowCheck(cal.CalibrationPeaksList[3], 3)) return false;

            // Reaching here means every position and spacing check passed; the result still
            // depends on the fit and ratio checks gathered in passed.
            return passed;
        }

        /// <summary>
        /// Restores the tank's selected calibration into the panel. A calibration that is missing,
        /// cannot be found or has no filtered top scan leaves the panel untouched.
        /// </summary>
        public void DrawExistingCalibration()
        {
            MFLScannerCalibration cal;

            if (mainFrm.activeTank.Calibration != null && mainFrm.activeTank.CurrentlySelectedCalibration != -1)
            {
                try
                {
                    // An out-of-range selected index throws in the list indexer and is caught
                    // below, leaving cal null; an empty list also yields null.
                    cal = mainFrm.activeTank.Calibration.Count > 0 ? mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration] : null;
                }
                catch (Exception)
                {
                    cal = null;
                }
            }
            else
            {
                cal = null;
            }

            if (cal != null)
            {
                // A calibration without a top filtered scan cannot be drawn, so it is treated as
                // absent.
                if (cal.TopFilteredScan == null)
                {
                    cal = null;
                }
            }

            if (cal != null)
            {
                // Colour and grey-scale arrays come from the current colour settings keyed by map
                // name, so a stored calibration is shown with the present colour maps.
                cal.SetColourArray(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
                cal.SetGreyScaleArray(mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()]);

                if (mainFrm.activeTank.Calibration != null)
                {
                    mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration] = cal;
                    mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].SetColourArray(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
                    mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].SetGreyScaleArray(mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()]);
                }

                // oldCal is the field the calibration routines read and overwrite as the previous
                // calibration.
                oldCal = cal;
                UpdateControlsFromCalibration(cal);

                UpdateReferenceCal(cal);
                // A usable calibration enables scanning, hides the main form's calibrate button
                // and unlocks gain testing.
                mainFrm.BtnScan.Enabled = true;

                mainFrm.BtnCalibrate.Visible = false;
                tpGainTesting.Enabled = true;

                // draw any scans
                pbScanImage.Image = GenerateScanImage(cal, pbScanImage.Width, pbScanImage.Height);
            }
        }

        private void GetDataSetGradient(MFLScannerCalibration cal, int dataSet, out Point start, out Point end, out Point lowerStart, out Point lowerEnd, out Point upperStart, out Point upperEnd)
        {
            var offset = 25.6;

            double[] xVal =
            {
                cal.CalibrationPeaksList[dataSet].TopPeak20Position,
                cal.CalibrationPeaksList[dataSet].TopPeak40Position,
                cal.CalibrationPeaksList[dataSet].TopPeak60Position,
                cal.CalibrationPeaksList[dataSet].TopPeak80Position
            };

            double[] yVal =
            {
                cal.CalibrationPeaksList[dataSet].TopPeak20Value,
                cal.CalibrationPeaksList[dataSet].TopPeak40Value,
                cal.CalibrationPeaksList[dataSet].TopPeak60Value,
                cal.CalibrationPeaksList[dataSet].TopPeak80Value
            };

            // Σxy, Σx², Σx and Σy feed slope = (Σxy − ΣxΣy/n) / (Σx² − (Σx)²/n) with n = 4; the
            // intercept then makes the line pass through the mean point.
            var xy = xVal.Select((t, i) => t * yVal[i]).Sum();
            var xSquared = xVal.Sum(t => t * t);
            var xSummed = xVal.Sum();
            var ySummed = yVal.Sum();

            var upper = (xy - (((xSummed * ySummed) / xVal.Length)));
            var lower = (xSquared - ((Math.Pow(xSummed, 2)) / xVal.Length));

            // When all four positions are equal, lower is zero and the slope is not finite.
            var slope = upper / lower;
            var intercept = yVal.Average() - (slope * xVal.Average());

            // The int casts truncate toward zero instead of rounding, so band edges can shift by
            // up to one unit.
            start = new Point(cal.CalibrationPeaksList[dataSet].TopPeak20Position, (int)((cal.CalibrationPeaksList[dataSet].TopPeak20Position * slope) + intercept));
            end = new Point(cal.CalibrationPeaksList[dataSet].TopPeak80Position, (int)((cal.CalibrationPeaksList[dataSet].TopPeak80Position * slope) + intercept));
            upperStart = new Point(cal.CalibrationPeaksList[dataSet].TopPeak20Position, (int)((cal.CalibrationPeaksList[dataSet].TopPeak20Position * slope) + intercept + offset));
            upperEnd = new Point(cal.CalibrationPeaksList[dataSet].TopPeak80Position, (int)((cal.CalibrationPeaksList[dataSet].TopPeak80Position * slope) + intercept + offset));
            lowerStart = new Point(cal.CalibrationPeaksList[dataSet].TopPeak20Position, (int)((cal.CalibrationPeaksList[dataSet].TopPeak20Position * slope) + intercept - offset));
            lowerEnd = new Point(cal.CalibrationPeaksList[dataSet].TopPeak80Position, (int)((cal.CalibrationPeaksList[dataSet].TopPeak80Position * slope) + intercept - offset));
        }

        /// <summary>
        /// Returns true only when each of the four top peaks passes AboveLowerLine against the
        /// lower band and BelowUpperLine against the upper band, stopping at the first failure.
        /// When full is set, it also checks the 80-point value range and peak spacing using
        /// windowSizing.
        /// </summary>
        private bool CheckDataSet(MFLScannerCalibration cal, int dataSet, bool full)
        {
            Point start;
            Point end;
            Point lowerStart;
            Point lowerEnd;
            Point upperStart;
            Point upperEnd;

            GetDataSetGradient(cal, dataSet, out start, out end, out lowerStart, out lowerEnd, out upperStart, out upperEnd);

            if (!AboveLowerLine(lowerStart, lowerEnd, new Point(cal.CalibrationPeaksList[dataSet].TopPeak20Position, cal.CalibrationPeaksList[dataSet].TopPeak20Value)))
            {
                return false;
            }

            if (!AboveLowerLine(lowerStart, lowerEnd, new Point(cal.CalibrationPeaksList[dataSet].TopPeak40Position, cal.CalibrationPeaksList[dataSet].TopPeak40Value)))
            {
                return false;
            }

            if (!AboveLowerLine(lowerStart, lowerEnd, new Point(cal.CalibrationPeaksList[dataSet].TopPeak60Position, cal.CalibrationPeaksList[dataSet].TopPeak60Value)))
            {
                return false;
            }

            if (!AboveLowerLine(lowerStart, lowerEnd, new Point(cal.CalibrationPeaksList[dataSet].TopPeak80Position, cal.CalibrationPeaksList[dataSet].TopPeak80Value)))
            {
                return false;
            }


            if (!BelowUpperLine(upperStart, upperEnd, new Point(cal.CalibrationPeaksList[dataSet].TopPeak20Position, cal.CalibrationPeaksList[dataSet].TopPeak20Value)))
            {
                return false;
            }

            if (!BelowUpperLine(upperStart, upperEnd, new Point(cal.CalibrationPeaksList[dataSet].TopPeak40Position, cal.CalibrationPeaksList[dataSet].TopPeak40Value)))
            {
                return false;
            }

            if (!BelowUpperLine(upperStart, upperEnd, new Point(cal.CalibrationPeaksList[dataSet].TopPeak60Position, cal.CalibrationPeaksList[dataSet].TopPeak60Value)))
            {
                return false;
            }

            if (!BelowUpperLine(upperStart, upperEnd, new Point(cal.CalibrationPeaksList[dataSet].TopPeak80Position, cal.CalibrationPeaksList[dataSet].TopPeak80Value)))
            {
                return false;
            }


            // These extra checks run only in full mode; CheckCalibrationSuccess calls with full
            // false and makes its own range and spacing calls.
            if (full)
            {
                // check 80%
                if (!Check80PercentOk(cal.CalibrationPeaksList[dataSet].TopPeak80Value))
                {
                    return false;
                }

                // check windows
                if (!WindowCheck(cal.CalibrationPeaksList[dataSet], windowSizing)) return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts 153 to 242 inclusive: 242 and 153 pass, 243 and 152 fail.
        /// </summary>
        private bool Check80PercentOk(int peak80Value)
        {
            if (peak80Value > 242)
            {
                return false;
            }

            if (peak80Value < 153)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fails when any neighbouring pair of top peak positions (20–40, 40–60, 60–80) is closer
        /// than window/2 using integer division. With window 10, positions 10, 14, 30, 40 fail
        /// because 14 − 10 = 4 is less than 5.
        /// </summary>
        private bool WindowCheck(MFLCalibrationPeaks peaks, int window)
        {
            if (Math.Abs(peaks.TopPeak20Position - peaks.TopPeak40Position) < window/2) return false;
            if (Math.Abs(peaks.TopPeak40Position - peaks.TopPeak60Position) < window/2) return false;
            if (Math.Abs(peaks.TopPeak60Position - peaks.TopPeak80Position) < window/2) return false;

            return true;
        }
        
        /// <summary>
        /// int.Parse throws FormatException on non-numeric text, and the value is written into
        /// _cal, which must already exist.
        /// </summary>
        private void SetThickness(string val)
        {
            _cal.Thickness = int.Parse(val);
        }

        private void SetCoating(string val)
        {
            _cal.Coating = int.Parse(val);
        }

        private void SetCalName(string val)
        {
            _cal.Name = val;
        }

        /// <summary>
        /// A null buffer is ignored and leaves _waiting unchanged; otherwise the data goes into
        /// _cal with the flag set to true and _waiting is cleared. SetForwardData2 and
        /// SetReverseData pass false instead.
        /// </summary>
        private void SetForwardData(byte[] raw)
        {
            if (raw == null)
            {
                return;
            }

            _cal.AddScanData(raw, true);
            _waiting = false;
        }

        private void SetForwardData2(byte[] raw)
        {
            if (raw == null)
            {
                return;
            }

            _cal.AddScanData(raw, false);
            _waiting = false;
        }

        private void SetReverseData(byte[] raw)
        {
            if (raw == null)
            {
                return;
            }

            _cal.AddScanData(raw, false);
            _waiting = false;
        }

        /// <summary>
        /// Shows a modal progress window with the given title and blocks until it closes.
        /// </summary>
        private void ScanPlate(string Title)
        {     
            FrmScanProgress prog = new FrmScanProgress();
            prog.Text = Title;
            prog.ShowDialog(); 
        }

        private void DummyProgress(string Title)
        {
            FrmScanProgress prog = new FrmScanProgress();
            prog.Text = Title;
            prog.ShowDialog();    
        }

        /// <summary>
        /// Refuses unless the scanner is idle or in error, and sends MFLi3000 mode to the free-scan
        /// path. Otherwise it disables the panel around DoOtherCalibration (the
        /// guided scans, naming, peak check and save) and then copies the resulting
        /// gains into the gain boxes.
        /// </summary>
        private void BtnCalibrate_Click(object sender, EventArgs e)
        {
            if (mainFrm.Fm3Scanner.GetState() != ScannerBase.State.Idle && mainFrm.Fm3Scanner.GetState() != ScannerBase.State.Error)
            {
                MessageBox.Show(Resources.PnlCalibrate_BtnCalibrate_Click_Scanner_not_available___Please_connect_power_scanner_and_try_again, "Scanner Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (MainForm.Mode == MainForm.ProgramMode.MFLi3000)
            {
                DoFreescanCalibration();

                return;
            }

            BtnClose.Enabled = false;
            BtnLoadCalibration.Enabled = false;
            // Disabling the whole panel while DoOtherCalibration runs blocks further input until it
            // returns.
            Enabled = false;
            BtnSaveCalibration.Enabled = true;            
            DoOtherCalibration();

            Enabled = true;

            if (_cal != null)
            {
                // Gain indices 0 to 3 fill the Z, X, Y and U boxes in that order.
                tbZGain.Text = _cal.ScannerConfiguration.Gain[0].ToString();
                tbXGain.Text = _cal.ScannerConfiguration.Gain[1].ToString();
                tbYGain.Text = _cal.ScannerConfiguration.Gain[2].ToString();
                tbUGain.Text = _cal.ScannerConfiguration.Gain[3].ToString();
            }

            BtnClose.Enabled = true;
            BtnLoadCalibration.Enabled = true;
            mainFrm.pnlCalibrate.Enabled = true;
        }

        /// <summary>
        /// Chooses a configuration file, builds a fresh FreescanCalibration from it and runs a live
        /// scan that fills it through scanLive_ScanReceived. It then converts the result into _cal
        /// and switches the export button into save mode. Cancelling the live scan puts the
        /// previous _cal and Freecal back.
        /// </summary>
        private void DoFreescanCalibration()
        {
            // The previous _cal and Freecal are kept so a cancelled live scan can restore them.
            oldCal = _cal;
            FreescanCalibration oldFree = Freecal;
            FrmSetCalibrationFile setCalForm = new FrmSetCalibrationFile();
            setCalForm.GetFilenames(Path.Combine(MainForm.DataLocation2, "ConfigurationFiles"));
            var didAbort = setCalForm.ShowDialog();

            if (didAbort == DialogResult.Cancel)
            {
                setCalForm.Dispose();
                // we never bothered to get started
                oldFree = null;
                oldCal = null;
                return;
            }

            // stop scanner scanning
            mainFrm.Fm3Scanner.StopCapture(0);

            // Erase freescancal
            Freecal = new FreescanCalibration();


            // Configuration, thickness and coating come from the file chosen in the dialog.
            Freecal.Config = setCalForm.Config.Config;
            Freecal.Thickness = setCalForm.Config.Thickness;
            Freecal.Coating = setCalForm.Config.Coating;

            // Clone it through serialization
            using (var stream = new MemoryStream())
            {
                // Saving and reloading through a stream gives Freecal newly deserialized objects
                // instead of references shared with setCalForm.Config.
                BinarySerialize.Save(stream, Freecal);
                stream.Seek(0, SeekOrigin.Begin);
                Freecal = null;
                Freecal = BinarySerialize.Load<FreescanCalibration>(stream);
            }

            // The static scanner configuration is set before the live form opens, so the live scan
            // uses the chosen configuration.
            ScannerBase.Config = Freecal.Config;

            FrmScanLive scanLive = new FrmScanLive();
            scanLive.TopMost = true;
            scanLive.StartPosition = FormStartPosition.CenterScreen;
            scanLive.MainFrm = mainFrm;
            scanLive.AutoStop = false;
            scanLive.AutoStopThreshold = 0;
            scanLive.BiLevel = mainFrm.ColourSettings[MainForm.ColourMaps.RealtimeBinary.ToString()];
            scanLive.Gradient = mainFrm.ColourSettings[MainForm.ColourMaps.Realtime.ToString()];
            // Each received scan replaces Freecal.Scan and rebuilds Freecal.Sandbox.
            scanLive.ScanReceived += scanLive_ScanReceived;
            scanLive.Mode = FrmScanLive.FrmScanLiveMode.MFLCalibration;
            didAbort = scanLive.ShowDialog();
            scanLive.Dispose();
            setCalForm.Dispose();

            if (didAbort == DialogResult.Cancel)
            {
                // already called abort, everything has been shut down just clean up
                _cal = oldCal;
                // reset old freecal
                Freecal = oldFree;
                oldFree = null;
                oldCal = null;
                return;
            }

            // Captured data on both will be stored in the Freecal

            // Don't save to file unless requested on the graphs themselves

            // Draw into graphs
            zedFreeMFLi.Enabled = true;
            zedFreeY.Enabled = true;
            threshReporting.Enabled = true;
            threshMFLi.Enabled = true;
            BtnExportCurve.Enabled = true;

            // The name stays empty until the user saves through the export button.
            Freecal.Name = null;
            _cal = Freecal.GetOldCal();
            BtnExportCurve.Enabled = true;
            // Both handlers are removed before the save handler is added, so exactly one handler
            // is attached however often this runs; removing a handler that is not attached does
            // nothing.
            BtnExportCurve.Click -= BtnExportCurve_Click;
            BtnExportCurve.Click -= BtnExportCurveSave_Click;
            BtnExportCurve.Click += BtnExportCurveSave_Click;
            BtnExportCurve.Text = Resources.PnlCalibrate_Save;

            UpdateFreeScanControls();
        }

        /// <summary>
        /// Asks for a name until no file of that name sits beside the tank; Cancel leaves without
        /// saving. It then stores the calibration on the tank, sends its configuration to the
        /// scanner, saves the tank and calibration files, restores the export button and writes the
        /// graph metafiles.
        /// </summary>
        private void BtnExportCurveSave_Click(object sender, EventArgs e)
        {
            // Simple popup to name the calibration
            bool Ok;

            FrmMessageBox messageForm = new FrmMessageBox();
            messageForm.SetLabelImage(null);

            DialogResult returned;
            do
            {
                Ok = true;

                messageForm.EnableDataEntry(Resources.PnlCalibrate_SaveFreescanCalibration, string.Empty, false);
                // SetCalName writes the entered text straight into _cal.Name, so _cal must be set
                // before this prompt.
                messageForm.UserFeedback += SetCalName;
                messageForm.TopMost = true;
                returned = messageForm.Show(Resources.PnlCalibrate_SaveFreescanCalibration, Resources.PnlCalibrate_DoCalibration_Enter_Calibration_Name, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                messageForm.HideDataEntry();
                // Unsubscribing on each pass keeps SetCalName from being attached more than once
                // across retries.
                messageForm.UserFeedback -= SetCalName;

                if (returned == DialogResult.Cancel)
                {
                    return;
                }

                // Check to see if it exists
                if (File.Exists(Path.GetDirectoryName(mainFrm.activeTank.FileLocation) + "\\\\" + _cal.Name + ".fm3cal"))
                {
                    //overwrite message box
                    FrmMessageBox messageForm2 = new FrmMessageBox();
                    messageForm2.Show(Resources.PnlCalibrate_CalExisting, Resources.PnlCalibrate_DoCalibration_File_exists, MessageBoxButtons.OK, MessageBoxIcon.Question);
                    Ok = false;
                }
            } while (!Ok);

            Freecal.Name = _cal.Name;

            // Make the scan button enabled
            mainFrm.BtnFreeScan.Enabled = true;

            // The index returned by SearchCalibrationOrAdd becomes the selected calibration, and
            // that entry's configuration is sent to the scanner.
            mainFrm.activeTank.CurrentlySelectedCalibration = SearchCalibrationOrAdd(_cal);

            mainFrm.Fm3Scanner.SetConfig(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);

            // Update the tank
            TankFileHelper.SaveFullTank(MainForm.DataLocation, mainFrm.activeTank, MainForm.Mode ==  MainForm.ProgramMode.MFLi3000);

            // Save the calibration file
            BinarySerialize.Save(Path.Combine(MainForm.DataLocation2, "CalibrationFiles", _cal.Name + ".fm3cal"), _cal);

            // Save a copy of the calibration file beside the tank
            BinarySerialize.Save(Path.GetDirectoryName(mainFrm.activeTank.FileLocation) + "\\\\" + _cal.Name + ".fm3cal", _cal);

            // Save the Freescan calibration file
            if (MainForm.Mode == MainForm.ProgramMode.MFLi3000 )
            {
                // The free-scan data is written gzip-compressed, and only in MFLi3000 mode.
                BinarySerialize.SaveGZ(Path.GetDirectoryName(mainFrm.activeTank.FileLocation) + "\\\\" + Freecal.Name + ".fm3cal.freescan", Freecal);
            }

            BtnExportCurve.Click -= BtnExportCurveSave_Click;
            BtnExportCurve.Click -= BtnExportCurve_Click;
            BtnExportCurve.Click += BtnExportCurve_Click;
            // Restores the button's original text from the designer resources.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnlCalibrate));
            this.BtnExportCurve.Text = resources.GetString("BtnExportCurve.Text");

            UpdateFreeScanControls();

            // The graph metafiles are written last, after the tank and calibration files.
            SaveFreecalEmf();
        }

        /// <summary>
        /// Writes three graph panes as EMF files into the tank's folder, named after the
        /// calibration with _Y, _MFLi and _STARS suffixes; a calibration named PlateA gives
        /// PlateA_Y.emf.
        /// </summary>
        private void SaveFreecalEmf()
        {
            // Mono has no gdi32 CopyEnhMetaFile, which saves the metafiles.
            if (Type.GetType("Mono.Runtime") != null)
                return;
            var files = new Dictionary<string, GraphPane>();
            files.Add(_cal.Name + "_Y.emf", zedFreeY.GraphPane);
            files.Add(_cal.Name + "_MFLi.emf", zedFreeMFLi.GraphPane);
            files.Add(_cal.Name + "_STARS.emf", graphUnderpole.GraphPane);

            foreach (var file in files)
            {
                SaveEMF(file.Value, Path.Combine(Path.GetDirectoryName(mainFrm.activeTank.FileLocation), file.Key));
            }
        }

        /// <summary>
        /// Creates a metafile referenced to this control's device context, lets ZedGraph draw the
        /// pane into it and writes it to the file. While the HDC is held between GetHdc and
        /// ReleaseHdc, gr itself must not be drawn on.
        /// </summary>
        private void SaveEMF(GraphPane pane, string fileName)
        {
            using (Graphics gr = CreateGraphics())
            {
                IntPtr ipHdc = gr.GetHdc();
                try
                {
                    using (Metafile metafile = new Metafile(ipHdc, EmfType.EmfPlusOnly))
                    {
                        using (Graphics g = Graphics.FromImage(metafile))
                        {
                            pane.Draw(g);
                        }

                        ClipboardMetafileHelper.SaveEnhMetafileToFile(metafile, fileName);
                    }
                }
                finally
                {
                    gr.ReleaseHdc(ipHdc);
                }
            }
        }

        /// <summary>
        /// Draws Freecal's Y side view in red on zedFreeY, with the reporting threshold from
        /// threshReporting in blue, then repaints.
        /// </summary>
        private void GenerateFreeY()
        {
            DrawSideView(zedFreeY.GraphPane, Freecal.CalDate, Freecal.GetSideViewY(), Resources.PnlCalibrate_Graph_Freescan_Setup, Freecal.Name, Resources.PnlCalibrate_Graph_Freescan_Y_Sensor,
                Color.Red, Resources.PnlCalibrate_Graph_Freescan_ReportingThreshold,
                threshReporting.Value,
                Color.Blue);
            var tempCal = Freecal.GetOldCal();
            zedFreeY.Invalidate();
        }

        /// <summary>
        /// Draws the combined filtered side view in red on zedFreeMFLi, with the MFLi threshold
        /// from threshMFLi in green, then repaints.
        /// </summary>
        private void GenerateFreeMFLi()
        {
            
            DrawSideView(zedFreeMFLi.GraphPane, Freecal.CalDate, Freecal.Sandbox.GetSideView(FilterSandbox.FilteredSet.TOPBOTTOM, 0), Resources.PnlCalibrate_Graph_Freescan_MFLiThresholdSetup,
                Freecal.Name, Resources.PnlCalibrate_Graph_Freescan_MFLi_Sensor, Color.Red, Resources.PnlCalibrate_Graph_Freescan_MFLiThreshold,
                threshMFLi.Value,
                Color.Green);
            zedFreeMFLi.Invalidate();
        }

        /// <summary>
        /// Ignores null buffers. Otherwise it converts the new raw scan to filter input and reruns
        /// the sandbox with Freecal.Thickness, starting from a null configuration passed by
        /// reference.
        /// </summary>
        void scanLive_ScanReceived(byte[] bytes)
        {
            if (bytes == null)
            {
                return;
            }

            // replace the scan
            Freecal.Scan = bytes;

            // Reprocess this scan
            ConfigDetails config = null;

            var filterData = SandboxHelper.ConverScannerDataToFilter(Freecal.Scan);
            Freecal.Sandbox = SandboxHelper.RunExternal(ref config, ref filterData, true, Freecal.Thickness, MainForm.MultiplyFilterLength(),0);

        }

        /// <summary>
        /// Builds a 192-pixel-wide image from three parts at x offsets 0, 64 and 128: combined
        /// bitmap 0, the Y image and combined bitmap 3. Its height is the first dimension of the
        /// combined data.
        /// </summary>
        private void DrawFreescanImage()
        {
            Bitmap finalBitmap = new Bitmap(192, Freecal.Sandbox.GetData(FilterSandbox.FilteredSet.TOPBOTTOM).GetLength(0));
            using (var finalGraph = Graphics.FromImage(finalBitmap))
            {
                finalGraph.DrawImage(Freecal.Sandbox.GetBatchBitmap(FilterSandbox.FilteredSet.TOPBOTTOM, 0, null), 0, 0);

                finalGraph.DrawImage(Freecal.GetYImage(), 64, 0);

                finalGraph.DrawImage(Freecal.Sandbox.GetBatchBitmap(FilterSandbox.FilteredSet.TOPBOTTOM, 3, null), 128, 0);

                // Only the Graphics is disposed when the using ends; the bitmap stays with the
                // picture box.
                pbScanImage.Image = finalBitmap;
            }
        }

        /// <summary>
        /// Maps each byte to the point (2·index, value), so bytes {10, 20} become (0,10) and
        /// (2,20); an empty array gives no points.
        /// </summary>
        private PointF[] GenerateDataPoints(byte[] p)
        {
            PointF[] pts = new PointF[p.Length];

            for (int i = 0; i < p.Length; i++)
            {
                pts[i] = new PointF(i * 2, p[i]);
            }

            return pts;
        }
    }
}
