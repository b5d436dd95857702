/*
 * Runs a two-pass calibration scan for the calibration panel, turns the captured data into a
 * stored calibration, loads saved calibration files into the active tank, and shows the result in
 * graphs and peak tables. DoOtherCalibration drives the capture: it waits for the settings form,
 * then runs a forward pass and a reverse pass, asks for a name, and hands over to
 * GenerateCalibration2. GenerateCalibration2 filters both scans, finds peaks, saves the file twice
 * and selects it in the tank. Each wait spins Application.DoEvents until the shared _waiting flag
 * turns false, and _cancelled decides whether a deep-cloned copy of the previous _cal is restored.
 * UpdateControlsFromCalibration both refreshes the display and reassigns _cal, so it runs after
 * every change of calibration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Floormap3D.Forms;
using Floormap3D.Properties;
using MilaBex;
using MilaBex.Controls;
using MilaBex.Controls.Universal;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using ZedGraph;


namespace Floormap3D.Panels
{
    public partial class PnlCalibrate : UserControl
    {
        private void DoOtherCalibration()
        {
            // Raising the process to High priority lasts past this method, because nothing here
            // lowers it again.
            Process process1 = Process.GetCurrentProcess();
            process1.PriorityClass = ProcessPriorityClass.High;

            //setup standard message box
            var msgBox = new FrmMessageBox {TopMost = true};

            // The panel stays disabled through both scans, and each exit path below sets Enabled
            // back to true.
            Enabled = false;
            MFLScannerCalibration oldCal = null;
            if (_cal != null)
            {
                // A deep clone, so the new calibration built in _cal cannot change the copy that
                // RevertBackToOldCal later restores.
                oldCal = BinarySerialize.DeepClone(_cal);
            }
            // The new calibration starts from the scanner's shared configuration and is marked as
            // an axial MFL calibration before the settings form can edit it.
            _cal = new MFLScannerCalibration {ScannerConfiguration = ScannerBase.Config, CalType = CalibrationType.MFLAxial};
            var thickCoat = new FrmSetCalibrationFile();
            thickCoat.GetFilenames(Path.Combine(MainForm.DataLocation2, "ConfigurationFiles"));
            thickCoat.ThickCoatAcc += AcceptedSettings;
            thickCoat.ThickCoatCan += CancelSettings;
            thickCoat.TopMost = true;
            thickCoat.Show();
            _cancelled = false;
            // _waiting must be cleared by something outside this loop, such as the Accepted or
            // Cancel handlers hooked just above. DoEvents keeps that form responsive while this
            // method blocks.
            _waiting = true;

            do
            {
                Application.DoEvents();
            } while (_waiting);

            if (_cancelled)
            {
                RevertBackToOldCal(oldCal);
                BtnClose.Enabled = true;
                BtnLoadCalibration.Enabled = true;
                Enabled = true;
                return;
            }

            // The version string comes from the main form's assembly, so the saved calibration
            // records which build produced it.
            _cal.SoftwareVersion = mainFrm.GetType().Assembly.GetName().Version.ToString();
            if (mainFrm.Fm3Scanner != null) mainFrm.Fm3Scanner.SetConfig(_cal.ScannerConfiguration);

            msgBox.TopMost = true;
            msgBox.UseWaitCursor = false;

            msgBox.Show(Floormap3D.Properties.Resources.PnlCalibrate_Cal_Top_20_80, Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Calibration_Scan, MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);

            if (mainFrm.Fm3Scanner != null)
            {
                // A new adapter is made for each pass, so the handlers hooked below belong to this
                // pass only.
                _scanner = new ScannerAdapter(mainFrm.Fm3Scanner, 1600000L);
            }
            else
            {
                MessageBox.Show(Floormap3D.Properties.Resources.PnlCalibrate_BtnCalibrate_Click_Scanner_not_available___Please_connect_power_scanner_and_try_again,
                                Floormap3D.Properties.Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                RevertBackToOldCal(oldCal);
                BtnClose.Enabled = true;
                BtnLoadCalibration.Enabled = true;
                Enabled = true;
                return;
            }

            // Stream.Synchronized wraps the adapter in a lock-guarded stream, and StartCapture
            // writes through that wrapper rather than the raw adapter.
            var syncScanner = Stream.Synchronized(_scanner);

            _waiting = true;
            _progressBar = new FrmScanProgress();
            _progressBar.ResumeEnabled = false;
            _progressBar.ProgressBarNotVisible();
            _progressBar.AcceptEnabled = false;
            _progressBar.TopMost = true;
            _cancelled = false;
            _progressBar.CancelHasBeenClicked += RespondToCancel;
            _progressBar.ShowProgress(false);
            _progressBar.Show();
            // Invoke runs the range and headline updates on the progress form's own thread. The
            // null check covers _progressBar being cleared before the delegate runs.
            _progressBar.Invoke(new MethodInvoker(() =>
            {
                if (_progressBar != null) _progressBar.SetProgressBarRange(0, 200);
            }));

            _progressBar.Invoke(new MethodInvoker(() =>
            {
                if (_progressBar != null) _progressBar.SetHeadline(Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Calibration_Scan);
            }));

            // In the forward pass, data sets go to SetForwardData. UpdateProgress advances the bar
            // on each scan line within the 0–200 range set above.
            _scanner.DataSetReceived += SetForwardData;
            _scanner.ScanLineReceived += UpdateProgress;
            _progressBar.ProgressBarNotVisible();
            // The full barrier makes the field writes above (_waiting, _cancelled, _progressBar)
            // visible to other threads before capture starts.
            Thread.MemoryBarrier();
            mainFrm.Fm3Scanner.StartCapture(syncScanner, false);
            // Wait for Update.
            do
            {
                Application.DoEvents();
            } while (_waiting);

            // Handlers are removed before the form is disposed and nulled, so late events from
            // this pass cannot reach a disposed form or the next pass's setup.
            _progressBar.CancelHasBeenClicked -= RespondToCancel;
            _progressBar.Hide();
            _progressBar.Dispose();
            _progressBar = null;

            _scanner.ScanLineReceived -= UpdateProgress;
            _scanner.DataSetReceived -= SetForwardData;

            if (_cancelled)
            {
                RevertBackToOldCal(oldCal);
                BtnClose.Enabled = true;
                Enabled = true;
                BtnLoadCalibration.Enabled = true;
                return;
            }

            // Resets the scanner between passes, so the second capture starts from a fresh state.
            ResetScannerAndWait();

            msgBox.TopMost = true;
            msgBox.UseWaitCursor = false;

            msgBox.Show(Floormap3D.Properties.Resources.PnlCalibrate_Cal_Top_80_20, Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Calibration_Scan, MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);

            // Sends the calibration's configuration to the scanner again before the reverse pass.
            mainFrm.Fm3Scanner.SetConfig(_cal.ScannerConfiguration);

            _waiting = true;

            if (mainFrm.Fm3Scanner != null)
            {
                _scanner = new ScannerAdapter(mainFrm.Fm3Scanner, 1600000L);
            }
            else
            {
                MessageBox.Show(Floormap3D.Properties.Resources.PnlCalibrate_BtnCalibrate_Click_Scanner_not_available___Please_connect_power_scanner_and_try_again,
                                Floormap3D.Properties.Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            syncScanner = Stream.Synchronized(_scanner);

            // This pass sends data sets to SetReverseData instead of SetForwardData, which is the
            // only difference in the data path between the two passes.
            _scanner.DataSetReceived += SetReverseData;
            _scanner.ScanLineReceived += UpdateProgress;
            _progressBar = new FrmScanProgress();
            _progressBar.ResumeEnabled = false;
            _progressBar.AcceptEnabled = false;
            _progressBar.TopMost = true;
            _progressBar.ProgressBarNotVisible();
            _cancelled = false;
            _progressBar.CancelHasBeenClicked += RespondToCancel;
            _progressBar.Show();
            _progressBar.Invoke(new MethodInvoker(() =>
            {
                if (_progressBar != null) _progressBar.SetProgressBarRange(0, 200);
            }));


            _progressBar.Invoke(new MethodInvoker(() =>
            {
                if (_progressBar != null) _progressBar.SetHeadline(Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Bottom_Calibration_Scan);
            }));
            Thread.MemoryBarrier();
            mainFrm.Fm3Scanner.StartCapture(syncScanner, false);
            // Wait for Update.
            do
            {
                Application.DoEvents();
            } while (_waiting);


            _progressBar.CancelHasBeenClicked -= RespondToCancel;

            _scanner.DataSetReceived -= SetReverseData;
            _scanner.ScanLineReceived -= UpdateProgress;
            _progressBar.Hide();
            _progressBar.Dispose();
            _progressBar = null;

            if (_cancelled)
            {
                RevertBackToOldCal(oldCal);
                BtnClose.Enabled = true;
                Enabled = true;
                BtnLoadCalibration.Enabled = true;
                return;
            }


            if (!_cancelled)
            {
                //let user name the calibration
                bool satisifed;

                // Repeats until no file with the entered name exists in the tank's directory.
                // SetCalName is hooked only while this prompt shows, and the check reads _cal.Name
                // afterwards.
                do
                {
                    satisifed = true;

                    msgBox.EnableDataEntry(Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Name, string.Empty, false);
                    msgBox.TopMost = true;
                    msgBox.UserFeedback += SetCalName;
                    msgBox.Show(Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Calibration_done__Please_enter_name_, Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Enter_Calibration_Name,
                          MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    msgBox.HideDataEntry();
                    msgBox.UserFeedback -= SetCalName;

                    if (File.Exists(Path.GetDirectoryName(mainFrm.activeTank.FileLocation) + "\\\\" + _cal.Name + ".fm3cal"))
                    {
                        // The YesNo answer is not read, so either button leads back to the name
                        // prompt.
                        MessageBox.Show("Calibration already exists!\nPlease give another name.", Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_File_exists,MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        satisifed = false;
                    }

                } while (!satisifed);


                //no errors, do calibration
                if (GenerateCalibration2(msgBox, oldCal))
                {
                    // True means GenerateCalibration2 stopped on a short scan and AbandonShortScan
                    // has already restored the previous calibration and buttons.
                    Enabled = true;
                    return;
                }


                // Reached only after GenerateCalibration2 has saved the files and set the tank's
                // selection, so both branches below work on an already stored calibration.
                if (CheckCalibrationSuccess(_cal))
                {
                    mainFrm.BtnScan.Enabled = true;
                    mainFrm.BtnCalibrate.Visible = false;
                    // The filename list is created on the first calibration. The Contains check
                    // keeps a repeated name from being listed twice.
                    if (mainFrm.activeTank.CalibrationFile == null)
                        mainFrm.activeTank.CalibrationFile = new List<string>();
                    if (!mainFrm.activeTank.CalibrationFile.Contains(_cal.Name + ".fm3cal"))
                        mainFrm.activeTank.CalibrationFile.Add(_cal.Name + ".fm3cal");
                    // SearchCalibrationOrAdd returns an index into activeTank.Calibration. The
                    // scanner is configured from that stored entry, not from _cal directly.
                    mainFrm.activeTank.CurrentlySelectedCalibration = SearchCalibrationOrAdd(_cal);
                    mainFrm.Fm3Scanner.SetConfig(
                        mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
                    TankFileHelper.SaveFullTank(MainForm.DataLocation, mainFrm.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                    tpGainTesting.Enabled = true;
                }
                else
                {
                    // A fresh message box is used here, so the data-entry setup left on the
                    // earlier one does not carry over.
                    msgBox = new FrmMessageBox { TopMost = true };


                    DialogResult result =
                        msgBox.Show(Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Calibration_invalid__do_you_still_wish_to_use_for_inspection_,
                            Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Calibration_Not_Valid, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    // On No, the tank is not saved and scanning stays off, but
                    // GenerateCalibration2 has already written both .fm3cal files and selected
                    // this calibration in memory.
                    if (result == DialogResult.Yes)
                    {
                        mainFrm.activeTank.CurrentlySelectedCalibration = SearchCalibrationOrAdd(_cal);
                        mainFrm.Fm3Scanner.SetConfig(
                            mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);

                        TankFileHelper.SaveFullTank(MainForm.DataLocation, mainFrm.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                        mainFrm.BtnScan.Enabled = true;
                        mainFrm.BtnCalibrate.Visible = false;
                    }
                }

                // The scan image is redrawn whether or not the calibration passed the check.
                pbScanImage.Image = GenerateScanImage(_cal, pbScanImage.Width, pbScanImage.Height);
            }
            else //user cancelled
            {
                RevertBackToOldCal(oldCal);
                BtnClose.Enabled = true;
                BtnLoadCalibration.Enabled = true;
                if (_progressBar != null) _progressBar.CancelHasBeenClicked -= RespondToCancel;
                return;
            }
            Enabled = true;
        }

        /// <summary>
        /// Ends GenerateCalibration2 when the filter finds a scan too short: closes the progress form,
        /// tells the operator, puts the previous calibration back (or none) and re-enables the buttons.
        /// Returns true, GenerateCalibration2's answer for a stopped calibration.
        /// </summary>
        private bool AbandonShortScan(MilaBex.Controls.Forms.FrmGeneralProgressBar progress, FrmMessageBox mb, MFLScannerCalibration oldcal)
        {
            progress.Hide();
            progress.Dispose();
            mb.Show("Short scan found. Calibration invalid. Reverting to previous settings", "Short Scan found", MessageBoxButtons.OK, MessageBoxIcon.Error);
            if (oldcal != null)
            {
                _cal = BinarySerialize.DeepClone(oldcal);
                mainFrm.Fm3Scanner.SetConfig(_cal.ScannerConfiguration);
            }
            else
            {
                _cal = null;
            }
            BtnClose.Enabled = true;
            BtnLoadCalibration.Enabled = true;
            // Passing a null _cal to UpdateControlsFromCalibration blanks the graphs, shows the
            // no-calibration label and disables curve export.
            if (_progressBar != null) _progressBar.CancelHasBeenClicked -= RespondToCancel;
            UpdateControlsFromCalibration(_cal);
            return true;
        }

        /// <summary>
        /// Returns true when a filter pass finds a short scan and the calibration is abandoned, and
        /// false once the calibration is saved and selected in the tank. _cal.Name must already be
        /// set, because both save paths are built from it.
        /// </summary>
        private bool GenerateCalibration2(FrmMessageBox mb, MFLScannerCalibration oldcal)
        {
            var progress = new MilaBex.Controls.Forms.FrmGeneralProgressBar();
            progress.SetText(Floormap3D.Properties.Resources.PnlCalibrate_DoCalibration_Processing_scan);
            // IncreaseProgress is called three times on the success path, and the form is closed
            // either at the end or in AbandonShortScan.
            progress.SetMarkers(1, 4, 1);

            _cal.GenerateAutoBiasData();
            progress.IncreaseProgress();

            // config starts as null and is passed by ref, so whatever RunExternal leaves in it is
            // what the bottom-scan run receives.
            ConfigDetails config = null;
            double[,] inputData = _cal.ConvertRawDataToFilterVersion(_cal.TopScan);
            FilterSandbox topData = SandboxHelper.RunExternal(ref config,ref inputData,false,(decimal)_cal.Thickness,MainForm.MultiplyFilterLength(),_cal.ScannerConfiguration.ChannelsToRemove());
            // A null filter result is taken as a short scan. The same test follows each of the
            // four RunExternal calls.
            if (topData == null) return AbandonShortScan(progress, mb, oldcal);
            _cal.TopFilteredScan = _cal.ConvertFilteredDataToList(topData.GetData());
            inputData = _cal.ConvertRawDataToFilterVersion(_cal.BottomScan);
            FilterSandbox bottomData = SandboxHelper.RunExternal(ref config, ref inputData, false, (decimal)_cal.Thickness, MainForm.MultiplyFilterLength(), _cal.ScannerConfiguration.ChannelsToRemove());
            if (bottomData == null) return AbandonShortScan(progress, mb, oldcal);
            _cal.BottomFilteredScan = _cal.ConvertFilteredDataToList(bottomData.GetData());
            // This runs after the bottom filter pass, so BottomFilteredScan was built from the raw
            // order as captured.
            _cal.BottomScan.Reverse();
            progress.IncreaseProgress();
            // Four peak entries are set up. UValueTable later reads entries 2 and 3, so it needs
            // at least four.
            _cal.InitialisePeaksObject(4);
            _cal.GeneratePeaks();


            // The second filter pass gets the peaks found from the first pass, the currently
            // selected calibration index and a fixed file name, and is run with the flag set to
            // true.
            ConfigDetails sandboxConfig = new ConfigDetails()
            {
                PeaksList = _cal.GetPeaks(),
                CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                CalFilename = "calrun"
            };

            // The colour scheme uses the Calibrated colour map with 0.2f, and the grey scale uses
            // the MFL map with 0.0f, both passed as given.
            _cal.ColourArray = _cal.GenerateColourScheme(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()],0.2f);
            _cal.GreyScaleArray = _cal.GenerateRawColourScheme(mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()],0.0f);

            // The second pass writes its filtered scans and peaks into this deep clone, so _cal
            // keeps the first-pass results that are displayed and saved below.
            MFLScannerCalibration calCopy = BinarySerialize.DeepClone(_cal);
            inputData = _cal.ConvertRawDataToFilterVersion(calCopy.TopScan);
            FilterSandbox newTopData = SandboxHelper.RunExternal(ref sandboxConfig, ref inputData, true, (decimal) _cal.Thickness,MainForm.MultiplyFilterLength(), calCopy.ScannerConfiguration.ChannelsToRemove());
            if (newTopData == null) return AbandonShortScan(progress, mb, oldcal);

            calCopy.TopFilteredScan = calCopy.ConvertFilteredDataToList(newTopData.GetData());

            inputData = _cal.ConvertRawDataToFilterVersion(calCopy.BottomScan);
            FilterSandbox newBottomData = SandboxHelper.RunExternal(ref sandboxConfig, ref inputData, true, (decimal)_cal.Thickness, MainForm.MultiplyFilterLength(), calCopy.ScannerConfiguration.ChannelsToRemove());
            if (newBottomData == null) return AbandonShortScan(progress, mb, oldcal);

            calCopy.BottomFilteredScan = calCopy.ConvertFilteredDataToList(newBottomData.GetData());


            calCopy.GeneratePeaks();
            // Both second-pass sandboxes have OverrideByteSave turned off once their data has been
            // read.
            newTopData.OverrideByteSave = false;
            newBottomData.OverrideByteSave = false;            
            // Refreshes the graphs and tables from _cal's first-pass data. This also reassigns
            // _cal to the same object.
            UpdateControlsFromCalibration(_cal);

            progress.IncreaseProgress();

            // redraw colour array with new settings
            _cal.SetColourArray(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
            _cal.SetGreyScaleArray(mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()]);

            // save calibration in data directory


            BinarySerialize.Save(Path.Combine(MainForm.DataLocation2, "CalibrationFiles", _cal.Name + ".fm3cal"), _cal);
            // The second copy goes to the tank's directory, the same path the naming loop checks,
            // so a name used here is refused next time.
            BinarySerialize.Save(Path.GetDirectoryName(mainFrm.activeTank.FileLocation) + "\\\\" + _cal.Name + ".fm3cal", _cal);

            // replace calibration in active tank
            mainFrm.activeTank.CurrentlySelectedCalibration = SearchCalibrationOrAdd(_cal);
            // The colour arrays are set on the tank's stored entry at the returned index as well
            // as on _cal.
            mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].SetColourArray(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
            mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].SetGreyScaleArray(mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()]);


            progress.Hide();
            progress.Dispose();
            progress = null;
            // False tells DoOtherCalibration that calibration finished and it should go on to the
            // validity check.
            return false;
        }


        /// <summary>
        /// Loads a saved .fm3cal file, copies it beside the tank, selects it and configures the
        /// scanner. On cancel it restores the calibration held before the click.
        /// </summary>
        private void BtnLoadCalibration_Click(object sender, EventArgs e)
        {
            // Scanning stays off while loading. It is turned back on after a successful load, or
            // on cancel only when the tank already has calibrations.
            mainFrm.BtnScan.Enabled = false;

            MFLScannerCalibration oldcal = null;
            if (_cal != null)
            {
                oldcal = BinarySerialize.DeepClone(_cal);
            }
            // This empty placeholder has no TopFilteredScan, so UpdateControlsFromCalibration
            // treats it as no calibration loaded.
            _cal = new MFLScannerCalibration {ScannerConfiguration = ScannerBase.Config};
            var fs = new MilaBex.Controls.Forms.FrmLoadFile
                     {
                         Text = Floormap3D.Properties.Resources.PnlCalibrate_BtnLoadCalibration_Click_Load_Calibration
                     };

            var info = new DirectoryInfo(Path.Combine(MainForm.DataLocation2, "CalibrationFiles"));

            fs.InitialDirectory = info.FullName;
            fs.Extension = ".fm3cal";
            fs.ShowFiles = true;
            // With the format argument filled in, this gives "FM3 Calibration
            // (*.fm3cal)|*.fm3cal|All files (*.*)|*.*".
            fs.Filter = string.Format("FM3 Calibration (*{0})|*{0}|All files (*.*)|*.*", ".fm3cal");

            Enabled = false;

            // Only OK and Cancel are handled. Any other result leaves _cal as the empty
            // placeholder and scanning disabled.
            switch (fs.ShowDialog())
            {
                case DialogResult.OK:
                      var progress = new MilaBex.Controls.Forms.FrmGeneralProgressBar();
            progress.SetText(Floormap3D.Properties.Resources.PnlCalibrate_BtnLoadCalibration_Click_Loading_Calibration);
            progress.SetMarkers(1, 4, 1);
                    // When Load returns null, nothing is saved or selected. The progress form
                    // still closes, and the block below refreshes from the tank's current
                    // selection.
                    _cal = BinarySerialize.Load<MFLScannerCalibration>(fs.FileName);
                    if (_cal != null)
                    {
                        // beside the tank, where LoadAllCalibrationFiles reads the tank's calibrations
                        BinarySerialize.Save(Path.Combine(Path.GetDirectoryName(mainFrm.activeTank.FileLocation), _cal.Name + ".fm3cal"), _cal);
                        _cal.SetColourArray(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
                        // The returned index selects the entry that configures the scanner and
                        // receives the colour and grey-scale arrays.
                        mainFrm.activeTank.CurrentlySelectedCalibration = SearchCalibrationOrAdd(_cal);
                        mainFrm.Fm3Scanner.SetConfig(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
                        mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].SetColourArray(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]); ;
                        mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].SetGreyScaleArray(mainFrm.ColourSettings[MainForm.ColourMaps.MFL.ToString()]);
                        progress.IncreaseProgress();
                        UpdateControlsFromCalibration(_cal);
                        progress.IncreaseProgress();
                        mainFrm.BtnScan.Enabled = false;
                        mainFrm.BtnScan.Enabled = true;
                        TankFileHelper.SaveFullTank(MainForm.DataLocation, mainFrm.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                        tpGainTesting.Enabled = true;
                        mainFrm.BtnScan.Enabled = true;
                        pbScanImage.Image = GenerateScanImage(_cal, pbScanImage.Width, pbScanImage.Height);
                    }
                    progress.Hide();
                    progress.Dispose();

                    // The controls are refreshed from the tank's selected entry whenever the tank
                    // lists calibration files. After a failed load this resets _cal to that entry.
                    if (mainFrm.activeTank != null && mainFrm.activeTank.CalibrationFile != null && mainFrm.activeTank.CalibrationFile.Count > 0)
                    {
                        UpdateControlsFromCalibration(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration]);
                    }
                    break;


                case DialogResult.Cancel:
                    // On cancel, scanning is re-enabled only if the tank already holds a
                    // calibration.
                    if (mainFrm.activeTank.Calibration != null && mainFrm.activeTank.Calibration.Count > 0)
                    {
                        mainFrm.BtnScan.Enabled = true;
                        mainFrm.BtnCalibrate.Visible = false;
                    }
                    if (oldcal != null)
                    {
                        _cal = BinarySerialize.DeepClone(oldcal);
                        mainFrm.Fm3Scanner.SetConfig(_cal.ScannerConfiguration);
                    }
                    else
                    {
                        _cal = null;
                    }
                    UpdateControlsFromCalibration(_cal);
                    break;
            }

            fs.Dispose();
            Enabled = true;
        }

        /// <summary>
        /// Shows the given calibration and also stores it in _cal. A missing calibration or one
        /// without filtered data clears _cal instead.
        /// </summary>
        private void UpdateControlsFromCalibration(MFLScannerCalibration cal)
        {
            // A calibration with no TopFilteredScan, such as the placeholder from the load button,
            // counts as no calibration.
            if ((cal == null) || (cal.TopFilteredScan == null))
            {
                BlankGraphs();
                lblCalibration.Text = Floormap3D.Properties.Resources.PnlCalibrate_NoCalLoaded; ;
                _cal = null;
                BtnExportCurve.Enabled = false;
                
                return;
            }

            // The scan image is drawn here in every mode except MFLi3000.
            if (cal != null && MainForm.Mode != MainForm.ProgramMode.MFLi3000)
            {
                pbScanImage.Image = GenerateScanImage(cal, pbScanImage.Width, pbScanImage.Height);
            }
            
            BtnExportCurve.Enabled = true;
            DrawGraph(cal, graphYAxis, graphUnderpole, false);
            if (cal.Name != null)
                lblCalibration.Text = cal.Name + ".fm3cal";
            _cal = cal;

            // The reference calibration returned here fills the second table. A null one leaves
            // that table empty.
            var refcal = UpdateReferenceCal(_cal);

            UValueTable(cal, dGVUValues, LblDGVU);
            UValueTable(refcal, dGVUValuesReference, LblDGVUReference);

        }

        
        /// <summary>
        /// Fills a four-column table of peak values at 20, 40, 60 and 80 percent for one
        /// calibration. Columns are reset and rows cleared on every call, so repeated calls do not
        /// stack rows.
        /// </summary>
        private void UValueTable(MFLScannerCalibration peakCal, DataGridView dgv, System.Windows.Forms.Label lbl)
        {
            dgv.ColumnCount = 4;
            dgv.Columns[0].Name = "Peak";
            dgv.Columns[1].Name = "MFL " + Floormap3D.Properties.Resources.PnlCalibrate_TopTrace;
            dgv.Columns[2].Name = "MFL " + Floormap3D.Properties.Resources.PnlCalibrate_BottomTrace;
            dgv.Columns[3].Name = "STARS " + Floormap3D.Properties.Resources.PnlCalibrate_TopTrace;
            dgv.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgv.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgv.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgv.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            dgv.Rows.Clear();



            // For a null calibration the rows stay cleared and the label keeps its previous text.
            if (peakCal != null)
            {
                lbl.Text = peakCal.Name;

                // Peak entry 2 fills the MFL top and bottom columns and entry 3 fills the STARS
                // top column, so CalibrationPeaksList needs at least four entries.
                dgv.Rows.Add("20%", peakCal.CalibrationPeaksList[2].TopPeak20Value,
                    peakCal.CalibrationPeaksList[2].BottomPeak20Value,
                    peakCal.CalibrationPeaksList[3].TopPeak20Value);

                dgv.Rows.Add("40%", peakCal.CalibrationPeaksList[2].TopPeak40Value,
                    peakCal.CalibrationPeaksList[2].BottomPeak40Value,
                    peakCal.CalibrationPeaksList[3].TopPeak40Value);

                dgv.Rows.Add("60%", peakCal.CalibrationPeaksList[2].TopPeak60Value,
                    peakCal.CalibrationPeaksList[2].BottomPeak60Value,
                    peakCal.CalibrationPeaksList[3].TopPeak60Value);

                dgv.Rows.Add("80%", peakCal.CalibrationPeaksList[2].TopPeak80Value,
                   peakCal.CalibrationPeaksList[2].BottomPeak80Value,
                   peakCal.CalibrationPeaksList[3].TopPeak80Value);
            }

        }

 

    }
}
