/*
 * Lets the user pick an earlier scanner calibration file and places it in a target directory. The
 * caller sets Text, which becomes the title, and TargetDirectory before showing the form. On show,
 * the list control is filled from the target and two fixed data folders. Each selection change
 * deserialises the file to show its plate, coating and scan width figures, and to decide whether
 * Load is allowed in the current program mode. Load copies the file into the target when needed
 * and returns OK with SelectedFile set. Every error path returns with SelectedFile null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Floormap3D.Forms.Controls;
using MilaBex;
using MilaBex.Devices.MFL;
using Floormap3D.Properties;

namespace Floormap3D.Forms
{
    /// <summary>
    /// This form allows the user to find and load a previous calibration.  They might want this if the scanner configuration was changed. 
    /// </summary>
    public partial class FrmLoadCalibration : Form
    {
        /// <summary>
        /// The full path of the chosen calibration file.  This is also copied to the target directory under the same name.
        /// </summary>
        public FileInfo SelectedFile = null;

        /// <summary>
        /// Where to look for/save the calibration file
        /// </summary>
        public DirectoryInfo TargetDirectory = null;

        public FrmLoadCalibration()
        {
            InitializeComponent();
            // There is no window frame, so OnPaint draws the black border instead.
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            this.scrTitle.Text = Text;

            // The search order is TargetDirectory first when it is set, then the CalibrationFiles
            // and Inspections folders under MainForm.DataLocation2.
            List<DirectoryInfo> dirs = new List<DirectoryInfo>();
            if (this.TargetDirectory != null)
            {
                dirs.Add(this.TargetDirectory);
            }
            dirs.Add(new DirectoryInfo(Path.Combine(MainForm.DataLocation2, "CalibrationFiles")));
            dirs.Add(new DirectoryInfo(Path.Combine(MainForm.DataLocation2, "Inspections")));

            this.loadCalibration1.FillFromDirectory(dirs.ToArray());
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.SelectedFile = null;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Take a target X and a selected file Y\a.cal, so fn is X\a.cal. If X is missing, or
        /// X\a.cal exists and is another file, an error is shown and nothing is copied. If X\a.cal
        /// is absent, the file is copied there. If the selection already is X\a.cal, no copy is
        /// made.
        /// </summary>
        private void BtnLoad_Click(object sender, EventArgs e)
        {
            if (this.loadCalibration1.SelectedFile == null)
            {
                MessageBox.Show(Resources.FrmLoadCalibration_SelectFile);
                return;
            }
            SelectedFile = this.loadCalibration1.SelectedFile;

            if (this.TargetDirectory != null)
            {
                string fn = Path.Combine(this.TargetDirectory.FullName, this.SelectedFile.Name);
                
                if (!Directory.Exists(this.TargetDirectory.FullName))
                {
                    MessageBox.Show(Resources.FrmLoadCalibration_TargetNotExisting, Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Closing a modal form without setting DialogResult makes it return Cancel, so
                    // the caller sees Cancel together with a null SelectedFile.
                    this.Close();
                    this.SelectedFile = null;
                    return;
                }

                // These string comparisons are exact, so the same path written in different letter
                // case counts as a different file.
                if (File.Exists(fn) && fn.Equals(this.SelectedFile.FullName) == false)
                {
                    MessageBox.Show(Resources.FrmLoadCalibration_FileExists, Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    this.SelectedFile = null;
                    return;
                }
                else if (this.SelectedFile.FullName.Equals(fn)==false)
                {
                    File.Copy(this.SelectedFile.FullName, fn);
                }
            }
            else
            {
                MessageBox.Show(Resources.FrmLoadCalibration_TargetUnspecified, Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.SelectedFile = null;
                this.Close();
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void loadCalibration1_SelectedCalibrationChanged(object sender, LoadCalibrationEventArgs e)
        {
            // When there is no event data, no file, or a file that no longer exists, the details
            // text is simply cleared.
            if (e == null || e.File == null || File.Exists(e.File.FullName) == false)
            {
                this.tabStopLabelCalibrationInfo.Text = string.Empty;
            }
            else
            {
                try
                {
                    MFLScannerCalibration calibration = BinarySerialize.Load<MFLScannerCalibration>(e.File.FullName);

                    // Metric units show the formatted decimal value; any other unit type shows a
                    // fraction.
                    string thickness = UnitConverter.TargetType == UnitType.Metric ? UnitConverter.FormatTo(calibration.Thickness) : UnitConverter.Fraction(calibration.Thickness);
                    string coating = UnitConverter.TargetType == UnitType.Metric ? UnitConverter.FormatTo(calibration.Coating) : UnitConverter.Fraction(calibration.Coating);
                    string scanwidth = UnitConverter.TargetType == UnitType.Metric ? UnitConverter.FormatTo(calibration.ScannerConfiguration.PreferredScanWidth) : UnitConverter.Fraction(calibration.ScannerConfiguration.PreferredScanWidth);
                    string notice = calibration.TopFilteredScan == null ? "Freescan Calibration" : "";
                    // && binds tighter than ||. In MFLi3000 mode Load is enabled only for a
                    // calibration without TopFilteredScan, and in any other mode only for one that
                    // has it.
                    if (MainForm.Mode == MainForm.ProgramMode.MFLi3000 && calibration.TopFilteredScan == null ||
                        MainForm.Mode != MainForm.ProgramMode.MFLi3000 && calibration.TopFilteredScan != null)
                    {
                        this.BtnLoad.Enabled = true;
                    }
                    else
                    {
                        this.BtnLoad.Enabled = false;
                    }

                    // Each heading and its value sit on separate lines. notice stays empty unless
                    // TopFilteredScan is missing.
                    string inf = string.Format("Calibration\nPlate Thickness\n{0}\nCoating Thickness\n{1}\nRecommended Scan Width\n{2}\n{3}", thickness, coating, scanwidth, notice);

                    this.tabStopLabelCalibrationInfo.Text = inf;
                }
                catch(Exception)
                {
                    // Any failure while loading or formatting the file clears the details and
                    // disables Load, so an unreadable file cannot be chosen.
                    this.tabStopLabelCalibrationInfo.Text = string.Empty;
                    this.BtnLoad.Enabled = false;
                }
            }
        }
    }
}
