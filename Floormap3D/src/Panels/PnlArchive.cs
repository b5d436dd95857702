/*
 * Copies the open inspection's folder to a removable drive, as a zip archive or as a plain copy,
 * and closes the inspection afterwards. The destination path is built from the drive with the most
 * free space and the tank's name. The Archive button starts one of two worker threads: Run7Zip
 * with SevenZipSharp, or RunRoboCopy, which runs robocopy.exe and parses its output. Both threads
 * report back through Invoke into the same progress and finish handlers, so the UI reset after
 * either mode is shared. While a plain copy runs, the Archive button's click handler is swapped by
 * reflection so that the same button cancels it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Floormap3D.Properties;
using SevenZip;
using MilaBex;
using MilaBex.Controls;
using MilaBex.FileFormats.FMTank;
using MilaBex.USBManager;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace Floormap3D.Panels
{
    public partial class PnlArchive : UserControl
    {
        #region Members

        /// <summary>
        /// Main form whose active tank, inspection status and sibling panels this panel reads and
        /// resets.
        /// </summary>
        private readonly MainForm frmMain;
        /// <summary>
        /// Worker thread for the current archive run, running either Run7Zip or RunRoboCopy;
        /// KillRoboCopy aborts it.
        /// </summary>
        private Thread backupThread;
        /// <summary>
        /// robocopy.exe process started by RoboCopy; its standard output drives the progress
        /// display.
        /// </summary>
        private Process roboProcess;
        /// <summary>
        /// Total bytes of every file under the inspection folder, set in OnVisibleChanged and
        /// compared against drive free space in CheckForExternalDrive.
        /// </summary>
        private Int64 _inspectionSize;
        /// <summary>
        /// Zip output stream opened in Run7Zip and closed in compressor_CompressionFinished once
        /// compression ends.
        /// </summary>
        private Stream _zipStream;
        /// <summary>
        /// Set from UI click handlers and read in the finish handler to pick the aborted or the
        /// success message; volatile because the run itself is on a worker thread.
        /// </summary>
        private volatile bool abort;

        /// <summary>
        /// Source of USB add and remove notifications, handled by DoStateChanged.
        /// </summary>
        private UsbManager manager;
        /// <summary>
        /// Current list of USB disks; FromDiskList picks the destination from it.
        /// </summary>
        private UsbDiskCollection disks;

        #endregion

        #region Constructor

        public PnlArchive(MainForm frmMain)
        {
            InitializeComponent();
            this.frmMain = frmMain;
            progressBar2.Value = 0;

            // Takes an initial disk snapshot, then keeps it current through StateChanged, so
            // FromDiskList always works on the latest list.
            manager = new UsbManager();
            disks = manager.GetAvailableDisks();

            manager.StateChanged += new UsbStateChangedEventHandler(DoStateChanged);
        }

        /// <summary>
        /// Points the destination at the disk with the most free space and disables Archive when no
        /// disk is present. For example, with free spaces of 2 GB, 8 GB and 8 GB, the strict
        /// less-than picks index 1: ties keep the earlier disk. If every disk reports zero free
        /// space, index 0 is used.
        /// </summary>
        private void FromDiskList()
        {
            BtnArchive.Enabled = disks.Count > 0;
            if (disks.Count <= 0) return;
            int id = 0;
            ulong size = 0;
            int roomiest = 0;
            for (id = 0; id < disks.Count; id++)
            {
                if (size < disks[id].FreeSpace)
                {
                    size = disks[id].FreeSpace;
                    roomiest = id;
                }
            }
            var info = new DriveInfo(disks[roomiest].Name);
            FillDestination(info);
        }

        /// <summary>
        /// Events with no disk are ignored; otherwise the list is updated by adding the disk or
        /// removing it by name, and the destination is recomputed.
        /// </summary>
        private void DoStateChanged(UsbStateChangedEventArgs e)
        {
            if (e.Disk == null)
            {
                return;
            }

            if (e.State == UsbStateChange.Added)
            {
                disks.Add(e.Disk);
            }
            else if (e.State == UsbStateChange.Removed)
            {
                disks.Remove(e.Disk.Name);
            }
            FromDiskList();
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs when the panel is placed into a parent. The mode decides which saved inspection
        /// location is shown, as "folder\file". For example, "D:\Data\T1\tank.fm" shows
        /// "T1\tank.fm". Plates can only be listed outside MFLi3000 mode.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                string lastImportedInspection = MainForm.Mode != MainForm.ProgramMode.MFLi3000 ? frmMain.InspectionStat.InspectionLocation : frmMain.InspectionStat.MFLiInspectionLocation;
                var fi = new FileInfo(lastImportedInspection);
                TxtBxInspectionLocation.Text = string.Format("{0}\\{1}", fi.Directory.Name, fi.Name);
                BtnListPlates.Visible = MainForm.Mode != MainForm.ProgramMode.MFLi3000;
                FromDiskList();
                progressBar2.Visible = false;
                LblFileName.Visible = false;
            }
        }

        /// <summary>
        /// Runs on every show and hide. It refreshes the operator and company fields and sums the
        /// size of all files under the tank file's folder, including subfolders.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (frmMain.activeTank != null)
            {
                TxtBxOperator.Text = frmMain.activeTank.Operator;
                TxtBxServiceCompany.Text = frmMain.activeTank.ServiceCompany;
                string directory = Path.GetDirectoryName(frmMain.activeTank.FileLocation);

                var di = new DirectoryInfo(directory);
                FileInfo[] rgFiles = di.GetFiles("*.*", SearchOption.AllDirectories);
                _inspectionSize = rgFiles.Sum(file => file.Length);
                // Rounds the exponent down to a multiple of three with integer division. For
                // example, 2,500,000 bytes gives Log10 of about 6.4, truncated to 6, then 6 / 3 *
                // 3 = 6, shown as "2.50MB". 999 bytes gives 2, so power 0 and no prefix, shown as
                // "999.00B".
                int power = ((int)Math.Log10(_inspectionSize) / 3) * 3;
                string orderOfMagnitude = string.Empty;
                switch (power)
                {
                    case 3:
                        {
                            orderOfMagnitude = "k";
                            break;
                        }
                    case 6:
                        {
                            orderOfMagnitude = "M";
                            break;
                        }
                    case 9:
                        {
                            orderOfMagnitude = "G";
                            break;
                        }
                    case 12:
                        {
                            orderOfMagnitude = "T";
                            break;
                        }
                }

                LblFileName.Text = TxtBxDestLocation.Text;
                TxtBxTotalData.Text = string.Format("{0:0.00}{1}B", (_inspectionSize / Math.Pow(10, power)), orderOfMagnitude);
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            frmMain.ShowControl(null);
        }

        /// <summary>
        /// Clears the data source before rebinding so the grid picks up the current plate list,
        /// then shows the plate list panel.
        /// </summary>
        private void BtnListPlates_Click(object sender, EventArgs e)
        {
            frmMain.pnlListPlates.dGVPlates.DataSource = null;
            frmMain.pnlListPlates.dGVPlates.DataSource = frmMain.activeTank.Plates;
            frmMain.pnlListPlates.dGVPlates.Refresh();
            frmMain.pnlListPlates.dGVPlates.Parent.Refresh();
            frmMain.ShowControl(frmMain.pnlListPlates);
        }

        /// <summary>
        /// Closes the inspection. The tank is flagged closed and saved before activeTank is
        /// cleared, because SaveTank needs it. The scan, calibrate and new-plate panels are
        /// recreated, the plate counters are reset to 1, and the saved location for the current
        /// mode is emptied and written to InspStatus.fm3det, so the closed inspection is not
        /// reloaded.
        /// </summary>
        private void BtnFinish_Click(object sender, EventArgs e)
        {
            frmMain.activeTank.InspectionClosed = true;
            TankFileHelper.SaveTank(MainForm.DataLocation, frmMain.activeTank,
                                    MainForm.Mode == MainForm.ProgramMode.MFLi3000);
            frmMain.activeTank = null;
            frmMain.activePlate = null;
            frmMain.ScanConfig = null;
            frmMain.BtnNewInspection.Text = Resources.MainForm_MainForm_New_Inspection;
            frmMain.pnlInspection.Loaded = false;
            frmMain.pnlInspection.TxtBxCustomer.Enabled = true;
            frmMain.pnlInspection.TxtBxTankID.Enabled = true;
            frmMain.pnlInspection.btnGetDate.Enabled = true;
            frmMain.BtnScan.Enabled = false;
            frmMain.BtnCalibrate.Enabled = true;
            frmMain.pnlCalibrate = new PnlCalibrate(frmMain);
            frmMain.pnlNewPlate = new PnlNewPlate(frmMain);
            frmMain.pnlScan = new PnlScan(frmMain);

            frmMain.pnlNewPlate.nLRAnnularNumber.Value = 1;
            frmMain.pnlNewPlate.nLRPlate.Value = 1;
            frmMain.pnlNewPlate.nLRPlateSk.Value = 1;
            frmMain.pnlNewPlate.nLRRow.Value = 1;
            frmMain.pnlNewPlate.nLRRowSk.Value = 1;

            if (MainForm.Mode != MainForm.ProgramMode.MFLi3000)
            {
                frmMain.InspectionStat.InspectionLocation = "";
            }
            else
            {
                frmMain.InspectionStat.MFLiInspectionLocation = "";
            }
            frmMain.InspectionStat.Save(MainForm.DataLocation);

            frmMain.ClearInspection(false);
            frmMain.ShowControl(null);
        }

        /// <summary>
        /// Sets the enabled state of every button. Archive is only enabled when the main form's
        /// Scan button is enabled. It also strips every Click handler from Archive and reattaches
        /// BtnArchive_Click, so the button always returns to starting an archive, even after
        /// KillRoboCopy was attached.
        /// </summary>
        private void EnableAllButtons(bool enable)
        {
            BtnClose.Enabled = enable;
            BtnFinish.Enabled = enable;
            BtnListPlates.Enabled = enable;
            BtnArchive.Enabled = enable && frmMain.BtnScan.Enabled;
            RemoveClickEvent(BtnArchive);
            BtnArchive.Click += BtnArchive_Click;
        }

        /// <summary>
        /// Starts an archive run after the operator confirms. A destination ending in ".zip"
        /// selects compression; any other destination is treated as a folder.
        /// </summary>
        private void BtnArchive_Click(object sender, EventArgs e)
        {
            EnableAllButtons(false);
            abort = false;
            var msg = new FrmMessageBox();

            DialogResult result = msg.Show(
                string.Format(Resources.PnlArchive_Archive_To, TxtBxDestLocation.Text),
                Resources.Dialog_Question, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);
            if (result != DialogResult.Yes)
            {
                EnableAllButtons(true);
                return;
            }
            var driveInfo = new DriveInfo(TxtBxDestLocation.Text.Substring(0, 1));
            try
            {
                if (!TxtBxDestLocation.Text.EndsWith(".zip"))
                {
                    // A new folder is created. An existing folder is deleted recursively and
                    // recreated, but only after a second confirmation, so nothing stale from an
                    // earlier copy remains.
                    if (!Directory.Exists(TxtBxDestLocation.Text))
                    {
                        Directory.CreateDirectory(TxtBxDestLocation.Text);
                    }
                    else
                    {
                        var m = new FrmMessageBox();

                        DialogResult r = m.Show(
                            Resources.PnlArchive_Archive_Exists,
                            Resources.Dialog_Question, MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question);
                        if (r == DialogResult.No)
                        {
                            BtnArchive.Text = Resources.PnlArchive_compressor_CompressionFinished_Archive;
                            RemoveClickEvent(BtnArchive);
                            EnableAllButtons(true);
                            return;
                        }
                        Directory.Delete(TxtBxDestLocation.Text, true);
                        Directory.CreateDirectory(TxtBxDestLocation.Text);
                    }
                }
                else
                {
                    // An existing zip is deleted after confirmation, so the new archive never
                    // appends to an old one.
                    if (File.Exists(TxtBxDestLocation.Text))
                    {
                        var m = new FrmMessageBox();

                        DialogResult r = m.Show(
                            Resources.PnlArchive_Archive_Exists,
                            Resources.Dialog_Question, MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question);
                        if (r == DialogResult.No)
                        {
                            BtnArchive.Text = Resources.PnlArchive_compressor_CompressionFinished_Archive;
                            RemoveClickEvent(BtnArchive);
                            EnableAllButtons(true);
                            return;
                        }
                        File.Delete(TxtBxDestLocation.Text);
                    }
                }

                var fi = new FileInfo(frmMain.activeTank.FileLocation);
                // Removes BtnArchive_Click before the worker starts, so further clicks cannot
                // start a second run.
                RemoveClickEvent(BtnArchive);
                progressBar2.Visible = true;
                LblFileName.Visible = true;
                if (!cbCompressed.Checked)
                {

                    // For a plain copy, the Archive button becomes the cancel button.
                    BtnArchive.Click += KillRoboCopy;
                    BtnArchive.Enabled = true;
                    if (fi.Directory != null)
                    {
                        backupThread = new Thread(RunRoboCopy);
                        // The worker receives the tank file and the destination as an object
                        // array, in that order; both workers unpack it the same way.
                        backupThread.Start(new object[] { fi, TxtBxDestLocation.Text });
                    }
                }
                else
                {
                    backupThread = new Thread(Run7Zip);
                    backupThread.Start(new object[] { fi, TxtBxDestLocation.Text });
                    BtnArchive.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                var error = new FrmMessageBox();
                error.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                BtnArchive.Text = Resources.PnlArchive_compressor_CompressionFinished_Archive;
                EnableAllButtons(true);
            }
        }


        /// <summary>
        /// Sets the abort flag only; the finish handler reads it to show the aborted message and
        /// remove the partial output.
        /// </summary>
        private void KillZip(object sender, EventArgs e)
        {
            abort = true;
        }

        /// <summary>
        /// Sets the abort flag and, only while the worker is in the Running state, kills robocopy,
        /// aborts the worker thread and restores the buttons and the progress display.
        /// </summary>
        private void KillRoboCopy(object sender, EventArgs e)
        {
            abort = true;
            if (backupThread == null)
            {
                return;
            }
            if (backupThread.ThreadState == System.Threading.ThreadState.Running)
            {
                if (roboProcess != null)
                {
                    try
                    {
                        roboProcess.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    catch (Win32Exception)
                    {
                    }
                }
                backupThread.Abort();
                RemoveClickEvent(BtnArchive);
                EnableAllButtons(true);
                ResetProgress();
            }
        }

        /// <summary>
        /// Hides and clears the progress bar and the file name label.
        /// </summary>
        private void ResetProgress()
        {
            progressBar2.Value = 0;
            progressBar2.Visible = false;
            LblFileName.Visible = false;
            LblFileName.Text = string.Empty;
        }

        /// <summary>
        /// Worker-thread body for compressed archives. The whole folder holding the tank file is
        /// deflated at the fast level into a new zip file, and the folder itself is kept as the
        /// archive root. The stream is left open here because compressor_CompressionFinished closes
        /// it. A thread abort is swallowed so the thread ends quietly; any other failure closes the
        /// stream, is shown and resets the panel.
        /// </summary>
        private void Run7Zip(object arguments)
        {
            try
            {
                var args = arguments as object[];
                var fi = args[0] as FileInfo;
                var zipLocation = args[1] as string;
                if (fi == null)
                {
                    return;
                }
                if (fi.Directory == null)
                {
                    return;
                }

                var compressor = new SevenZipCompressor
                    {
                        ArchiveFormat = OutArchiveFormat.Zip,
                        CompressionMethod = CompressionMethod.Deflate,
                        CompressionLevel = CompressionLevel.Fast,
                        PreserveDirectoryRoot = true
                    };
                compressor.FileCompressionStarted += compressor_FileCompressionStarted;
                compressor.CompressionFinished += compressor_CompressionFinished;
                compressor.Compressing += compressor_Compressing;

                _zipStream = new FileStream(zipLocation, FileMode.Create);
                compressor.CompressDirectory(fi.DirectoryName, _zipStream);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                if (_zipStream != null)
                {
                    _zipStream.Close();
                }
                Invoke(new MethodInvoker(() =>
                    {
                        var error = new FrmMessageBox();
                        error.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ResetProgress();
                        BtnArchive.Text = Resources.PnlArchive_compressor_CompressionFinished_Archive;
                        EnableAllButtons(true);
                    }));
            }
        }

        /// <summary>
        /// Worker-thread body for plain copies. Robocopy exit codes 0 and 1 mean nothing needed
        /// copying or files were copied without failure, so both count as success. Other codes are
        /// shown as an error, except -1. Whatever the result, the final Invoke resets the Archive
        /// caption and re-enables the buttons on the UI thread.
        /// </summary>
        private void RunRoboCopy(object arguments)
        {
            var args = arguments as object[];
            var fi = args[0] as FileInfo;
            var destLocation = args[1] as string;
            if (fi == null)
            {
                return;
            }
            if (fi.Directory == null)
            {
                return;
            }
            int ret = RoboCopy(fi.Directory.FullName, destLocation);
            // The finish handler runs only after robocopy exits with a success code, so its
            // message matches the result.
            if (ret == 0 || ret == 1)
            {
                var fa = new FileNameEventArgs(string.Format("Finished!"), 0);
                Invoke(new MethodInvoker(() => compressor_CompressionFinished(null, fa)));
                var method = new MethodInvoker(() => EnableAllButtons(true));
                Invoke(method);
            }
            else
            {
                Invoke(new MethodInvoker(ResetProgress));
                if (ret != -1)
                {
                    MessageBox.Show(string.Format("Error Code {0} occured while copying.", ret));
                }
            }
            Invoke(new MethodInvoker(() =>
                                                     {
                                                         BtnArchive.Text =
            Resources.PnlArchive_compressor_CompressionFinished_Archive;
                                                         EnableAllButtons(true);
                                                     }));
        }

        /// <summary>
        /// Recursively copies the files of a folder, then its subfolders, creating destination
        /// folders as needed and showing each name in the label. File.Copy without overwrite throws
        /// if a destination file already exists.
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destFolder, ref Label label)
        {
            if (!Directory.Exists(destFolder))
                Directory.CreateDirectory(destFolder);

            foreach (string file in Directory.GetFiles(sourceFolder))
            {
                string name = System.IO.Path.GetFileName(file);
                string dest = System.IO.Path.Combine(destFolder, name);
                label.Text = name;
                File.Copy(file, dest);
            }
            foreach (string folder in Directory.GetDirectories(sourceFolder))
            {
                string name = System.IO.Path.GetFileName(folder);
                string dest = System.IO.Path.Combine(destFolder, name);
                label.Text = name;
                PnlArchive.CopyFolder(folder, dest, ref label);
            }
        }

        /// <summary>
        /// SevenZip progress callback, marshalled to the UI thread; the percentage is truncated to
        /// int for the progress bar.
        /// </summary>
        private void compressor_Compressing(object sender, ProgressEventArgs e)
        {
            Invoke(new MethodInvoker(
                                               () => progressBar2.Value = (int)e.PercentDone));
        }

        /// <summary>
        /// Shared end-of-run handler, called by SevenZip and also by RunRoboCopy once robocopy
        /// exits with a success code. It closes the zip stream if one exists. On abort, it tries to delete the
        /// destination as a file and ignores any failure. It then hides progress and restores the
        /// Archive button to its starting handler and caption.
        /// </summary>
        private void compressor_CompressionFinished(object sender, EventArgs e)
        {
            Invoke(new MethodInvoker(() =>
                                                     {
                                                         var msg = new FrmMessageBox();
                                                         if (_zipStream != null)
                                                         {
                                                             _zipStream.Close();
                                                         }
                                                         if (!abort)
                                                         {
                                                             msg.Show(string.Format(Resources.PnlArchive_compressor_CompressionFinished_Successfully_archived_to_, TxtBxDestLocation.Text), Resources.PnlArchive_compressor_CompressionFinished_Information,
                                                             MessageBoxButtons.OK, MessageBoxIcon.Information);
                                                         }
                                                         else
                                                         {
                                                             msg.Show(Resources.Dialog_Aborted, Resources.PnlArchive_compressor_CompressionFinished_Information,
                                                             MessageBoxButtons.OK, MessageBoxIcon.Information);

                                                             try
                                                             {
                                                                 File.Delete(TxtBxDestLocation.Text);
                                                             }
                                                             catch (Exception)
                                                             {
                                                                 // ignored
                                                             }
                                                         }
                                                         ResetProgress();
                                                         RemoveClickEvent(BtnArchive);
                                                         BtnArchive.Text =
                                                             Resources.PnlArchive_compressor_CompressionFinished_Archive;
                                                         EnableAllButtons(true);
                                                     }));
        }

        /// <summary>
        /// Shows the current file name and progress. RoboCopy reuses it with made-up arguments that
        /// carry a "file x of y" text.
        /// </summary>
        private void compressor_FileCompressionStarted(object sender, FileNameEventArgs e)
        {
            Invoke(new MethodInvoker(() =>
                                                     {
                                                         progressBar2.Value = (int)e.PercentDone;
                                                         LblFileName.Text = e.FileName;
                                                     }));
        }

        /// <summary>
        /// Used when the compression option changes. It takes the first ready removable drive, not
        /// the largest one, rebuilds the destination on it, and checks that there is room. A
        /// compressed archive only needs more than one eighth of the inspection size free. For
        /// example, an 800 MB inspection needs more than 800 MB free for a plain copy, but only
        /// more than 100 MB for a zip.
        /// </summary>
        private Boolean CheckForExternalDrive()
        {
            DriveInfo extDrive =
                DriveInfo.GetDrives().FirstOrDefault(
                    drive => drive.IsReady && drive.DriveType == DriveType.Removable);

            if (extDrive == null)
            {
                var msg = new FrmMessageBox();

                msg.Show(Resources.PnlArchive_cbSaveExternal_CheckedChanged_External_Drive_not_found, Resources.Dialog_Error, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                BtnArchive.Enabled = false;
                return false;
            }
            BtnArchive.Enabled = frmMain.BtnScan.Enabled;

            if (frmMain.activeTank == null)
            {
                return false;
            }
            FillDestination(extDrive);
            if ((!cbCompressed.Checked && extDrive.AvailableFreeSpace <= _inspectionSize) || (cbCompressed.Checked && 8 * extDrive.AvailableFreeSpace <= _inspectionSize))
            {
                BtnArchive.Enabled = false;
                var msg = new FrmMessageBox();

                msg.Show(Resources.PnlArchive_Not_Enough_Space, Resources.Dialog_Error, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Destination is the drive root joined with the tank's name, with ".zip" added when
        /// compression is checked. For example, root "E:\" and name "T1" give "E:\T1.zip". Nothing
        /// changes when no tank is active.
        /// </summary>
        private void FillDestination(DriveInfo extDrive)
        {
            if (frmMain.activeTank == null)
            {
                return;
            }
            TxtBxDestLocation.Text = Path.Combine(extDrive.RootDirectory.FullName, frmMain.activeTank.GetName());
            if (cbCompressed.Checked)
            {
                TxtBxDestLocation.Text += ".zip";
            }
        }

        private int RoboCopy(string srcFold, string destFold)
        {
            // /E copies subfolders, including empty ones. /COPY:DAT keeps data, attributes and
            // timestamps. /W:0 /R:0 give no retries and no waiting. /NJH /NJS drop the job header
            // and summary, so the output is mostly per-file lines.
            string arguments = "\"" + srcFold + "\" \"" + destFold + "\" /E /ETA /NJS /NJH /COPY:DAT /W:0 /R:0";

            var pInfo = new ProcessStartInfo
                {
                    WorkingDirectory = @".\RoboCopy\",
                    Arguments = arguments,
                    FileName = "robocopy.exe",
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
            UseShellExecute = false

                };
            // Mono looks for a program in the current folder and $PATH only, not beside this one, and keeps the
            // working folder's last '\' (so chdir fails): it starts the robocopy stand-in the build puts here.
            if (Type.GetType("Mono.Runtime") != null)
            {
                pInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pInfo.FileName);
                pInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            }

            roboProcess = new Process { StartInfo = { CreateNoWindow = true } };
            roboProcess.StartInfo = pInfo;
            roboProcess.Start();

            int numberOfFiles = Directory.EnumerateFiles(srcFold, "*.*", SearchOption.AllDirectories).Select(file => file).Count() * 2;

            int i = 1;
            while (roboProcess.StandardOutput.EndOfStream == false)
            {
                // Lines are only read when characters are waiting; the loop ends when robocopy
                // closes its output.
                if (roboProcess.StandardOutput.Peek() <= 0)
                {
                    continue;
                }

                string line = roboProcess.StandardOutput.ReadLine();
                if (line != null)
                {
                    var fi = new FileNameEventArgs(string.Format(Resources.PnlArchive_Save_File_Of, i, numberOfFiles), (byte)Math.Min(100, 100.0 * i / numberOfFiles));
                    var method = new MethodInvoker(() => compressor_FileCompressionStarted(null, fi));
                    Invoke(method);

                    // Percentage lines update the display without advancing the counter, so the
                    // count follows file lines only.
                    if (!line.Contains("%"))
                    {
                        i++;
                    }
                }
            }
            roboProcess.WaitForExit();
            int exitCode = roboProcess.ExitCode;
            roboProcess.Dispose();
            return exitCode;
        }


        /// <summary>
        /// Drops every Click handler from the button at once. It reads the non-public static
        /// EventClick key of Control and the non-public Events list, then removes the whole
        /// delegate stored under that key.
        /// </summary>
        private void RemoveClickEvent(Button b)
        {
            FieldInfo f1 = typeof(Control).GetField("EventClick",
              System.Reflection.BindingFlags.Static |
              System.Reflection.BindingFlags.NonPublic)
              ?? typeof(Control).GetField("ClickEvent", BindingFlags.Static | BindingFlags.NonPublic); // Mono's name

            object obj = f1.GetValue(b);
            PropertyInfo pi = b.GetType().GetProperty("Events",
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance);

            var list = (EventHandlerList)pi.GetValue(b, null);
            list.RemoveHandler(obj, list[obj]);
        }

        #endregion

        /// <summary>
        /// Toggling compression rebuilds the destination, adding or removing ".zip", and rechecks
        /// free space against the new requirement.
        /// </summary>
        private void cbCompressed_CheckedChanged(object sender, EventArgs e)
        {
            CheckForExternalDrive();
        }
    }
}
