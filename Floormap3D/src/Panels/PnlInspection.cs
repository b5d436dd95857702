/*
 * Collects the inspection details for one storage tank and turns them into the host form's active
 * tank record, which is saved to disk under the data location. When the panel gets a parent,
 * OnParentChanged fills the fields either from the existing active tank (locking its identity
 * fields) or from a fresh tank, and hides the dimension, calibration and compass controls in
 * MFLi3000 mode. Edits go through modal on-screen keyboards that clear Loaded, so the next
 * Continue saves again. BtnContinue_Click then uses Loaded and whether an active tank exists to
 * choose between updating that tank, creating or overwriting a new one, or saving only compass and
 * unit changes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Floormap3D.Forms;
using MilaBex.Controls;
using MilaBex.Controls.Forms;
using MilaBex.Controls.Keyboard;
using MilaBex.Controls.NumericKeyboard;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;

namespace Floormap3D.Panels
{
    public sealed partial class PnlInspection : UserControl
    {
        /// <summary>
        /// Host form; its activeTank, scanner, scan configuration, buttons and ShowControl are read
        /// and changed throughout the panel.
        /// </summary>
        private MainForm mainFrm;
        /// <summary>
        /// Set true once the current field values have been saved as the active tank; every
        /// keyboard edit sets it back to false, and BtnContinue_Click branches on it.
        /// </summary>
        public bool Loaded;
        /// <summary>
        /// Tank built from the fields for a new inspection; it is kept after Continue so a later
        /// Continue that finds Loaded set but no active tank can adopt it.
        /// </summary>
        private Tank tempTank;

        /// <summary>
        /// DoubleBuffered is set before InitializeComponent so the controls are created on a
        /// double-buffered surface.
        /// </summary>
        public PnlInspection(MainForm mainFrm)
        {
            DoubleBuffered = true;
            InitializeComponent();
            this.mainFrm = mainFrm;
			
            // Error icons never blink. Clear removes the per-control error texts applied from
            // resources, then ValidateChildren raises Validating on every child, so empty required
            // boxes are marked at once.
            errProvForm.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errProvForm.SetIconAlignment(TxtBxServiceCompany, ErrorIconAlignment.MiddleLeft);
            errProvForm.Clear();
            ValidateChildren();
        }

        /// <summary>
        /// Runs both when the panel is shown (given a parent) and when it is removed (parent set to
        /// null), and does different work in each case.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (Parent != null)
            {
                // In MFLi3000 mode every dimension, overlap, calibration and compass control is
                // hidden; in other modes all are shown.
                bool visible = MainForm.Mode != MainForm.ProgramMode.MFLi3000;
                grpBoxCalibration.Visible = visible;
                compass1.Visible = visible;
                localisedLabel1.Visible = visible;
                LblDiameter.Visible = visible;
                TxtBxDiameter.Visible = visible;
                unitLblDiameter.Visible = visible;
                LblNoOfAnnulars.Visible = visible;
                TxtBxNumberOfAnnulars.Visible = visible;
                LblAnnularWidth.Visible = visible;
                TxtBxAnnularWidth.Visible = visible;
                unitLblAnnularWidth.Visible = visible;

                lblOverlap.Visible = visible;
                TxtBxOverlap.Visible = visible;
                unitLblOverlap.Visible = visible;

                // With an active tank, it is saved in full, its identity fields are locked so the
                // record stays tied to the same tank, and the fields show its values.
                if (mainFrm.activeTank != null)
                {
                    TankFileHelper.SaveFullTank(MainForm.DataLocation, mainFrm.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                    EnableTankFields(false);
                    PopulateFieldsFromTank(mainFrm.activeTank);
                }
                else
                {
                    // With no active tank, a blank tank gives today's date and the scanner serial
                    // as defaults, and all fields stay editable.
                    Tank t = new Tank();
                    t.MFLi3000 = (MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                    t.Date = DateTime.Today;
                    t.EquipmentSerial = mainFrm.ScannerSerial;
                    PopulateFieldsFromTank(t);
                    EnableTankFields(true);
                }
                // Raises Validating again so the error icons match the newly filled values.
                ValidateChildren();
            }
            else
            {
                // On removal in MFLi3000 mode, free scanning is disabled when the active tank has
                // no valid selected calibration, meaning the index is negative, the list is null
                // or the index is past its end.
                if (MainForm.Mode == MainForm.ProgramMode.MFLi3000)
                {
                    if (mainFrm.activeTank != null)
                    {
                        if (mainFrm.activeTank.CurrentlySelectedCalibration < 0 || mainFrm.activeTank.Calibration == null || mainFrm.activeTank.CurrentlySelectedCalibration >= mainFrm.activeTank.Calibration.Count)
                        {
                            mainFrm.BtnFreeScan.Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles only the identity and date inputs; dimensions, units and the compass stay
        /// editable even for a loaded tank.
        /// </summary>
        private void EnableTankFields(bool enabled)
        {
            TxtBxServiceCompany.Enabled = enabled;
            TxtBxCustomer.Enabled = enabled;
            TxtBxTankID.Enabled = enabled;
            TxtBxLocation.Enabled = enabled;
            tbInspectionDate.Enabled = enabled;
            btnGetDate.Enabled = enabled;
            TxtBxOperator.Enabled = enabled;
        }

        /// <summary>
        /// Passing null to ShowControl returns the host form to its main page without saving
        /// anything.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            mainFrm.ShowControl(null);
        }

        /// <summary>
        /// Blanks the error text on the five required text boxes, which removes their icons.
        /// </summary>
        private void InitErrors()
        {
            errProvForm.SetError(TxtBxServiceCompany, string.Empty);
            errProvForm.SetError(TxtBxCustomer, string.Empty);
            errProvForm.SetError(TxtBxLocation, string.Empty);
            errProvForm.SetError(TxtBxTankID, string.Empty);
            errProvForm.SetError(TxtBxOperator, string.Empty);
        }

        /// <summary>
        /// Validating handler for the required text boxes, also called directly after keyboard
        /// edits and loads; it never reads e, so callers may pass null.
        /// </summary>
        private void ValidateInput(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var tb = (Control)sender;
            // Only text boxes are checked; any other control returns with no change.
            if (!(tb is TextBox)) return;

            string errorMsg = string.Empty;
            bool validate = false;
            // Picks the message for the required box that raised the event; for any other text box
            // validate stays false and nothing changes.
            if (tb.Equals(TxtBxServiceCompany))
            {
                errorMsg = "Enter Service Company";
                validate = true;
            }
            else if (tb.Equals(TxtBxCustomer))
            {
                errorMsg = "Enter Customer Name";
                validate = true;
            }
            else if (tb.Equals(TxtBxLocation))
            {
                errorMsg = "Enter Customer Location";
                validate = true;
            }
            else if (tb.Equals(TxtBxTankID))
            {
                errorMsg = "Enter Tank ID";
                validate = true;
            }
            else if (tb.Equals(TxtBxOperator))
            {
                errorMsg = "Enter Operator Name";
                validate = true;
            }

            if (validate)
            {
                // The text is trimmed here, so a box holding only spaces is flagged; the negative
                // padding of 20 moves the icon inside the box's edge.
                errProvForm.SetError(tb, string.IsNullOrEmpty(tb.Text.Trim()) ? errorMsg : string.Empty);
                errProvForm.SetIconPadding(tb, -20);
                // Continue is enabled only when all five required boxes are non-empty and the
                // three dimension boxes parse to values of zero or more; the dimension boxes are
                // parsed every time any required box validates.
                BtnContinue.Enabled = TxtBxServiceCompany.Text != string.Empty && TxtBxOperator.Text != string.Empty &&
                    TxtBxCustomer.Text != string.Empty && TxtBxLocation.Text != string.Empty &&
                    double.Parse(TxtBxAnnularWidth.Text) >= 0 && double.Parse(TxtBxNumberOfAnnulars.Text) >= 0 &&
                    double.Parse(TxtBxDiameter.Text) >= 0 && TxtBxTankID.Text != string.Empty;
            }
        }

        /// <summary>
        /// Runs when the metric radio button changes, which also happens when imperial is picked
        /// because the two share a group.
        /// </summary>
        private void RBtnUnit_CheckedChanged(object sender, EventArgs e)
        {
            // Each value is read back through the converter's current setting before that setting
            // changes, so the numbers keep their meaning and are only re-expressed in the new
            // unit.
            var diameter = MilaBex.UnitConverter.ConvertFrom(double.Parse(TxtBxDiameter.Text));
            var annularWidth = MilaBex.UnitConverter.ConvertFrom(double.Parse(TxtBxAnnularWidth.Text));
            var overlap = MilaBex.UnitConverter.ConvertFrom(double.Parse(TxtBxOverlap.Text));

            // The source unit is always millimetres; only the display target switches between
            // millimetres and inches with the radio button.
            MilaBex.UnitConverter.SetConversationTypes(MilaBex.UnitType.MM, RBtnMetric.Checked ? MilaBex.UnitType.MM : MilaBex.UnitType.Inch);
            TxtBxAnnularWidth.Text = MilaBex.UnitConverter.ConvertTo(annularWidth).ToString(MilaBex.UnitConverter.TargetFormat);
            TxtBxDiameter.Text = MilaBex.UnitConverter.ConvertTo(diameter).ToString(MilaBex.UnitConverter.TargetFormat);
            TxtBxOverlap.Text = MilaBex.UnitConverter.ConvertTo(overlap).ToString(MilaBex.UnitConverter.TargetFormat);

            // The unit labels are redrawn so the suffix shown next to each box matches the new
            // unit.
            unitLblAnnularWidth.Invalidate();
            unitLblDiameter.Invalidate();
            unitLblOverlap.Invalidate();
        }

        /// <summary>
        /// Sets the shared required-field message when the box is exactly empty; unlike
        /// ValidateInput it does not trim, so text of only spaces passes here.
        /// </summary>
        private void CheckTextBox(ErrorProvider ep, TextBox tb)
        {
            ep.SetError(tb, tb.Text == string.Empty ? global::Floormap3D.Properties.Resources.PnlInspection_CheckTextBox_Required : string.Empty);
        }

        /// <summary>
        /// Wired to TextChanged and Resize of the required boxes, so their error icons follow the
        /// text as it changes.
        /// </summary>
        private void TxtBx_CheckText(object sender, EventArgs e)
        {
            CheckTextBox(errProvForm, (TextBox)sender);
        }

        /// <summary>
        /// Opens the modal text keyboard for the clicked box; the keyboard is given the box as its
        /// target control.
        /// </summary>
        private void TxtBxShowKeyboard(object sender, EventArgs e)
        {
            // While a keyboard is open the panel is disabled, so a second click arriving then does
            // nothing.
            if (!Enabled) return;
            using (FrmKeyboard keyboard = new FrmKeyboard((Control)sender))
            {
                // The keyboard uses the main form's window state, and gets a small fixed
                // tool-window border when that state is Normal.
                keyboard.WindowState = mainFrm.WindowState;
                keyboard.Text = string.Empty;
                if (keyboard.WindowState == FormWindowState.Normal)
                {
                    keyboard.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                }
                string title = string.Empty;
                // The keyboard's title is taken from the label beside the clicked box, so it shows
                // in the current language.
                if (sender.Equals(TxtBxServiceCompany))
                {
                    title = LblServiceCompany.Text;
                }
                else if (sender.Equals(TxtBxCustomer))
                {
                    title = LblCustomer.Text;
                }
                else if (sender.Equals(TxtBxLocation))
                {
                    title = LblLocation.Text;
                }
                else if (sender.Equals(TxtBxTankID))
                {
                    title = LblTankID.Text;
                }
                else if (sender.Equals(TxtBxOperator))
                {
                    title = LblOperator.Text;
                }
                keyboard.Text = title;
                keyboard.Icon = ParentForm.Icon;
                // Disabling the panel before the modal dialog blocks further input to it until the
                // keyboard closes.
                Enabled = false;

                keyboard.ShowDialog();

                // Re-validates after the edit so the error icon and the Continue button reflect
                // the new text; the panel is re-enabled afterwards.
                ValidateInput(sender, null);
                Enabled = true;
                // Any edit means the fields differ from what was last saved, so the next Continue
                // saves again.
                Loaded = false;
            }
        }

        /// <summary>
        /// Opens the numeric keypad for the clicked box, with bounds for some fields; the same
        /// Enabled guard as the text keyboard applies.
        /// </summary>
        private void TxtBxShowNumericKeyboard(object sender, EventArgs e)
        {
            if (!Enabled) return;
            var tb = sender as TextBox;
            FrmNumericKeyboard numKeyboard;
            // A sender that is not a text box gets a keypad with no bounds.
            if (tb == null)
            {
                numKeyboard = new FrmNumericKeyboard((Control)sender);
            }
            else if (tb.Equals(TxtBxOverlap))
            {
                // Overlap bounds are converted into the display unit, so they stay the same
                // physical length in metric and imperial.
                numKeyboard = new FrmNumericKeyboard((Control)sender)
                {
                    Maximum = (decimal)MilaBex.UnitConverter.ConvertTo(150),
                    Minimum = (decimal)MilaBex.UnitConverter.ConvertTo(0),
                    CheckBounds = true
                };
            }
            else if (tb.Equals(TxtBxNumberOfAnnulars))
            {
                numKeyboard = new FrmNumericKeyboard((Control)sender)
                {
                    Maximum = 1000,
                    Minimum = 0,
                    CheckBounds = true
                };
                // The number of annulars is a whole count from 0 to 1000, so the decimal point key
                // is turned off.
                numKeyboard.EnablePoint = false;
            }
            else
            {
                numKeyboard = new FrmNumericKeyboard((Control)sender);
            }

            // The panel stays disabled while the keypad is modal, then the edited box is
            // re-validated.
            Enabled = false;
            numKeyboard.ShowDialog();
            numKeyboard.Dispose();
            Enabled = true;
            ValidateInput(sender, null);
            Loaded = false;
        }

        /// <summary>
        /// Copies a tank into the fields; a null tank leaves every field as it was.
        /// </summary>
        public void PopulateFieldsFromTank(Tank t)
        {
            if (t == null) return;
            //populate fields
            TxtBxServiceCompany.Text = t.ServiceCompany;
            TxtBxCustomer.Text = t.Customer;
            TxtBxEquipSerial.Text = t.EquipmentSerial;
            TxtBxLocation.Text = t.Location;
            TxtBxOperator.Text = t.Operator;
            TxtBxTankID.Text = t.TankID;

            // Stored lengths are converted into the current display unit and formatted with the
            // converter's target format.
            TxtBxAnnularWidth.Text = MilaBex.UnitConverter.ConvertTo(t.AnnularWidth).ToString(MilaBex.UnitConverter.TargetFormat);
            TxtBxDiameter.Text = MilaBex.UnitConverter.ConvertTo(t.Diameter).ToString(MilaBex.UnitConverter.TargetFormat);
            TxtBxOverlap.Text = MilaBex.UnitConverter.ConvertTo(t.Overlap).ToString(MilaBex.UnitConverter.TargetFormat);
            compass1.direction = t.NorthAngle;
            tbInspectionDate.Text = t.Date.ToLongDateString();

            RBtnMetric.Checked = t.Metric;
            RBtnImperial.Checked = !t.Metric;
            TxtBxNumberOfAnnulars.Text = t.NumberOfAnnulars.ToString();
            // Shows the selected calibration file name only when the index is inside the list; for
            // example index 2 with two entries, or index -1, leaves the box empty.
            tbCalFile.Text = t.CalibrationFile != null && t.CurrentlySelectedCalibration >= 0 && t.CurrentlySelectedCalibration < t.CalibrationFile.Count() ? t.CalibrationFile[t.CurrentlySelectedCalibration] : string.Empty;

            compass1.direction = t.NorthAngle;
        }

        /// <summary>
        /// Reverse of PopulateFieldsFromTank; taking t by ref lets callers pass the host form's
        /// activeTank field directly.
        /// </summary>
        private void PopulateTankFromFields(ref Tank t)
        {
            t.ServiceCompany = TxtBxServiceCompany.Text.Trim();
            t.Operator = TxtBxOperator.Text.Trim();
            t.Customer = TxtBxCustomer.Text.Trim();
            t.Location = TxtBxLocation.Text.Trim();
            t.TankID = TxtBxTankID.Text.Trim();
            t.EquipmentSerial = TxtBxEquipSerial.Text;
            // Parses the date text written by PopulateFieldsFromTank or btnGetDate_Click using the
            // current culture.
            t.Date = DateTime.Parse(tbInspectionDate.Text);
            t.NorthAngle = compass1.direction;
            // FindIndex gives -1 when no entry equals the trimmed calibration box text, which
            // leaves no calibration selected.
            if (t.CalibrationFile != null)
            {
                t.CurrentlySelectedCalibration = t.CalibrationFile.FindIndex(s => s.Equals(tbCalFile.Text.Trim()));
            }
            else
            {
                t.CurrentlySelectedCalibration = -1;
            }

            t.Metric = RBtnMetric.Checked;

            // The display value is converted back to the stored unit and truncated toward zero by
            // the int cast, so 1234.7 is stored as 1234; negative results are raised to 0.
            t.Diameter = (int)MilaBex.UnitConverter.ConvertFrom(double.Parse(TxtBxDiameter.Text));
            if (t.Diameter < 0) t.Diameter = 0;

            t.AnnularWidth = (int)MilaBex.UnitConverter.ConvertFrom(double.Parse(TxtBxAnnularWidth.Text));
            if (t.AnnularWidth < 0) t.AnnularWidth = 0;

            // Text that is not a whole number, including an empty box, stores zero annulars.
            try
            {
                t.NumberOfAnnulars = int.Parse(TxtBxNumberOfAnnulars.Text);
            }
            catch
            {
                t.NumberOfAnnulars = 0;
            }

            t.Metric = RBtnMetric.Checked;

            // When the overlap text cannot be parsed, a fixed overlap of 50 in stored units is
            // used.
            try
            {
                t.Overlap = (int)MilaBex.UnitConverter.ConvertFrom(double.Parse(TxtBxOverlap.Text));
            }
            catch
            {
                t.Overlap = 50;
            }

            // Records the version of the assembly containing this panel in the tank.
            t.SoftwareVersion = GetType().Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Chooses among three cases by Loaded and by whether an active tank exists; after the
        /// first two it returns, otherwise it saves only changes to north angle or units.
        /// </summary>
        private void BtnContinue_Click(object sender, EventArgs e)
        {
            // Not yet saved and a tank is active: its fields are copied into the active tank
            // itself, which is then checked and saved in full.
            if (!Loaded && mainFrm.activeTank != null)
            {
                PopulateTankFromFields(ref mainFrm.activeTank);
                {
                    // Sensor settings are loaded from a fixed file under the Inspections folder of
                    // the second data location before anything is saved.
                    mainFrm.Fm3Scanner.SetConfig(MilaBex.XmlGeneric.LoadFromFile<MFLConfig>(Path.Combine(MainForm.DataLocation2, "Inspections", "FloormapSensorSettings.FM3Settings")));
                    // The scan geometry is reset to fixed margins, scan-head width and ADC bit
                    // depth each time this branch runs.
                    mainFrm.ScanConfig = new ScannerConfiguration()
                    {
                        MarginStart = 160,
                        MarginEnd = 80,
                        MarginSide = 25,
                        ScanheadWidth = 300,
                        ADCBits = 8
                    };

                    // Service company and tank ID are not checked here; in this case their boxes
                    // are locked by OnParentChanged.
                    if (mainFrm.activeTank.Operator != string.Empty && mainFrm.activeTank.Customer != string.Empty &&
                        mainFrm.activeTank.Location != string.Empty && mainFrm.activeTank.AnnularWidth >= 0 &&
                        mainFrm.activeTank.NumberOfAnnulars >= 0 && mainFrm.activeTank.Diameter >= 0)
                    {
                        // After a full save the tank counts as loaded, the main button switches to
                        // its inspection-details text and the main page is shown.
                        TankFileHelper.SaveFullTank(MainForm.DataLocation, mainFrm.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                        Loaded = true;
                        mainFrm.BtnNewInspection.Text = Loaded ? global::Floormap3D.Properties.Resources.MainForm_MainForm_Inspection_Details : global::Floormap3D.Properties.Resources.MainForm_MainForm_New_Inspection;
                        //back to main page
                        mainFrm.ShowControl(null);
                    }
                    else
                    {
                        FrmMessageBox frm = new FrmMessageBox();
                        if (mainFrm.activeTank.AnnularWidth < 0 || mainFrm.activeTank.NumberOfAnnulars < 0 || mainFrm.activeTank.Diameter < 0)
                        {
                            frm.Show(global::Floormap3D.Properties.Resources.PnlInspection_BtnContinue_Click_Annular_details_can_t_be_negative_, global::Floormap3D.Properties.Resources.PnlInspection_BtnContinue_Click_Warning, MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            frm.Show(global::Floormap3D.Properties.Resources.PnlInspection_BtnContinue_Click_Please_Enter_all_required_fields_, global::Floormap3D.Properties.Resources.PnlInspection_BtnContinue_Click_Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }

                }
                return;
            }
            else if (!Loaded && mainFrm.activeTank == null)
            {
                //populate new tank
                tempTank = new Tank();
                // The mode flag is set before the fields are copied so the tank's name and folder,
                // used below, are formed for the right mode.
                tempTank.MFLi3000 = MainForm.Mode == MainForm.ProgramMode.MFLi3000;
                PopulateTankFromFields(ref tempTank);
                {
                    mainFrm.Fm3Scanner.SetConfig(MilaBex.XmlGeneric.LoadFromFile<MFLConfig>(Path.Combine(MainForm.DataLocation2, "Inspections", "FloormapSensorSettings.FM3Settings")));
                    // For a new tank, calibration is offered and scanning stays disabled.
                    mainFrm.BtnCalibrate.Visible = true;
                    mainFrm.BtnScan.Enabled = false;
                    //ensure all fields are filled out
                    if (tempTank.ServiceCompany != string.Empty && tempTank.Operator != string.Empty &&
                        tempTank.Customer != string.Empty && tempTank.Location != string.Empty && tempTank.AnnularWidth >= 0 && tempTank.NumberOfAnnulars >= 0 && tempTank.Diameter >= 0 && tempTank.TankID != string.Empty)
                    {
                        // A new tank gets saved straight away only if no folder exists for its
                        // name.
                        if (!Directory.Exists(TankFileHelper.GetTankDir(MainForm.DataLocation, tempTank)))
                        {
                            mainFrm.activeTank = tempTank;
                            TankFileHelper.SaveFullTank(MainForm.DataLocation, tempTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                            if (MainForm.Mode != MainForm.ProgramMode.MFLi3000)
                            {
                                // The record path is the data location, then a folder and a file
                                // both named from the tank; a name of T gives
                                // DataLocation/T/T.fm3insp, stored in the field that belongs to
                                // the current mode.
                                mainFrm.InspectionStat.InspectionLocation = Path.Combine(MainForm.DataLocation, tempTank.GetName(), tempTank.GetName() + ".fm3insp");
                            }
                            else
                            {
                                mainFrm.InspectionStat.MFLiInspectionLocation = Path.Combine(MainForm.DataLocation, tempTank.GetName(), tempTank.GetName() + ".fm3insp");
                            }

                            Loaded = true;
                            mainFrm.BtnNewInspection.Text = Loaded ? global::Floormap3D.Properties.Resources.MainForm_MainForm_Inspection_Details : global::Floormap3D.Properties.Resources.MainForm_MainForm_New_Inspection;
                            mainFrm.ShowControl(null); //back to main page

                        }
                        else
                        {
                            // An existing folder for this tank name means the user must confirm
                            // before it is replaced.
                            var loop = true;
                            do
                            {
                                var msg = new FrmMessageBox();
                                var result = msg.Show(global::Floormap3D.Properties.Resources.PnlInspection_BtnContinue_Click_Inspection_Already_Exists__Do_you_wish_to_overwrite_, global::Floormap3D.Properties.Resources.PnlInspection_BtnContinue_Click_Inspection_Exists, MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question);
                                if (result == DialogResult.Yes)
                                {
                                    // Yes deletes the whole existing folder before the new tank is
                                    // made active and saved in full.
                                    TankFileHelper.DeleteDirectory(TankFileHelper.GetTankDir(MainForm.DataLocation, tempTank));
                                    mainFrm.activeTank = tempTank;
                                    TankFileHelper.SaveFullTank(MainForm.DataLocation, tempTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);

                                    if (MainForm.Mode != MainForm.ProgramMode.MFLi3000)
                                    {
                                        mainFrm.InspectionStat.InspectionLocation = Path.Combine(MainForm.DataLocation, tempTank.GetName(), tempTank.GetName() + ".fm3insp");
                                    }
                                    else
                                    {
                                        mainFrm.InspectionStat.MFLiInspectionLocation = Path.Combine(MainForm.DataLocation, tempTank.GetName(), tempTank.GetName() + ".fm3insp");
                                    }
                                    mainFrm.ShowControl(null); //back to main page
                                    loop = true;

                                }
                                else if (result == DialogResult.No)
                                {
                                    // No returns at once: nothing is saved, the active tank and
                                    // Loaded stay as they were, and the panel stays open.
                                    loop = false;
                                    return;
                                }
                            } while (!loop);

                            // Reached after an overwrite; it marks the tank loaded and updates the
                            // main button text.
                            Loaded = true;
                            mainFrm.BtnNewInspection.Text = Loaded ? global::Floormap3D.Properties.Resources.MainForm_MainForm_Inspection_Details : global::Floormap3D.Properties.Resources.MainForm_MainForm_New_Inspection;
                            return;
                        }
                    }
                    else
                    {
                        // Negative dimensions get their own warning; any other failure of the
                        // check gets the required-fields warning.
                        if (tempTank.AnnularWidth < 0 || tempTank.NumberOfAnnulars < 0 || tempTank.Diameter < 0)
                        {
                            MessageBox.Show(global::Floormap3D.Properties.Resources.PnlInspection_BtnContinue_Click_Annular_details_can_t_be_negative_, global::Floormap3D.Properties.Resources.PnlInspection_BtnContinue_Click_Warning, MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            MessageBox.Show(global::Floormap3D.Properties.Resources.PnlInspection_BtnContinue_Click_Please_Enter_all_required_fields_, global::Floormap3D.Properties.Resources.PnlInspection_BtnContinue_Click_Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }

                }
                return;
            }
            else if (Loaded && mainFrm.activeTank == null)
            {
                // Saved earlier but no active tank now: the tank saved by this panel is made
                // active again without being rewritten.
                mainFrm.activeTank = tempTank;
                Loaded = true;
                mainFrm.BtnNewInspection.Text = Loaded ? global::Floormap3D.Properties.Resources.MainForm_MainForm_Inspection_Details : global::Floormap3D.Properties.Resources.MainForm_MainForm_New_Inspection;
            }
            // For a loaded tank only a changed compass direction is written, through SaveTank
            // rather than SaveFullTank.
            if (mainFrm.activeTank != null && mainFrm.activeTank.NorthAngle != compass1.direction)
            {
                mainFrm.activeTank.NorthAngle = compass1.direction;
                TankFileHelper.SaveTank(MainForm.DataLocation, mainFrm.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                Loaded = true;
                mainFrm.BtnNewInspection.Text = Loaded ? global::Floormap3D.Properties.Resources.MainForm_MainForm_Inspection_Details : global::Floormap3D.Properties.Resources.MainForm_MainForm_New_Inspection;
            }
            // A changed unit choice is written the same way.
            if (mainFrm.activeTank.Metric != RBtnMetric.Checked)
            {
                mainFrm.activeTank.Metric = RBtnMetric.Checked;
                TankFileHelper.SaveTank(MainForm.DataLocation, mainFrm.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
                Loaded = true;
            }

            // The main button reflects the final Loaded state before returning to the main page.
            mainFrm.BtnNewInspection.Text = Loaded ? global::Floormap3D.Properties.Resources.MainForm_MainForm_Inspection_Details : global::Floormap3D.Properties.Resources.MainForm_MainForm_New_Inspection;
            mainFrm.ShowControl(null); //back to main page

        }

        /// <summary>
        /// Lets the user pick an inspection record file and shows its tank in the fields.
        /// </summary>
        private void BtnLoadInspection_Click(object sender, EventArgs e)
        {
            var loadForm = new FrmLoadFile
            {
                Icon = ParentForm.Icon,
                Text = global::Floormap3D.Properties.Resources.PnlInspection_BtnLoadInspection_Click_Load_Inspection,
                InitialDirectory = MainForm.DataLocation,
                Filter = string.Format("FM3 Inspection (*{0})|*{0}|All files (*.*)|*.*", ".fm3insp")
            };

            // When the dialog does not return OK, the panel is re-enabled and nothing is loaded.
            if (loadForm.ShowDialog() != DialogResult.OK)
            {
                loadForm.Dispose();
                Enabled = true;
                return;
            }

            //attempt to load the inspection
            mainFrm.LoadInspection(loadForm.FileName, true);
            loadForm.Dispose();
            // When the host form has no active tank after loading, the fields are left as they
            // were.
            if (mainFrm.activeTank == null) return;

            //Populate fields on screen from activeTank
            PopulateFieldsFromTank(mainFrm.activeTank);
            // Re-validation through the customer box refreshes its error icon and recomputes the
            // Continue button state from the loaded values.
            ValidateInput(TxtBxCustomer, new System.ComponentModel.CancelEventArgs());
        }

        /// <summary>
        /// Lets the user pick the inspection date in a modal date form sized like the main form.
        /// </summary>
        private void btnGetDate_Click(object sender, EventArgs e)
        {
            var dateForm = new FrmGetDate();
            dateForm.WindowState = mainFrm.WindowState;
            dateForm.Text = string.Empty;
            if (dateForm.WindowState == FormWindowState.Normal)
            {
                dateForm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            }
            try
            {
                // The picker starts on the date in the box; an empty box, or text that cannot be
                // parsed, starts it on today.
                dateForm.SelectedDate = tbInspectionDate.Text != string.Empty
                                            ? DateTime.Parse(tbInspectionDate.Text)
                                            : DateTime.Today;
            }
            catch (Exception)
            {
                dateForm.SelectedDate = DateTime.Today;
            }
            var result = dateForm.ShowDialog();
            if (result == DialogResult.OK)
            {
                // The date is written as two-digit day, full month name and four-digit year, text
                // that DateTime.Parse reads back in PopulateTankFromFields.
                tbInspectionDate.Text = dateForm.SelectedDate.ToString("dd MMMM yyyy");
            }
            // The date form is disposed after use whether or not a date was chosen.
            dateForm.Dispose();
        }
    }
}
