/*
 * Finds calibration files in a folder, parses each file name for a plate thickness and a coating,
 * loads the file, and fills two linked drop-downs: distinct thicknesses, and the coatings for the
 * chosen thickness. GetFilenames must run first, because it starts the chain PopulateFiles →
 * PopulateThickness that builds _configs and the bound tables. Each coating row's ConfigId is its
 * index in _configs, and SetGainBoxes and BtnAccept_Click both look the config up by that index.
 * In MFLi3000 mode the two gains can be edited, either on a 0–40 slider scale or as raw 0–4095
 * values. Accept raises ThickCoatAcc, stores a new adapter in Config and closes with OK; Cancel
 * raises ThickCoatCan and closes with Cancel.
 */
namespace Floormap3D.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Floormap3D.Properties;
    using NLog;
    using MilaBex;
    using MilaBex.Controls;
    using MilaBex.Controls.NumericKeyboard;
    using MilaBex.Controls.Universal;
    using MilaBex.Devices.MFL;

    public delegate void ThicknessCoatingAccept(double thickness, double coating, MFLConfig config);
    public delegate void ThicknessCoatingCancel();

    public partial class FrmSetCalibrationFile : Form
    {
        public FrmSetCalibrationFile()
        {
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Assigned only in BtnAccept_Click, so it stays null after Cancel.
        /// </summary>
        public MFLConfigListAdapter Config;

        private Logger logger = LogManager.GetLogger("FrmSetCalibrationFile");

        // Calibration files
        private List<string> _files;
        /// <summary>
        /// Rebuilt on every PopulateFiles; a row's ConfigId in dbConfigs is its position here.
        /// </summary>
        private List<MFLConfigListAdapter> _configs;

        // Database to bind combo lists to
        private DataTable dbThickness;
        private DataTable dbConfigs;
        /// <summary>
        /// PopulateThickness replaces this view, and cbThickness_SelectedIndexChanged changes its
        /// row filter.
        /// </summary>
        private DataView vwCoating = new DataView();

        // Event code
        #region
        public event ThicknessCoatingAccept ThickCoatAcc;
        public event ThicknessCoatingCancel ThickCoatCan;
        #endregion

        #region import windows dll in order to bring to front
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion

        /// <summary>
        /// In MFLi3000 mode, Advanced is checked but hidden, so the gains group shows through
        /// chkBxGain_CheckedChanged. In other modes it is unchecked and the gains stay hidden.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            // On shown, initialize forms attributes.
            var mode = MainForm.Mode;
            if (mode == MainForm.ProgramMode.MFLi3000)
            {
                chkBoxAllThicknesses.Checked = false;
                chkBoxAllThicknesses.Visible = false;

                chkBxAdvanced.Checked = true;
                chkBxAdvanced.Visible = false;
            }
            else
            {
                chkBoxAllThicknesses.Checked = false;
                chkBoxAllThicknesses.Visible = true;

                chkBxAdvanced.Checked = false;
                chkBxAdvanced.Visible = false;
            }

            base.OnShown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The form has no border, so a one-pixel frame is drawn; subtracting one from Width
            // and Height keeps the right and bottom edges inside the client area.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
        }

        /// <summary>
        /// Searches only the top level of the folder, and the list it builds is reused each time
        /// All Thicknesses is toggled.
        /// </summary>
        public void GetFilenames(string location)
        {
            _files = Directory.GetFiles(location, "*.fm3conf").ToList();

            PopulateFiles();
        }

        /// <summary>
        /// The two named groups are numbered 1 (thick) and 2 (coat). The scale turns the parsed
        /// values into millimetres: "Plate0.5in_Coating0.125in" gives 12.7 and 3.175. Invariant
        /// culture makes the dot the decimal separator.
        /// </summary>
        private void AddConfigToList(Match match, MFLConfig config, string file, decimal scale)
        {
            Group plate = match.Groups[1];
            Group coat = match.Groups[2];

            _configs.Add(new MFLConfigListAdapter(config, file, decimal.Parse(plate.Value, CultureInfo.InvariantCulture) * scale,
                                                               decimal.Parse(coat.Value, CultureInfo.InvariantCulture) * scale));
        }

        private void PopulateFiles()
        {
            _configs = new List<MFLConfigListAdapter>();

            // Each group takes digits around an optional dot, so "Plate6.35mm_Coating2mm.fm3conf"
            // captures 6.35 and 2.
            var mmFilePattern = new Regex(".*Plate(?<thick>\\d*\\.*\\d*)mm_Coating(?<coat>\\d*\\.*\\d*)mm.fm3conf");
            var inchFilePattern = new Regex(".*Plate(?<thick>\\d*\\.*\\d*)in_Coating(?<coat>\\d*\\.*\\d*)in.fm3conf");

            foreach (var file in _files)
            {
                var mm = mmFilePattern.Match(file);
                var inch = inchFilePattern.Match(file);

                // A file is loaded only if its name matches one of the patterns; other files are
                // skipped.
                if (mm.Success || inch.Success)
                {
                    var config = XmlGeneric.LoadFromFile<MFLConfig>(file);

                    // A file is listed only in its own unit, unless All Thicknesses is checked,
                    // which lists both kinds.
                    if (mm.Success)
                        if (chkBoxAllThicknesses.Checked || UnitConverter.TargetType == UnitType.MilliMeter)
                            AddConfigToList(mm, config, file, 1M);

                    if (inch.Success)
                        if (chkBoxAllThicknesses.Checked || UnitConverter.TargetType == UnitType.Inch)
                            AddConfigToList(inch, config, file, 25.4M);
                }
            }

            PopulateThickness();
        }

        private void PopulateThickness()
        {
            // Thicknesses are in millimetres, so metric and imperial files with the same value
            // share one entry. Ids follow ascending order, so id 0 is the thinnest plate.
            var thickDistinct = _configs.Select(con => con.Thickness).Distinct().OrderBy(p => p).ToList();
            var thickIds = new Dictionary<decimal, int>();
            // Used only on the non-inch branches; inch values are shown through
            // UnitConverter.Fraction instead.
            var dec = ((UnitConverter.TargetType == UnitType.MilliMeter) ? "0.0" : "0.00");
            var count = 0;

            dbThickness = new DataTable("Thicknesses");
            dbThickness.Columns.Add("ThickId", typeof(int));
            dbThickness.Columns.Add("Thickness", typeof(decimal));
            dbThickness.Columns.Add("ThicknessUnit", typeof(string));

            foreach (var thick in thickDistinct)
            {
                if (UnitConverter.TargetType != UnitType.Inch)
                    dbThickness.Rows.Add(count, thick, (UnitConverter.ConvertTo(((double)thick)).ToString(dec) + UnitConverter.TargetUnit));
                else
                    dbThickness.Rows.Add(count, thick, UnitConverter.Fraction(((double)thick)));

                thickIds.Add(thick, count);
                count++;
            }

            cbCoating.DataSource = null;
            cbThickness.DataSource = dbThickness;
            cbThickness.DisplayMember = "ThicknessUnit";
            cbThickness.ValueMember = "ThickId";


            // Rows are added in _configs order with count starting at 0, so ConfigId equals the
            // list index.
            dbConfigs = new DataTable("Configs");
            dbConfigs.Columns.Add("ConfigId", typeof(int));
            dbConfigs.Columns.Add("ThickId", typeof(int));
            dbConfigs.Columns.Add("Thickness", typeof(decimal));
            dbConfigs.Columns.Add("Coating", typeof(decimal));
            dbConfigs.Columns.Add("CoatingUnit", typeof(string));
            dbConfigs.Columns.Add("FileName", typeof(string));

            count = 0;
            foreach (var conf in _configs)
            {
                if (UnitConverter.TargetType != UnitType.Inch)
                    dbConfigs.Rows.Add(count, thickIds[conf.Thickness], conf.Thickness, conf.Coating, (UnitConverter.ConvertTo(((double)conf.Coating)).ToString(dec) + UnitConverter.TargetUnit), conf.FileName);
                else
                    dbConfigs.Rows.Add(count, thickIds[conf.Thickness], conf.Thickness, conf.Coating, UnitConverter.Fraction(((double)conf.Coating)), conf.FileName);

                count++;
            }

            vwCoating = new DataView(dbConfigs);
            // Starts with id 0, the thinnest plate, to match the first item that cbThickness
            // shows. With no files, both lists are empty.
            vwCoating.RowFilter = "ThickId = 0";
            vwCoating.Sort = "Coating";
            cbCoating.DataSource = vwCoating;
            cbCoating.ValueMember = "ConfigId";
            cbCoating.DisplayMember = "CoatingUnit";
        }

        /// <summary>
        /// Reads the selected config's Gain[1] and Gain[3] into the text boxes and sliders. On the
        /// slider scale a gain of 2048 becomes (int)(40*2048/4095) = 20.
        /// </summary>
        private void SetGainBoxes()
        {
            if (cbCoating.SelectedValue != null)
            {
                var configId = 0;
                // While the data is being bound, SelectedValue can be a DataRowView rather than
                // the int ConfigId, so both cases are handled.
                if (cbCoating.SelectedValue is int)
                    configId = (int)cbCoating.SelectedValue;
                else if (cbCoating.SelectedValue is DataRowView)
                {
                    var rowView = cbCoating.SelectedValue as System.Data.DataRowView;
                    configId = (int)rowView["ConfigId"];
                }

                MFLConfigListAdapter mflCon = _configs[configId];

                nLRMFLGain.Value = (int)(40 * mflCon.Config.Gain[1] / 4095d);
                nLRSTARSGain.Value = (int)(40 * mflCon.Config.Gain[3] / 4095d);

                txtBxMFL.Text = mflCon.Config.Gain[1].ToString();
                txtBxSTARS.Text = mflCon.Config.Gain[3].ToString();

                // Shows the stored millimetre values in the current unit.
                txtBxCoating.Text = UnitConverter.ConvertToString((double)mflCon.Coating);
                txtBxThickness.Text = UnitConverter.ConvertToString((double)mflCon.Thickness);
            }
        }

        #region event code for the drop down boxes

        /// <summary>
        /// Wired to both SelectedIndexChanged and SelectedValueChanged, so one change can run this
        /// twice. A null value means nothing is selectable, so Accept and the coating list are
        /// disabled.
        /// </summary>
        private void cbThickness_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbThickness.SelectedValue != null)
            {
                vwCoating.RowFilter = string.Format("ThickId = {0}", cbThickness.SelectedValue);
                SetGainBoxes();
                BtnAccept.Enabled = true;
                cbCoating.Enabled = true;
            }
            else
            {
                BtnAccept.Enabled = false;
                cbCoating.Enabled = false;
            }
       }

        /// <summary>
        /// Raise the thickness and coating selected event
        /// </summary>
        private void BtnAccept_Click(object sender, EventArgs e)
        {
            // ConfigId is both the coating list's value and the index into _configs.
            var configId = (int)cbCoating.SelectedValue;
            MFLConfigListAdapter mflCon = _configs[configId];

            // Writes the edited gains into the config that _configs holds. Gain[2] also gets the
            // MFL value. If a parse fails, it is only logged: gains assigned before the failure
            // keep their new values, and the rest keep the old ones.
            if (MainForm.Mode == MainForm.ProgramMode.MFLi3000)
            {
                try
                {
                    mflCon.FileName = string.Empty;
                    mflCon.Config.Gain[1] = ushort.Parse(txtBxMFL.Text);
                    mflCon.Config.Gain[3] = ushort.Parse(txtBxSTARS.Text);
                    mflCon.Config.Gain[2] = ushort.Parse(txtBxMFL.Text);
                }
                catch (Exception exc)
                {
                    logger.TraceException("gains", exc);
                }
            }

            // Handlers get thickness and coating in millimetres as doubles, plus the config object
            // itself.
            if (ThickCoatAcc != null)
                ThickCoatAcc((double)mflCon.Thickness, (double)mflCon.Coating, mflCon.Config);

            DialogResult = DialogResult.OK;
            // The copy constructor runs the config through XmlGeneric.DeepClone and leaves
            // FileName empty.
            Config = new MFLConfigListAdapter(mflCon);

            Close();
        }

        private string GenerateFilename()
        {
            return "Plate" + cbThickness.SelectedText + "mm_Coating" + cbCoating.SelectedText + "mm.fm3conf";
        }

        /// <summary>
        /// Raises the cancel event only if a handler is attached.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {

            // Raise the cancelled event if anything else is registered
            if (ThickCoatCan != null)
                ThickCoatCan();

            DialogResult = DialogResult.Cancel;

            Close();
        }
        #endregion

        /// <summary>
        /// Keeps the dialog above other windows for the touch-screen flow.
        /// </summary>
        private void FrmSetCalibrationFile_Load(object sender, EventArgs e)
        {
            TopMost = true;
        }

        #region Code for UI checkboxes
        /// <summary>
        /// Filters the file list already read again, and rebinding both combos resets the selection
        /// to the thinnest plate.
        /// </summary>
        private void chkBoxAllThicknesses_CheckedChanged(object sender, EventArgs e)
        {
            PopulateFiles();
        }

        private void cbCoating_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetGainBoxes();
        }

        /// <summary>
        /// Gains are visible only while Advanced is checked.
        /// </summary>
        private void chkBxGain_CheckedChanged(object sender, EventArgs e)
        {
            grpBxGains.Visible = chkBxAdvanced.Checked;
        }
        #endregion

        #region texbox code events (keyboard)
        /// <summary>
        /// Gains; Event to create the numeric keyboard
        /// </summary>
        void txtBxGain_Click(object sender, EventArgs e)
        {
            // Whole numbers only, bounded to the 0–4095 gain range that nLRGain_ValueChanged also
            // produces.
            var numKeyBoard = new FrmNumericKeyboard(sender as Control);
            numKeyBoard.EnablePoint = false;
            var control = (sender as Control);
            numKeyBoard.Value = Decimal.Parse(control.Text);
            numKeyBoard.CheckBounds = true;
            numKeyBoard.Minimum = 0;
            numKeyBoard.Maximum = 4095;
            numKeyBoard.ShowDialog();
            numKeyBoard.Dispose();
        }

        /// <summary>
        /// Thickness and Coating; Event to create the numeric keyboard
        /// </summary>
        void txtBxThicknessCoat_Click(object sender, EventArgs e)
        {
            var numKeyBoard = new FrmNumericKeyboard(sender as Control);
            numKeyBoard.EnablePoint = true;

            var control = (sender as Control);

            numKeyBoard.Value = Decimal.Parse(control.Text);
            numKeyBoard.CheckBounds = true;

            // The limits are set in millimetres and converted to the display unit: thickness from
            // 0.1875 in (4.7625 mm) up to 16, coating from 0 up to 0.25 in (6.35 mm).
            if (sender.Equals(txtBxThickness))
            {
                numKeyBoard.Minimum = (decimal)UnitConverter.ConvertTo(0.1875 * 25.4);
                numKeyBoard.Maximum = (decimal)UnitConverter.ConvertTo(16);
            }
            else if (sender.Equals(txtBxCoating))
            {
                numKeyBoard.Minimum = (decimal)UnitConverter.ConvertTo(0);
                numKeyBoard.Maximum = (decimal)UnitConverter.ConvertTo(0.25 * 25.4);
            }

            numKeyBoard.ShowDialog();
            numKeyBoard.Dispose();
        }
        #endregion

        #region Code for updating the textboxes with teh upncoming values
        private void nLRGain_ValueChanged(object sender, EventArgs e)
        {
            var nlr = (sender as NumericLeftRight);

            if (nlr == null) return;

            // Maps the 0–40 slider back to the gain range: 40 gives 4095, and 20 gives (int)2047.5
            // = 2047.
            var value = ((int)(4095 * nlr.Value / 40d)).ToString();

            if (sender.Equals(nLRMFLGain))
                txtBxMFL.Text = value;
            else if (sender.Equals(nLRSTARSGain))
                txtBxSTARS.Text = value;
        }
        #endregion

        #region MFL Config listadapter

        /// <summary>
        /// Thickness and Coating always hold millimetres, whatever unit the file name used.
        /// </summary>
        public class MFLConfigListAdapter
        {
            public MFLConfig Config;
            public decimal Thickness;
            public decimal Coating;
            public string FileName;

            #region Nice displayed thickness and coating based on unit and class
            public string ThicknessDisplay
            {
                // Converts to the current unit and formats it with the converter's own format
                // string.
                get { return UnitConverter.ConvertTo((double)Thickness).ToString((string)UnitConverter.TargetFormat) + UnitConverter.TargetUnit; }
            }

            public string CoatingDisplay
            {
                get { return UnitConverter.ConvertTo((double)Coating).ToString((string)UnitConverter.TargetFormat) + UnitConverter.TargetUnit; }
            }
            #endregion

            public MFLConfigListAdapter(MFLConfig config, string file, decimal thickness, decimal coating)
            {
                Config = config;
                FileName = file;
                Thickness = thickness;
                Coating = coating;
            }

            /// <summary>
            /// Copies thickness and coating, passes the config through XmlGeneric.DeepClone, and
            /// clears FileName.
            /// </summary>
            public MFLConfigListAdapter(MFLConfigListAdapter c)
            {
                Config = XmlGeneric.DeepClone<MFLConfig>(c.Config);
                Thickness = c.Thickness;
                Coating = c.Coating;
                FileName = string.Empty;
            }
        }
        #endregion
    }
}
