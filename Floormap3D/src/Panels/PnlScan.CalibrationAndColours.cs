/*
 * Rebuilds the active plate's scanner calibration and controls how the plate and its colours are
 * shown during scanning. Calibration work runs on a deep copy that goes through auto-bias,
 * external filtering of the top and bottom scans, peak generation and colour-array building. A
 * progress dialog is advanced at each stage, then the result is written back into the main form's
 * tank and to disk. The display and palette handlers share one rule, GetColourMap, which turns the
 * radio-button state into the key used in the main form's ColourSettings dictionary. The manual
 * move handlers act only in MFLi3000 mode and send forward, reverse and stop commands to the
 * scanner while keeping one FinalPosition subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Forms;
using Floormap3D.Forms;
using MilaBex;
using MilaBex.Controls.Forms;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;

namespace Floormap3D.Panels
{
    /// <summary>
    /// This is the controls panel for Scan mode
    /// </summary>
    public partial class PnlScan : UserControl
    {
        /// <summary>
        /// Regenerate calibration data for current scan or calibration data.
        /// </summary>
        private void RegenerateCalibration()
        {
            // Each branch below advances this dialog three times: after bias generation, after
            // filtering and after cloning. It is hidden and disposed at the end of that branch.
            FrmGeneralProgressBar frm = new FrmGeneralProgressBar();
            frm.SetText(Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Processing_scan);
            frm.SetMarkers(1, 4, 1);

            // Work is done on a deep copy of the plate's associated calibration. The Full branch
            // puts the result back into that same slot, while the other branch appends a new entry
            // to the tank's list.
            MFLScannerCalibration cal = BinarySerialize.DeepClone<MFLScannerCalibration>(_mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex]);
            // Any type other than Full is treated as a calibration run. It is filtered once like a
            // Full calibration, then cloned and filtered again with the third argument true.
            if (cal.CalType == CalibrationType.Full)
            {
                cal.GenerateAutoBiasData();
                frm.IncreaseProgress();

                //set up data to send to sandbox
                ConfigDetails det = null;
                // det is passed by reference to both filter runs, so whatever the first run leaves
                // in it is what the second run receives.
                double[,] temparray = cal.ConvertRawDataToFilterVersion(cal.TopScan);

                // Thickness is cast to decimal for the filter call. Channel
                // removal comes from this calibration's own scanner configuration.
                FilterSandbox sb = SandboxHelper.RunExternal(ref det, ref temparray, false, (decimal)cal.Thickness, MainForm.MultiplyFilterLength(), cal.ScannerConfiguration.ChannelsToRemove());
                //throw the data back into the tank
                cal.TopFilteredScan = cal.ConvertFilteredDataToList(sb.GetData());

                //same again for the bottom
                temparray = cal.ConvertRawDataToFilterVersion(cal.BottomScan);
                FilterSandbox sb2 = SandboxHelper.RunExternal(ref det, ref temparray, false, (decimal)cal.Thickness, MainForm.MultiplyFilterLength(), cal.ScannerConfiguration.ChannelsToRemove());
                cal.BottomFilteredScan = cal.ConvertFilteredDataToList(sb2.GetData());
                frm.IncreaseProgress();
                //end of sandbox data

                //re-generate the peak data for the tanks
                cal.InitialisePeaksObject(4);
                // Peaks are regenerated only after both filtered scans have been assigned.
                cal.GeneratePeaks();
                // this code is to return the data to the tank, and to deep clone it so that we have 2 sets of information on our cals
                ConfigDetails detail = new ConfigDetails
                {
                    PeaksList = cal.GetPeaks(),
                    CalReference = _mainFrm.activePlate.AssociatedCalibrationIndex,
                    CalFilename = _mainFrm.activePlate.Calibration.CalFilename
                };

                //this code creates the colour arrays for our scans

                cal.ColourArray = cal.GenerateColourScheme(_mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()], 0.20f);
                // The grey-scale array uses 0 as its second argument here, but the calibration-run
                // branch passes 0.4 for the same call.
                cal.GreyScaleArray = cal.GenerateRawColourScheme(_mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()], 0f);
                //here we save the original calibration rundata into the tank(this allows for easy analysis)
                MFLScannerCalibration tosave = BinarySerialize.DeepClone<MFLScannerCalibration>(cal);
                // tosave gets its colour arrays applied from the current settings before it is
                // cloned into the tank below.
                frm.IncreaseProgress();
                tosave.SetColourArray(_mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
                tosave.SetGreyScaleArray(_mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()]);

                //put a tosave object into the slot in the cal class used in the tank
                _mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex] = BinarySerialize.DeepClone<MFLScannerCalibration>(tosave);
                _mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].SetColourArray(_mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
                _mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex].SetGreyScaleArray(_mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()]);

                _mainFrm.activeTank.Calibration[_mainFrm.activePlate.AssociatedCalibrationIndex] = BinarySerialize.DeepClone<MFLScannerCalibration>(tosave);
                // The plate gets its own cloned ConfigDetails. Its PeaksList is then replaced with
                // a clone of tosave's peaks, so the plate never holds a reference into the
                // calibration object.
                _mainFrm.activePlate.Calibration = BinarySerialize.DeepClone<ConfigDetails>(detail);
                _mainFrm.activePlate.Calibration.PeaksList = BinarySerialize.DeepClone<List<int[]>>(tosave.GetPeaks());

                //left this in as it was - not sure why this is being saved.
                BinarySerialize.Save(Path.Combine(MainForm.DataLocation, _mainFrm.activeTank.GetName(), cal.Name + ".fm3cal"), tosave);

                frm.Hide();
                frm.Dispose();
            }
            else
            {
                // This branch repeats the first filtering pass of the Full branch step for step
                // before doing its own second pass.
                cal.GenerateAutoBiasData();
                frm.IncreaseProgress();

                //set up data to send to sandbox
                ConfigDetails det = null;
                double[,] temparray = cal.ConvertRawDataToFilterVersion(cal.TopScan);

                FilterSandbox sb = SandboxHelper.RunExternal(ref det, ref temparray, false, (decimal)cal.Thickness, MainForm.MultiplyFilterLength(), cal.ScannerConfiguration.ChannelsToRemove());
                //throw the data back into the tank
                cal.TopFilteredScan = cal.ConvertFilteredDataToList(sb.GetData());

                //same again for the bottom
                temparray = cal.ConvertRawDataToFilterVersion(cal.BottomScan);
                FilterSandbox sb2 = SandboxHelper.RunExternal(ref det, ref temparray, false, (decimal)cal.Thickness, MainForm.MultiplyFilterLength(), cal.ScannerConfiguration.ChannelsToRemove());
                cal.BottomFilteredScan = cal.ConvertFilteredDataToList(sb2.GetData());
                // This runs after the bottom scan has been filtered and before tosave is cloned
                // from cal below.
                cal.BottomScan.Reverse();
                frm.IncreaseProgress();
                //end of sandbox data

                //re-generate the peak data for the tanks
                cal.InitialisePeaksObject(4);
                // The detail built next records CurrentlySelectedCalibration as its reference and
                // a fixed file name. It is then passed by reference into the second filter pass.
                cal.GeneratePeaks();
                // this code is to return the data to the tank, and to deep clone it so that we have 2 sets of information on our cals
                ConfigDetails detail = new ConfigDetails
                {
                    PeaksList = cal.GetPeaks(),
                    CalReference = _mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = "calrun"
                };

                //this code creates the colour arrays for our scans

                cal.ColourArray = cal.GenerateColourScheme(_mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()], 0.20f);
                // The grey-scale array is built with 0.4 here, compared with 0 in the Full branch.
                cal.GreyScaleArray = cal.GenerateRawColourScheme(_mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()],0.4f);
                //here we save the original calibration rundata into the tank(this allows for easy analysis)

                MFLScannerCalibration tosave = XmlGeneric.DeepClone(cal);
                // tosave is an XML deep clone of cal. Its scans are filtered again with the flag
                // true and its peaks are regenerated, so its filtered data is rebuilt separately
                // from cal's. cal's own conversion method is applied to tosave's scan.
                temparray = cal.ConvertRawDataToFilterVersion(tosave.TopScan);

                FilterSandbox sb3 = SandboxHelper.RunExternal(ref detail, ref temparray, true, (decimal)cal.Thickness, MainForm.MultiplyFilterLength(), cal.ScannerConfiguration.ChannelsToRemove());
                //throw the data back into the tank
                tosave.TopFilteredScan = tosave.ConvertFilteredDataToList(sb3.GetData());

                //same again for the bottom
                temparray = cal.ConvertRawDataToFilterVersion(tosave.BottomScan);
                FilterSandbox sb4 = SandboxHelper.RunExternal(ref detail, ref temparray, true, (decimal)cal.Thickness, MainForm.MultiplyFilterLength(), tosave.ScannerConfiguration.ChannelsToRemove());
                tosave.BottomFilteredScan = tosave.ConvertFilteredDataToList(sb4.GetData());
                tosave.GeneratePeaks();
                // Both sandboxes have this flag cleared only after their data has been read back.
                sb3.OverrideByteSave = false;
                sb4.OverrideByteSave = false;
                frm.IncreaseProgress();

                // Colour arrays are applied to cal before it is written. The same object is then
                // saved both under the CalibrationFiles folder and next to the tank file.
                cal.SetColourArray(_mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
                cal.SetGreyScaleArray(_mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()]);
                //left this in as it was - not sure why this is being saved.
                BinarySerialize.Save(Path.Combine(MainForm.DataLocation, "CalibrationFiles", cal.Name + ".fm3cal"), cal);
                BinarySerialize.Save(Path.GetDirectoryName(_mainFrm.activeTank.FileLocation) + "\\\\" + cal.Name + ".fm3cal", cal);
                // A tank without a calibration list gets an empty one, so the Add below cannot act
                // on null.
                if (_mainFrm.activeTank.Calibration == null)
                {
                    _mainFrm.activeTank.Calibration = new List<MFLScannerCalibration>();
                }
                // cal is appended at the end of the list, but the colour arrays are then applied
                // to the entry at CurrentlySelectedCalibration. With two existing entries, for
                // example, the new calibration sits at index 2 and is only coloured here when that
                // index is 2.
                _mainFrm.activeTank.Calibration.Add(cal);
                _mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].SetColourArray(_mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
                _mainFrm.activeTank.Calibration[_mainFrm.activeTank.CurrentlySelectedCalibration].SetGreyScaleArray(_mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()]);

                frm.Hide();
                frm.Dispose();
            }
        }

        private void rbMFLshaded_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both for the button being cleared and for the one being set.
            // Returning when unchecked means the work runs once per switch.
            if (!rbMFLshaded.Checked)
            {
                return;
            }
            // Thresholding is applied outside the _processing guard, so it runs even when the
            // display update below is skipped.
            EnableThreshold();
            ApplyThresholding(-1);

            // _processing stops re-entry while the display properties are changed. It is reset
            // synchronously at the end of the block.
            if(!_processing)
            {
                _processing = true;
                plateDisplay1.GreyScale = true;

                plateDisplay1.DataType = 4;
                plateDisplay1.SelectSensorBank(2);
                // The update flag is raised before Invalidate, so the paint that follows sees it.
                plateDisplay1.UpdateThePlateImage = true;
                plateDisplay1.Invalidate();
                _processing = false;
            }
        }

        /// <summary>
        /// Order decides the result. Top, Both or Bottom selects Calibrated unless the mode is
        /// MFLi3000. After that comes raw MFLi, then shaded MFL, with STARS as the fallback. For
        /// example, in MFLi3000 mode with Top and shaded both checked, the result is MFL.
        /// </summary>
        private MainForm.ColourMaps GetColourMap()
        {
            if (rBBoth.Checked || rBTop.Checked || rBBottom.Checked)
            {
                if (MainForm.Mode != MainForm.ProgramMode.MFLi3000)
                {
                    return MainForm.ColourMaps.Calibrated;
                }
            }
            if (rbMFL_RAW.Checked)
            {
                return MainForm.ColourMaps.MFLi;
            }
            if (rbMFLshaded.Checked)
            {
                return MainForm.ColourMaps.MFL;
            }
            return MainForm.ColourMaps.STARS;
        }

        #region Colour threshold and palette management

        /// <summary>
        /// The palette list is loaded from disk only on the first click; later clicks reuse the
        /// populated list.
        /// </summary>
        private void btnPaletteAll_Click(object sender, EventArgs e)
        {
            var map = GetColourMap();

            if (colorPalettePanel1.Colors == null)
            {
                var di = new DirectoryInfo(Path.Combine(MainForm.DataLocation2, "ConfigurationFiles"));
                var filillos = di.GetFiles("*.ColourSettings");

                colorPalettePanel1.Colors = new BindingList<ColorSettingEntry>();
                // The value handler is detached while the list fills, so adding entries cannot
                // trigger colorPalettePanel1_ValueChanged.
                colorPalettePanel1.ValueChanged -= colorPalettePanel1_ValueChanged;
                foreach (var filillo in filillos)
                {
                    var colcol = XmlGeneric.LoadFromFile<ColourSettingsList>(filillo.FullName);

                    // Files that load as null are skipped. Each remaining entry is named after its
                    // file with the .ColourSettings extension removed.
                    if (colcol != null)
                    {
                        var strname = filillo.Name.Replace(".ColourSettings", "");
                        colorPalettePanel1.Colors.Add(new ColorSettingEntry(strname, colcol));
                    }
                }
                colorPalettePanel1.ValueChanged += colorPalettePanel1_ValueChanged;
            }

            // The handler is attached again by this point, so setting the value here goes through
            // colorPalettePanel1_ValueChanged.
            colorPalettePanel1.Value = _mainFrm.ColourSettings[map.ToString()];

            // Calibrated colours span 0 to 100 and every other map spans 0 to 256. SelectColor
            // uses the same rule.
            if(map == MainForm.ColourMaps.Calibrated)
            {
                colorPalettePanel1.Minimum = 0;
                colorPalettePanel1.Maximum = 100;
            }
            else
            {
                colorPalettePanel1.Minimum = 0;
                colorPalettePanel1.Maximum = 256;
            }

            CtlThresholding.SetColorList(colorPalettePanel1.Value);

            var str = (Control)sender;
            switchController.SwitchMenu(tblLayPalette);
        }

        /// <summary>
        /// Only an OK result stores the chosen set, pushes it to thresholding and persists the
        /// settings. ResetColors runs whatever the result, including Cancel.
        /// </summary>
        private void SelectColor(MainForm.ColourMaps map)
        {
            var frm = new FrmSelectColours();
            if(!MainForm.ColourMaps.Calibrated.Equals(map))
            {
                frm.Minimum = 0;
                frm.Maximum = 256;
            }
            else
            {
                frm.Minimum = 0;
                frm.Maximum = 100;
            }
            frm.SelectedColorSet = _mainFrm.ColourSettings[map.ToString()];
            var res = frm.ShowDialog();
            if (res == DialogResult.OK)
            {
                _mainFrm.ColourSettings[map.ToString()] = frm.SelectedColorSet;
                CtlThresholding.SetColorList(_mainFrm.ColourSettings[map.ToString()]);
                _mainFrm.SaveColourSettings();
            }
            ResetColors();

        }

        private void BtnBackPalette_Click(object sender, EventArgs e)
        {
            var str = (Control)sender;
            switchController.SwitchMenu(null);
        }

        private void colorPalettePanel1_ValueChanged(object sender, EventArgs e)
        {
            var map = GetColourMap();
            // The value is written back only when the map matches the one seen on the previous
            // call. On a map change, the new map is just recorded, so that call's value reaches
            // thresholding but is not stored.
            if (colorPalettePanel1Map == map)
            {
                _mainFrm.ColourSettings[map.ToString()] = colorPalettePanel1.Value;
            }
            else
            {
                colorPalettePanel1Map = map;
            }
            
            CtlThresholding.SetColorList(colorPalettePanel1.Value);
            ApplyThresholding(-1);
        }
#endregion

        /// <summary>
        /// Any other program mode ignores these buttons entirely, including the LockedMove update
        /// at the end.
        /// </summary>
        private void lRBMove_CheckedChanged(object sender, EventArgs e)
        {
            if (MainForm.Mode != MainForm.ProgramMode.MFLi3000)
            {
                return;
            }
            // The position handler is always detached first and reattached at most once, so it
            // never stacks. For example, switching from forward to stop raises an unchecked event
            // for forward, which only detaches, then a checked event for stop, which reattaches.
            _mainFrm.Fm3Scanner.FinalPosition -= FreeScanPositionHandler;
            if (lRBStop.Equals(sender))
            { // stop
                if (lRBStop.Checked)
                {
                    // if its changed to stop
                    MethodInvoker stopMove = null;
                    if (stopMove == null)
                    {
                        // Stopping the move and restarting the position stream run on a background
                        // thread through BeginInvoke, so the UI thread does not wait on the
                        // scanner.
                        stopMove = delegate
                        {
                            _mainFrm.Fm3Scanner.ManualMove(ScannerBase.ManualMoveDir.Stop);
                            _mainFrm.Fm3Scanner.StartPositionStream();
                        };
                    }
                    // The handler is attached before the stop delegate starts, so positions from
                    // the restarted stream are caught.
                    _mainFrm.Fm3Scanner.FinalPosition += FreeScanPositionHandler;
                    stopMove.BeginInvoke(null, null);
                    // After a stop, all three directions become available again.
                    lRBFwd.Enabled = true;
                    lRBRev.Enabled = true;
                    lRBStop.Enabled = true;
                }
            }
            else if (lRBFwd.Equals(sender))
            { // forward
                if (lRBFwd.Checked)
                {
                    // if its changed to forward
                    lRBStop.Enabled = true;
                    // While moving forward, reverse is disabled, so the direction cannot flip
                    // without passing through stop. The reverse branch mirrors this.
                    lRBRev.Enabled = false;
                    _mainFrm.Fm3Scanner.ManualMove(ScannerBase.ManualMoveDir.Forward);
                    _mainFrm.Fm3Scanner.FinalPosition += FreeScanPositionHandler;
                }
            }
            else if (lRBRev.Equals(sender))
            { // reverse
                if (lRBRev.Checked)
                {
                    Action standwellclear = null;
                    // The warning sound is read from the application folder. If the file is
                    // missing, the reverse move still goes ahead without it.
                    string location = Application.StartupPath + @"\Stand_well_clear.wav";
                    if (File.Exists(location))
                    {
                        
                        if (standwellclear == null)
                        {
                            standwellclear = delegate
                             {
                                 //play the sound
                                 var player = new SoundPlayer();
                                 player.SoundLocation = location;
                                 player.Load();
                                 player.Play();
                             };
                        }
                        // The sound loads and plays on a task, so loading the file does not hold
                        // up the reverse command that follows.
                        Task.Factory.StartNew(standwellclear);
                    }
                    // if its changed to reverse
                    lRBStop.Enabled = true;
                    lRBFwd.Enabled = false;
                    _mainFrm.Fm3Scanner.ManualMove(ScannerBase.ManualMoveDir.Reverse);
                    _mainFrm.Fm3Scanner.FinalPosition += FreeScanPositionHandler;
                }
            }
            // This is set on every event that gets past the mode check, including unchecked events
            // and stops.
            plateDisplay1.LockedMove = true;
        }

        private void localisedCheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            // The transverse option raises the same update flag before invalidating as the shaded
            // view does.
            plateDisplay1.ShowTransverse = localisedCheckBox1.Checked;
            plateDisplay1.UpdateThePlateImage = true;
            plateDisplay1.Invalidate();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
        protected override void Dispose(bool disposing)
        {
            // The designer components container is disposed only on an explicit dispose, not from
            // a finaliser.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
