/*
 * Lets the operator define a rectangular or annular floor plate (the sketched page is removed at
 * start-up) and preview its scan tracks before scanning. UpdateRectangularPlate and
 * UpdateAnnularPlate rebuild a plate from the boxes, spinners and radio buttons, then check for a
 * saved file: a saved plate is loaded and its inputs locked, otherwise fresh tracks are generated.
 * OnParentChanged and OnLoad seed the previews from mainFrm.activePlate or from default plates.
 * The create, clear and calibrate buttons pass a preview plate to mainFrm. The _processing flag
 * and detached TextChanged handlers stop values written by code from re-entering the rebuilds.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MilaBex;
using MilaBex.Controls;
using MilaBex.Controls.Forms;
using MilaBex.Controls.NumericKeyboard;
using MilaBex.FileFormats.FMTank;
using static MilaBex.SignalProcessing.FilterSandbox;
using Floormap3D.Controls;
using Plate = MilaBex.FileFormats.FMTank.Plate;

namespace Floormap3D.Panels
{
    public partial class PnlNewPlate : UserControl
    {
        /// <summary>
        /// Progress dialog that OnLoad creates on the first load and closes at the end of that same
        /// load.
        /// </summary>
        public FrmGeneralProgressBar progress = null;
        /// <summary>
        /// Owning form. Its activeTank supplies calibrations, units and overlap. Its activePlate is
        /// read when the panel is attached and replaced when a plate is created, cleared or sent to
        /// calibration.
        /// </summary>
        readonly MainForm mainFrm;
        /// <summary>
        /// _firstLoad limits the progress dialog to the first OnLoad. _processing is raised while
        /// plates are rebuilt or boxes are written by code, so UpdateRectangularPlate returns at
        /// once instead of rebuilding from half-written text. The annular and sketch rebuilds set
        /// the flag but do not check it.
        /// </summary>
        bool _firstLoad, _processing;
        /// <summary>
        /// Track width given to each newly generated plate. lrbScanwidth_Click sets it to 300 or
        /// 250 and keeps both tabs' width radio buttons in step with it.
        /// </summary>
        private int _defaultTrackWidth = 300;

        public PnlNewPlate(MainForm mainFrm)
        {
            InitializeComponent();
            this.mainFrm = mainFrm;
            // Applies the calibration colour arrays to the previews straight away when the tank
            // already has a calibration, which is why mainFrm must be assigned first.
            SetColourForPanel();

            pltReferenceAnnular.Invalidate();
            pltReferenceSketched.Invalidate();

            // Marks the next OnLoad as the first one, the only load that shows the progress
            // dialog.
            _firstLoad = true;

            // The previews only show plate outline and tracks, so crosshair and defect overlays
            // are switched off. The create buttons turn them on for the scan panel's own display
            // when a plate is handed over.
            pltReferenceRectangle.ShowCrosshair = false;
            pltReferenceAnnular.ShowCrosshair = false;
            pltReferenceSketched.ShowCrosshair = false;

            pltReferenceRectangle.ShowDefectData = false;
            pltReferenceAnnular.ShowDefectData = false;
            pltReferenceSketched.ShowDefectData = false;

            _processing = false;
            // Removing the sketched page leaves rectangular at tab index 0 and annular at index 1,
            // the two indexes tested by TabPlates_SelectedIndexChanged and by the rectangular and
            // annular rebuilds.
            TabPlates.TabPages.Remove(tabPgSketched);
            // These group boxes hold the three overlap boxes, so overlap is not typed on this
            // screen. Plates take the tank overlap or the overlap stored with a saved plate.
            groupBox18.Visible = false;
            groupBox19.Visible = false;
            groupBox20.Visible = false;

            label1.Image = Properties.Resources.annular_dimensionsLetters;
            rbScanRaster.Image = Properties.Resources.RasterScan;
            rBScanParallel.Image = Properties.Resources.ParallelScan;
            
            rBOrientHorizontal.Image = Properties.Resources.horizontal;
            rBOrientVertical.Image = Properties.Resources.vertical;
        }

        private void nLRAnnularNumber_ValueChanged(object sender, EventArgs e)
        {
            // UpdateAnnularPlate never checks _processing, and when the new number matches a saved
            // plate it rewrites all four dimension boxes. Detaching their TextChanged handlers
            // first stops each of those writes from starting another rebuild.
            TxtBxALength.TextChanged -= UpdateAnnularPlate;
            TxtBxAnnBaseLength.TextChanged -= UpdateAnnularPlate;
            TxtBxAnnularLength.TextChanged -= UpdateAnnularPlate;
            TxtBxAWidth.TextChanged -= UpdateAnnularPlate;

            // A null sender means the overlap box is not read, so the rebuilt plate keeps the
            // preview plate's overlap or the saved one.
            UpdateAnnularPlate(null, null);

            // Handlers are reattached even when the rebuild returned early or failed, so typing in
            // the boxes updates the preview again.
            TxtBxALength.TextChanged += UpdateAnnularPlate;
            TxtBxAnnBaseLength.TextChanged += UpdateAnnularPlate;
            TxtBxAnnularLength.TextChanged += UpdateAnnularPlate;
            TxtBxAWidth.TextChanged += UpdateAnnularPlate;
        }

        private void nLRPlateRow_ValueChanged(object sender, EventArgs e)
        {
            // UpdateRectangularPlate rewrites the length, width and overlap boxes when the
            // plate/row pair matches a saved plate. The handlers are detached as well as guarded
            // by _processing, so those writes cannot start another rebuild.
            TxtBxLength.TextChanged -= UpdateRectangularPlate;
            TxtBxWidth.TextChanged -= UpdateRectangularPlate;

            // Both calibrate buttons copy their caption from the main form's calibrate button each
            // time the plate number or row changes.
            BtnCalibrateRectangular.Text = mainFrm.BtnCalibrate.Text;
            BtnCalibrateAnnular.Text = mainFrm.BtnCalibrate.Text;


            // A null sender keeps the overlap at the tank value instead of reading the overlap
            // box. Example: moving from plate 3 to plate 4 in row 2 builds a plate at Position (2,
            // 4), then checks whether that plate is already saved.
            UpdateRectangularPlate(null, null);

            // Adding with += after the -= above leaves exactly one subscription. OnParentChanged
            // relies on this call to restore the handlers it removed in its rectangular branch.
            TxtBxLength.TextChanged += UpdateRectangularPlate;
            TxtBxWidth.TextChanged += UpdateRectangularPlate;
        }

        /// <summary>
        /// Force the update of the colours in the panel
        /// </summary>
        public void SetColourForPanel()
        {
            // Runs only when the tank has at least one calibration. The selected index is used as
            // is, so it must lie inside the Calibration list. The scan panel's display gets the
            // same colour and grey arrays, keeping preview and scan views on one colour mapping.
            if (mainFrm.activeTank != null &&
                mainFrm.activeTank.Calibration != null &&
                mainFrm.activeTank.Calibration.Count > 0)
            {
                pltReferenceRectangle.SetColourArray(
                    mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
                pltReferenceAnnular.SetColourArray(
                    mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
                pltReferenceSketched.SetColourArray(
                    mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
                pltReferenceRectangle.SetGreyArray(
                    mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
                pltReferenceAnnular.SetGreyArray(
                    mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
                pltReferenceSketched.SetGreyArray(
                    mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
                mainFrm.pnlScan.plateDisplay1.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
                mainFrm.pnlScan.plateDisplay1.SetGreyArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            // Hands a null panel to ShowControl. The preview plates and the active plate are left
            // untouched.
            mainFrm.ShowControl(null);
        }

        private void TxtBxClick(object sender, EventArgs e)
        {
            // Opens the numeric keypad for the clicked box, with limits that depend on which box
            // it is. Any other dimension used as a limit is read from its box, converted to stored
            // units and back to display units.
            TextBox thisbox = sender as TextBox;
            FrmNumericKeyboard nmk;
            // Width may not exceed the current length and may not fall below the converted 350.
            // Example: a length box showing 2000 gives a keypad range from ConvertTo(350) to 2000.
            if (thisbox != null && thisbox.Equals(TxtBxWidth))
                nmk = new FrmNumericKeyboard((Control)sender)
                {
                    Maximum = (decimal)UnitConverter.ConvertTo(UnitConverter.ConvertFrom(double.Parse(TxtBxLength.Text))),
                    Minimum = (decimal)UnitConverter.ConvertTo(350),
                    CheckBounds = true
                };
            else if (thisbox != null && thisbox.Equals(TxtBxLength)){
                // Length ranges from the current width up to the converted 30000. Together with
                // the width limit this keeps length at least as large as width, the same rule
                // UpdateRectangularPlate enforces.
                nmk = new FrmNumericKeyboard((Control)sender)
                {
                    Maximum = (decimal)UnitConverter.ConvertTo(30000),
                    Minimum = (decimal)UnitConverter.ConvertTo(UnitConverter.ConvertFrom(double.Parse(TxtBxWidth.Text))),
                    CheckBounds = true
                };}
            else if (thisbox != null && thisbox.Equals(TxtBxOverlap))
            {
                // Overlap is limited to the converted range 0 to 250.
                nmk = new FrmNumericKeyboard((Control)sender)
                {
                    Maximum = (decimal)UnitConverter.ConvertTo(250),
                    Minimum = (decimal)UnitConverter.ConvertTo(0),
                    CheckBounds = true
                };
            }
            else
            {
                // Every other box, including the annular and sketch dimensions, gets the general
                // range of converted 350 to 30000.
                nmk = new FrmNumericKeyboard((Control)sender)
                {
                    Maximum = (decimal)UnitConverter.ConvertTo(30000),
                    Minimum = (decimal)UnitConverter.ConvertTo(350),
                    CheckBounds = true
                };}

            // Shown modally, so this method returns only after the keypad is closed.
            nmk.ShowDialog();
            nmk.Dispose();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // The spinner handlers are removed first so the Value assignments below do not each
            // trigger a rebuild. When the panel is detached (Parent null) they stay removed until
            // it is attached again.
            nLRPlate.ValueChanged -= nLRPlateRow_ValueChanged;
            nLRRow.ValueChanged -= nLRPlateRow_ValueChanged;
            nLRAnnularNumber.ValueChanged -= nLRAnnularNumber_ValueChanged;

            if (Parent == null) return;
            // Preview colours come from a scheme generated from the Calibrated colour settings
            // with a 0.2 argument. This replaces whatever SetColourForPanel applied. The
            // no-active-plate branch below resets them to the calibration's own ColourArray.
            pltReferenceAnnular.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GenerateColourScheme(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()], 0.2f));
            pltReferenceRectangle.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GenerateColourScheme(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()], 0.2f));
            pltReferenceSketched.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GenerateColourScheme(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()], 0.2f));

            // All previews show the Top filtered set of the data.
            pltReferenceAnnular.TopBottomBoth = FilteredSet.TOP;
            pltReferenceRectangle.TopBottomBoth = FilteredSet.TOP;
            pltReferenceSketched.TopBottomBoth = FilteredSet.TOP;
            // Shows the selected calibration's name with the .fm3cal extension. The rebuilds later
            // rewrite the label from the plate's own calibration index.
            lblCalibrationName.Text = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Name + ".fm3cal";

            // Scan width captions follow the tank's unit system. Only the caption changes; the
            // widths given to plates remain the 250 and 300 set by lrbScanwidth_Click.
            string textLetter = "250mm";
            string textLarge = "300mm";
            if (mainFrm.activeTank.Metric == false)
            {
                textLetter = "9.75\"";
                textLarge = "11.75\"";
            }
            rBScanWidth250.Text = textLetter;
            rBScanWidth300.Text = textLarge;
            rBAnScanwidth250.Text = textLetter;
            rBAnScanwidth300.Text = textLarge;

            pltReferenceAnnular.SuspiciousLineThreshold = 256;
            pltReferenceRectangle.SuspiciousLineThreshold = 256;
            pltReferenceSketched.SuspiciousLineThreshold = 256;

            // One ConfigDetails snapshot of the selected calibration (peaks, index, file name) is
            // shared by whichever plates the branches below edit or create.
            var config = new ConfigDetails
                             {
                                 PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].
                                     GetPeaks(),
                                 CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                                 CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                             };

            // The branch follows the type of mainFrm.activePlate. Each branch selects its tab
            // first, because the rebuilds return unless their own tab index is selected.
            if (mainFrm.activePlate is RectangularPlate)
            {
                TabPlates.SelectedTab = tabPgPlate;
                // Edits happen on a binary deep copy, so nothing on this screen alters
                // mainFrm.activePlate until a create button hands the preview plate over.
                var plate = BinarySerialize.DeepClone<RectangularPlate>(mainFrm.activePlate as RectangularPlate);
                // When the active plate already has a saved file, the spinner moves to the next
                // number so the screen proposes a new plate. Example: active plate 7 saved gives
                // 8; not yet saved, it stays 7.
                nLRPlate.Value = TankFileHelper.PlateExists(MainForm.DataLocation, mainFrm.activeTank, plate) ? plate.PlateNum + 1 : plate.PlateNum;
                nLRRow.Value = plate.Row;

                //Do not let update happen
                TxtBxLength.TextChanged -= UpdateRectangularPlate;
                // Clearing the spinners' Update delegates and the TextChanged handlers keeps the
                // writes below from starting a rebuild. The TextChanged handlers come back through
                // the nLRPlateRow_ValueChanged call at the end of this method.
                TxtBxWidth.TextChanged -= UpdateRectangularPlate;
                nLRPlate.Update = null;
                nLRRow.Update = null;

                // Boxes are filled in display units with UnitConverter.TargetFormat. size.Width
                // feeds the length box and size.Height the width box, matching how
                // UpdateRectangularPlate builds size.
                TxtBxLength.Text = UnitConverter.ConvertTo(plate.size.Width).ToString(UnitConverter.TargetFormat);
                TxtBxWidth.Text = UnitConverter.ConvertTo(plate.size.Height).ToString(UnitConverter.TargetFormat);
                TxtBxOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString(UnitConverter.TargetFormat);

                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;

                // The copy is tied to the currently selected calibration, not necessarily the one
                // it was saved with.
                plate.Calibration = config;
                // Carries the active plate's reference onto the current preview plate, because
                // UpdateRectangularPlate copies Reference from the preview into the plate it
                // builds.
                pltReferenceRectangle.GetPlate().Reference = mainFrm.activePlate.Reference;

                // Passing the plate as sender only marks the call as not coming from the overlap
                // box. The rebuild reads its values back from the boxes just filled, not from this
                // object.
                UpdateRectangularPlate(plate, null);
                pltReferenceRectangle.Metric = mainFrm.activeTank.Metric;
                pltReferenceAnnular.Metric = mainFrm.activeTank.Metric;
                pltReferenceSketched.Metric = mainFrm.activeTank.Metric;             
                
                // Setting UpdateThePlateImage before Invalidate and Update makes the preview
                // redraw its plate image immediately rather than on a later paint.
                pltReferenceRectangle.UpdateThePlateImage = true;
                pltReferenceRectangle.Invalidate();
                pltReferenceRectangle.Update();
            }
            else if (mainFrm.activePlate is AnnularPlate)
            {
                TabPlates.SelectedTab = tabPgAnnular;
                // Unlike the rectangular branch, this works on the active plate itself, so the
                // PlateNum and calibration assignments below change mainFrm.activePlate.
                var plate = mainFrm.activePlate as AnnularPlate;
                // Plate number 0 is raised to 1, the spinner minimum, before the saved-file check.
                // Example: number 0 not saved gives a spinner value of 1; number 3 saved gives 4.
                if (plate.PlateNum == 0) plate.PlateNum = 1;
                // Clears the spinner's Update delegate before setting Value. It is subscribed to
                // UpdateAnnularPlate again once the boxes are filled.
                nLRAnnularNumber.Update = null;
                nLRAnnularNumber.Value = TankFileHelper.PlateExists(MainForm.DataLocation, mainFrm.activeTank, plate) ? plate.PlateNum + 1: plate.PlateNum;

                //Do not let update happen
                TxtBxALength.TextChanged -= UpdateAnnularPlate;
                TxtBxAnnBaseLength.TextChanged -= UpdateAnnularPlate;
                TxtBxAnnularLength.TextChanged -= UpdateAnnularPlate;
                TxtBxAWidth.TextChanged -= UpdateAnnularPlate;
                
                // Copies the reference to the current preview plate, which UpdateAnnularPlate
                // clones as the base of its rebuild.
                pltReferenceAnnular.GetPlate().Reference = mainFrm.activePlate.Reference;
                TxtBxALength.Text = UnitConverter.ConvertTo(plate.Length).ToString(UnitConverter.TargetFormat);
                TxtBxAnnBaseLength.Text = UnitConverter.ConvertTo(plate.BaseLength).ToString(UnitConverter.TargetFormat);
                TxtBxAnnularLength.Text = UnitConverter.ConvertTo(plate.AnnularLength).ToString(UnitConverter.TargetFormat);
                TxtBxAWidth.Text = UnitConverter.ConvertTo(plate.Width).ToString(UnitConverter.TargetFormat);
                TxtBxApOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString(UnitConverter.TargetFormat);

                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                plate.Calibration = config;

                //Turn update back on so user can continue editing
                nLRAnnularNumber.Update += UpdateAnnularPlate;
                TxtBxALength.TextChanged += UpdateAnnularPlate;
                TxtBxAnnBaseLength.TextChanged += UpdateAnnularPlate;
                TxtBxAnnularLength.TextChanged += UpdateAnnularPlate;
                TxtBxAWidth.TextChanged += UpdateAnnularPlate;

                // Passing the plate as sender keeps the overlap box from being read. Dimensions
                // come from the boxes just filled.
                UpdateAnnularPlate(plate, null);
                pltReferenceAnnular.UpdateThePlateImage = true;
                pltReferenceAnnular.Invalidate();
                pltReferenceAnnular.Update();
            }
            else if (mainFrm.activePlate is SketchPlate)
            {
                TabPlates.SelectedTab = tabPgSketched;
                var plate = mainFrm.activePlate as SketchPlate;
                // Same next-number rule as the other branches: a saved plate moves the spinner one
                // past its number.
                nLRPlateSk.Value = TankFileHelper.PlateExists(MainForm.DataLocation, mainFrm.activeTank, plate) ? plate.PlateNum + 1 : plate.PlateNum;
                // Metric values print with the default number format, imperial values with two
                // decimals.
                if (mainFrm.activeTank.Metric == true)
                {
                    TxtBxL1Sk.Text = UnitConverter.ConvertTo(plate.L1).ToString();
                    TxtBxL2Sk.Text = UnitConverter.ConvertTo(plate.L2).ToString();
                    TxtBxWidthSk.Text = UnitConverter.ConvertTo(plate.Width).ToString();
                    TxtBxSpOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString();
                }
                else
                {
                    TxtBxL1Sk.Text = UnitConverter.ConvertTo(plate.L1).ToString("0.00");
                    TxtBxL2Sk.Text = UnitConverter.ConvertTo(plate.L2).ToString("0.00");
                    TxtBxWidthSk.Text = UnitConverter.ConvertTo(plate.Width).ToString("0.00");
                    TxtBxSpOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString("0.00");
                }


                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                plate.Calibration = config;

                //Update the screen with the parameters from the plate
                UpdateSketchedPlate(plate, null);

                //Invalidate to redraw and unload the plate on the screen
                pltReferenceSketched.UpdateThePlateImage = true;
                pltReferenceSketched.Invalidate();
                pltReferenceSketched.Update();
            }
            else
            {
                // With no active plate, default annular, rectangular and sketch plates are built
                // so every tab has something to preview.
                Plate one = new AnnularPlate(0, 2000, 1000, 3000, 1500);
                Plate two = new RectangularPlate(1, 1, 2000, 1000, Plate.PlateOrientation.Horizontal, Plate.PlateReference.TopLeft);
                Plate thr = new SketchPlate(1, 1, 1, 1500, 2000);
                // The scan width must be chosen before DefaultTrackWidth is copied into the plates
                // below. Example: preferred width 250 gives all three defaults 250; any other
                // value gives 300. The nested rectangular rebuild only does work when the
                // rectangular tab is selected.
                UpdateDefaultTrackWidth(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration.PreferredScanWidth);
                one.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                one.Calibration = config;
                one.DefaultTrackWidth = this._defaultTrackWidth;
                two.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                two.Calibration = config;
                two.DefaultTrackWidth = this._defaultTrackWidth;
                thr.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                thr.Calibration = config;
                thr.DefaultTrackWidth = this._defaultTrackWidth;

                // Each GenerateTracks call gets its own Graphics from CreateGraphics, passed by
                // reference.
                Graphics gr = CreateGraphics();
                one.GenerateTracks(ref gr, one.Overlap);
                gr.Dispose();
                gr = CreateGraphics();
                two.GenerateTracks(ref gr, two.Overlap);
                gr.Dispose();
                gr = CreateGraphics();
                thr.GenerateTracks(ref gr, thr.Overlap);
                gr.Dispose();

                // SetPlate receives the calibration thickness truncated to int.
                pltReferenceAnnular.SetPlate(one, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                pltReferenceRectangle.SetPlate(two, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                pltReferenceSketched.SetPlate(thr, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);

                // These previews get the calibration's plain ColourArray, replacing the generated
                // scheme set near the start of this method.
                pltReferenceRectangle.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
                pltReferenceAnnular.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
                pltReferenceSketched.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
                pltReferenceRectangle.SetGreyArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
                pltReferenceAnnular.SetGreyArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
                pltReferenceSketched.SetGreyArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);

                // All three previews are redrawn, since each has just received a new default
                // plate.
                pltReferenceRectangle.UpdateThePlateImage = true;
                pltReferenceAnnular.UpdateThePlateImage = true;
                pltReferenceSketched.UpdateThePlateImage = true;

                pltReferenceSketched.Invalidate();
                pltReferenceAnnular.Invalidate();
                pltReferenceRectangle.Invalidate();

                pltReferenceSketched.Update();
                pltReferenceAnnular.Update();
                pltReferenceRectangle.Update();
            }
            // Handlers are subscribed again only now, so none of the Value assignments above fired
            // them.
            nLRPlate.ValueChanged += nLRPlateRow_ValueChanged;
            nLRRow.ValueChanged += nLRPlateRow_ValueChanged;
            nLRAnnularNumber.ValueChanged += nLRAnnularNumber_ValueChanged;
            // Both spinner handlers are run once by hand. Each rebuild returns unless its own tab
            // is selected, so only the visible tab is rebuilt. The rectangular call also restores
            // the TextChanged handlers detached in the rectangular branch.
            nLRPlateRow_ValueChanged(null, null);
            nLRAnnularNumber_ValueChanged(null, null);
        }

        void UpdateDefaultTrackWidth(int preferredScanWidth)
        {
            // Only an exact 250 picks the 250 width; every other value, including 0, falls back to
            // 300. The choice goes through lrbScanwidth_Click as if a rectangular radio button was
            // clicked, so the field, both tabs' buttons and a rectangular rebuild follow. Inside a
            // rebuild, that nested rebuild returns at once because _processing is set.
            if (preferredScanWidth == 250)
            {
                this.lrbScanwidth_Click(this.rBScanWidth250, null);
            }
            else
            {
                this.lrbScanwidth_Click(this.rBScanWidth300, null);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Processes pending window messages before the plate setup starts; the call at the end
            // does the same after the previews are redrawn.
            Application.DoEvents();


            // The progress dialog is shown on the first load only; later loads go straight to the
            // plate checks.
            if (_firstLoad)
            {
                progress = new FrmGeneralProgressBar();
                progress.SetMarkers(1, 2, 1);
                progress.SetText(Properties.Resources.PnlNewPlate_OnLoad_Please_Wait___);
                progress.Show();
                _firstLoad = false;
            }
            // Raised so that writing the rectangular boxes below does not start
            // UpdateRectangularPlate.
            _processing = true;
            // A preview gets a default plate only when it has none, for instance after a create
            // button cleared the previews. A preview that already holds a plate keeps it.
            if (pltReferenceRectangle.GetPlate() == null)
            {
                // Default rectangular plate built with the same arguments as in
                // InitialiseTheControl and in the no-active-plate branch of OnParentChanged,
                // taking the current track width.
                Plate activePlate = new RectangularPlate(1, 1, 2000, 1000, Plate.PlateOrientation.Horizontal, Plate.PlateReference.TopLeft);
                activePlate.DefaultTrackWidth = this._defaultTrackWidth;
                pltReferenceRectangle.SetPlate(activePlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                var plate = (RectangularPlate)activePlate;
                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;

                var config = new ConfigDetails
                {
                    PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].
                        GetPeaks(),
                    CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                };
                plate.Calibration = config;

                // Spinners and boxes are filled from the default plate. Metric values keep the
                // default number format and imperial values get two decimals.
                nLRPlate.Value = plate.PlateNum;
                nLRRow.Value = plate.Row;
                if (mainFrm.activeTank.Metric == true)
                {
                    TxtBxLength.Text = UnitConverter.ConvertTo(plate.size.Width).ToString();
                    TxtBxWidth.Text = UnitConverter.ConvertTo(plate.size.Height).ToString();
                    TxtBxOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString();
                }
                else
                {
                    TxtBxLength.Text = UnitConverter.ConvertTo(plate.size.Width).ToString("0.00");
                    TxtBxWidth.Text = UnitConverter.ConvertTo(plate.size.Height).ToString("0.00");
                    TxtBxOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString("0.00");
                }
            }

            if (pltReferenceSketched.GetPlate() == null)
            {
                Plate activePlate = new SketchPlate(1, 1, 1000, 1500, 2000);
                activePlate.DefaultTrackWidth = this._defaultTrackWidth;
                pltReferenceSketched.SetPlate(activePlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                var plate = (SketchPlate)activePlate;
                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                var config = new ConfigDetails
                {
                    PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].
                        GetPeaks(),
                    CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                };
                plate.Calibration = config;
                // The sketch spinner starts one past the default plate's number.
                nLRPlateSk.Value = plate.PlateNum + 1;
                nLRRowSk.Value = plate.Row;
                if (mainFrm.activeTank.Metric == true)
                {
                    TxtBxL1Sk.Text = UnitConverter.ConvertTo(plate.L1).ToString();
                    TxtBxL2Sk.Text = UnitConverter.ConvertTo(plate.L2).ToString();
                    TxtBxWidthSk.Text = UnitConverter.ConvertTo(plate.Width).ToString();
                    TxtBxSpOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString();
                }
                else
                {
                    TxtBxL1Sk.Text = UnitConverter.ConvertTo(plate.L1).ToString("0.00");
                    TxtBxL2Sk.Text = UnitConverter.ConvertTo(plate.L2).ToString("0.00");
                    TxtBxWidthSk.Text = UnitConverter.ConvertTo(plate.Width).ToString("0.00");
                    TxtBxSpOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString("0.00");
                }

            }

            // The annular default's boxes always use UnitConverter.TargetFormat, unlike the
            // rectangular and sketch boxes above.
            if (pltReferenceAnnular.GetPlate() == null)
            {
                Plate activePlate = new AnnularPlate(1, 1000, 500, 1400, 600);
                activePlate.DefaultTrackWidth = this._defaultTrackWidth;
                pltReferenceAnnular.SetPlate(activePlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                var plate = (AnnularPlate)activePlate;
                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                var config = new ConfigDetails
                {
                    PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].
                        GetPeaks(),
                    CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                };
                plate.Calibration = config;
                nLRAnnularNumber.Value = plate.PlateNum;
                TxtBxALength.Text = UnitConverter.ConvertTo(plate.Length).ToString(UnitConverter.TargetFormat);
                TxtBxAnnBaseLength.Text = UnitConverter.ConvertTo(plate.BaseLength).ToString(UnitConverter.TargetFormat);
                TxtBxAnnularLength.Text = UnitConverter.ConvertTo(plate.AnnularLength).ToString(UnitConverter.TargetFormat);
                TxtBxAWidth.Text = UnitConverter.ConvertTo(plate.Width).ToString(UnitConverter.TargetFormat);
                TxtBxApOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString(UnitConverter.TargetFormat);
               
            }
            // Rectangular rebuilds are allowed again once all boxes hold the default values.
            _processing = false;

            // All previews get the calibration's ColourArray and GreyScaleArray, replacing any
            // colour array set earlier.
            pltReferenceRectangle.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
            pltReferenceAnnular.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
            pltReferenceSketched.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
            pltReferenceRectangle.SetGreyArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
            pltReferenceAnnular.SetGreyArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
            pltReferenceSketched.SetGreyArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);

            pltReferenceSketched.UpdateThePlateImage = true;
            pltReferenceAnnular.UpdateThePlateImage = true;
            pltReferenceRectangle.UpdateThePlateImage = true;

            pltReferenceSketched.Invalidate();
            pltReferenceSketched.Update();
            pltReferenceAnnular.Invalidate();
            pltReferenceAnnular.Update();
            pltReferenceRectangle.Invalidate();
            pltReferenceRectangle.Update();

            // Closes the dialog created on the first load.
            if (progress != null)
            {
                progress.Close();
                progress.Hide();
                progress.Dispose();
            }
            Application.DoEvents();

        }

        /// <summary>
        /// Regenerates the plate of the selected tab to force the update
        /// </summary>
        public void ForcePlateRefresh()
        {
            // Null arguments make the rebuild use the tank overlap rather than the overlap box. A
            // plate that has a saved file is loaded from it again.
            TabPlates_SelectedIndexChanged(null, null);
        }

        void UpdateAnnularPlate(object sender, EventArgs e)
        {
            // Exceptions are handled in two ways. A FormatException, from an empty or half-typed
            // box, is ignored and leaves the preview as it was. Any other exception shows its
            // stack trace in a message box. _processing is cleared in every case.
            try
            {
                #region Annular Pate
                //Wrapped in a try catch as per anything which changed item 
                if (TabPlates.SelectedIndex != 1)
                    return;

                // Held for the whole rebuild, so rectangular rebuilds reached through nested calls
                // such as UpdateDefaultTrackWidth return at once.
                _processing = true;

                AnnularPlate plate;

                // Starts from a clone of the preview plate, keeping its reference and overlap.
                // With no annular preview plate, a new one takes the tank overlap.
                if (pltReferenceAnnular.GetPlate() as AnnularPlate != null)
                    plate = (AnnularPlate) pltReferenceAnnular.GetPlate().Clone();
                else
                {
                    plate = new AnnularPlate();
                    plate.Overlap = mainFrm.activeTank.Overlap;
                }
                // Dimensions are read in display units, converted back and truncated to int. Any
                // box that does not parse raises a FormatException, which the catch ignores.
                plate.BaseLength = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxAnnBaseLength.Text));
                plate.AnnularLength = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxAnnularLength.Text));
                plate.Width = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxAWidth.Text));
                plate.Length = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxALength.Text));
                plate.Thickness = (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness;
                plate.Coating = (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Coating;
                plate.Orientation = Plate.PlateOrientation.Horizontal; //Annular Plates always are in transverse mode
                // Overlap is taken from the overlap box only when that box raised the call. Every
                // other trigger keeps the cloned overlap or the tank overlap.
                if (sender as TextBox != null && (sender as TextBox).Equals(TxtBxApOverlap))
                    plate.Overlap = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxApOverlap.Text));
                plate.PlateNum = nLRAnnularNumber.Value;
                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;

                var config = new ConfigDetails
                {
                    PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].
                        GetPeaks(),
                    CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                };
                plate.Calibration = config;
                // Annular plates are positioned by their number alone, with 0 as the second
                // coordinate. Example: annular number 5 sits at (5, 0).
                plate.Position = new PointF(nLRAnnularNumber.Value, 0);

               
                // A saved plate with this number replaces the edited one. The tank's plate track
                // data is cleared and the file loaded. Tracks are generated only if no track of
                // the loaded plate has segments, so recorded tracks are kept.
                if (TankFileHelper.PlateExists(MainForm.DataLocation, mainFrm.activeTank, plate))
                {
                    Cursor = Cursors.WaitCursor;
                    var progressFrm = new FrmGeneralProgressBar();
                    progressFrm.SetText(Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Loading_Annular_Plate___);
                    progressFrm.SetMarkers(1, 3, 1);
                    mainFrm.activeTank.ClearPlateTrackData();
                    plate = TankFileHelper.LoadPlate<AnnularPlate>(MilaBex.FileFormats.FMTank.TankFileHelper.GetPlateFileName(MainForm.DataLocation, mainFrm.activeTank, plate), true);

                    if (!plate.Tracks.Any(trk => trk.Segments.Count > 0))
                    {
                        Graphics g = this.CreateGraphics();
                        plate.GenerateTracks(ref g, plate.Overlap);
                        g.Dispose();
                    }
                    BtnCreateAnnular.Text = Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Scan;
                    Cursor = Cursors.Default;
                    progressFrm.IncreaseProgress();
                    // The boxes are rewritten from the loaded plate. Callers that reach this
                    // branch through a number change detach the TextChanged handlers first, since
                    // this method does not check _processing.
                    TxtBxALength.Text = UnitConverter.ConvertToString(plate.Length);
                    TxtBxAWidth.Text = UnitConverter.ConvertToString(plate.Width);
                    TxtBxAnnBaseLength.Text = UnitConverter.ConvertToString(plate.BaseLength);
                    TxtBxAnnularLength.Text = UnitConverter.ConvertToString(plate.AnnularLength);
                    TxtBxApOverlap.Text = UnitConverter.ConvertToString(plate.Overlap);
                    // A saved plate is locked: dimensions, overlap, preview and width choice are
                    // disabled. Only clearing the scans enables them again.
                    lbClearAnnular.Visible = true;
                    TxtBxAnnularLength.Enabled = false;
                    TxtBxAnnBaseLength.Enabled = false;
                    TxtBxALength.Enabled = false;
                    TxtBxAWidth.Enabled = false;
                    TxtBxApOverlap.Enabled = false;
                    pltReferenceAnnular.Enabled = false;
                    rBAnScanwidth250.Enabled = false;
                    rBAnScanwidth300.Enabled = false;
                    progressFrm.IncreaseProgress();
                    progressFrm.Hide();
                    progressFrm.Dispose();
                }
                else
                {
                    // For an unsaved plate the inputs are unlocked and fresh tracks are generated
                    // with the current track width and the tank overlap, not the plate's own
                    // overlap.
                    BtnCreateAnnular.Text = Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Create;
                    TxtBxAnnularLength.Enabled = true;
                    TxtBxAnnBaseLength.Enabled = true;
                    TxtBxALength.Enabled = true;
                    TxtBxAWidth.Enabled = true;
                    TxtBxApOverlap.Enabled = true;
                    pltReferenceAnnular.Enabled = true;
                    lbClearAnnular.Visible = false;
                    rBAnScanwidth250.Enabled = true;
                    rBAnScanwidth300.Enabled = true;
                    Graphics graph = CreateGraphics();
                    plate.DefaultTrackWidth = this._defaultTrackWidth;
                    plate.GenerateTracks(ref graph, mainFrm.activeTank.Overlap);
                    graph.Dispose();
                }

                Plate tempPlate = plate;
                
                // Brings the width radio buttons and _defaultTrackWidth in line with the plate's
                // width. For a saved plate that is the width it was stored with.
                UpdateDefaultTrackWidth(plate.DefaultTrackWidth);
                // The label names the calibration the plate is tied to. For a loaded plate that
                // index comes from the file and must lie inside the tank's calibration list.
                lblCalibrationName.Text = mainFrm.activeTank.Calibration[plate.AssociatedCalibrationIndex].Name + ".fm3cal";
                // Calibration is offered only when IsEmpty reports true for the plate.
                BtnCalibrateAnnular.Enabled = plate.IsEmpty();




                pltReferenceAnnular.SetPlate(tempPlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                // The create/scan button stays disabled while GetPath returns null for the plate.
                BtnCreateAnnular.Enabled = !(tempPlate.GetPath() == null);
                pltReferenceAnnular.UpdateThePlateImage = true;
                pltReferenceAnnular.Invalidate();
                pltReferenceAnnular.Update();
                #endregion
            }
            catch (FormatException)
            {

            }
            catch (Exception ex)
            {
                FrmMessageBox error = new FrmMessageBox();
                error.Show(ex.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _processing = false;
            }
        }

        void UpdateSketchedPlate(object sender, EventArgs e)
        {

            try
            {
                #region Sketched Plate
                //Wrapped in a try catch as per anything which changed item 
                if (TabPlates.SelectedIndex != 1)
                    return;

                _processing = true;

                // Starts from a clone of the preview plate, with overlap reset to the tank value
                // before the overlap box is considered.
                var plate = (SketchPlate)pltReferenceSketched.GetPlate().Clone();
                plate.Overlap = mainFrm.activeTank.Overlap;

                // Lengths must be whole numbers in the box, and the converted value must print as
                // a whole number for the outer int.Parse. Otherwise the exception is caught and
                // the preview is left unchanged.
                plate.L1 = int.Parse(UnitConverter.ConvertFrom(int.Parse(TxtBxL1Sk.Text)).ToString());
                plate.L2 = int.Parse(UnitConverter.ConvertFrom(int.Parse(TxtBxL2Sk.Text)).ToString());
                plate.Width = int.Parse(UnitConverter.ConvertFrom(int.Parse(TxtBxWidthSk.Text)).ToString());
                plate.Thickness = (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness;
                plate.Coating = (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Coating;
                // Overlap comes from the sketch overlap box only when that box is the sender.
                if (sender as TextBox != null && (sender as TextBox).Equals(TxtBxSpOverlap))
                    plate.Overlap = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxSpOverlap.Text));
                TxtBxOverlap.Text = plate.Overlap.ToString();
                plate.PlateNum = nLRPlateSk.Value;
                plate.Row = nLRRowSk.Value;
                // Sketch plates are positioned at (row, plate number), like rectangular ones.
                // Example: row 2, plate 6 gives (2, 6).
                plate.Position = new PointF(nLRRowSk.Value, nLRPlateSk.Value);
                // Orientation and scan pattern follow the sketch tab's own radio buttons.
                plate.Orientation = rBOrientHorizontalSk.Checked
                                        ? Plate.PlateOrientation.Horizontal
                                        : Plate.PlateOrientation.Vertical;
                plate.Mode = rBScanParallelSk.Checked ? Plate.ScanMode.Parallel : Plate.ScanMode.Raster;
                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;

                var config = new ConfigDetails
                {
                    PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].
                        GetPeaks(),
                    CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                };
                plate.Calibration = config;


                // A saved sketch plate follows the annular load path. Track data is cleared and
                // the file loaded. Tracks are generated only when none has segments. Boxes are
                // then refilled and inputs locked.
                if (TankFileHelper.PlateExists(MainForm.DataLocation, mainFrm.activeTank, plate))
                {

                    Cursor = Cursors.WaitCursor;

                    var progressFrm = new FrmGeneralProgressBar();
                    progressFrm.SetText(Properties.Resources.PnlNewPlate_UpdateSketchedPlate_Loading_Sketched_Plate___);
                    progressFrm.SetMarkers(1, 3, 1);
                    mainFrm.activeTank.ClearPlateTrackData();


                    plate = TankFileHelper.LoadPlate<SketchPlate>(MilaBex.FileFormats.FMTank.TankFileHelper.GetPlateFileName(MainForm.DataLocation, mainFrm.activeTank, plate), true);
                    if (!plate.Tracks.Any(trk => trk.Segments.Count > 0))
                    {
                        Graphics g = this.CreateGraphics();
                        plate.GenerateTracks(ref g, plate.Overlap);
                        g.Dispose();
                    }
                    progressFrm.IncreaseProgress();
                    BtnCreateSketched.Text = Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Scan;
                    Cursor = Cursors.Default;
                    // Lengths print with the default format in metric and with two decimals
                    // otherwise. The overlap keeps the default format in both.
                    if (mainFrm.activeTank.Metric == true)
                    {
                        TxtBxL1Sk.Text = UnitConverter.ConvertTo(plate.L1).ToString();
                        TxtBxL2Sk.Text = UnitConverter.ConvertTo(plate.L2).ToString();
                        TxtBxWidthSk.Text = UnitConverter.ConvertTo(plate.Width).ToString();
                        TxtBxSpOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString();
                    }
                    else
                    {
                        TxtBxL1Sk.Text = UnitConverter.ConvertTo(plate.L1).ToString("0.00");
                        TxtBxL2Sk.Text = UnitConverter.ConvertTo(plate.L2).ToString("0.00");
                        TxtBxWidthSk.Text = UnitConverter.ConvertTo(plate.Width).ToString("0.00");
                        TxtBxSpOverlap.Text = UnitConverter.ConvertTo(plate.Overlap).ToString();
                    }
                    lbClearSketched.Visible = true;
                    TxtBxWidthSk.Enabled = false;
                    TxtBxL1Sk.Enabled = false;
                    TxtBxL2Sk.Enabled = false;
                    rBScanRasterSk.Enabled = false;
                    rBOrientHorizontalSk.Enabled = false;
                    rBOrientVerticalSk.Enabled = false;
                    rBScanParallelSk.Enabled = false;
                    TxtBxSpOverlap.Enabled = false;
                    pltReferenceSketched.Enabled = false;
                    progressFrm.IncreaseProgress();
                    progressFrm.Hide();
                    progressFrm.Dispose();
                }
                else
                {
                    // For an unsaved sketch plate, tracks are generated with the current track
                    // width and the tank overlap, and the inputs are unlocked.
                    BtnCreateSketched.Text = Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Create;
                    Graphics graph = CreateGraphics();
                    plate.DefaultTrackWidth = this._defaultTrackWidth;
                    plate.GenerateTracks(ref graph, mainFrm.activeTank.Overlap);
                    graph.Dispose();
                    TxtBxWidthSk.Enabled = true;
                    TxtBxL1Sk.Enabled = true;
                    TxtBxL2Sk.Enabled = true;
                    rBScanRasterSk.Enabled = true;
                    rBOrientHorizontalSk.Enabled = true;
                    rBOrientVerticalSk.Enabled = true;
                    rBScanParallelSk.Enabled = true;
                    TxtBxSpOverlap.Enabled = true;
                    pltReferenceSketched.Enabled = true;
                    lbClearSketched.Visible = false;
                }

                Plate tempPlate = plate;

                pltReferenceSketched.SetPlate(tempPlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                // The create button is enabled for both saved and new sketch plates.
                BtnCreateSketched.Enabled = true;
                pltReferenceSketched.UpdateThePlateImage = true;
                pltReferenceSketched.Invalidate();
                pltReferenceSketched.Update();
                #endregion
            }
            catch (Exception)
            {
                // Failed to update plate, probably due to empty text box so fail safely
            }
            finally
            {
                _processing = false;
            }
        }

        void UpdateRectangularPlate(object sender, EventArgs e)
        {
            // Does nothing while another rebuild or a write by code is in progress, or while
            // either dimension box is empty. Clearing a box while typing therefore leaves the
            // preview as it was.
            if (_processing == false && TxtBxWidth.Text != string.Empty && TxtBxLength.Text != string.Empty)
            {
                try
                {
                    #region Rectangle Plate
                    //Wrapped in a try catch as per anything which changed item 
                    if (TabPlates.SelectedIndex != 0)
                        return;

                    // Unlike the annular rebuild, this builds a fresh plate every time, starting
                    // from the tank overlap. Only Reference is carried over from the preview
                    // plate.
                    _processing = true;
                    var plate = new RectangularPlate { Overlap = mainFrm.activeTank.Overlap };

                    plate.Thickness = (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness;
                    plate.Coating = (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Coating;

                    // Length must be at least the width, compared in display units. Example: 2000
                    // and 1000 pass and size becomes the converted pair; 900 and 1000 show the
                    // dimension error and restore the previous preview values.
                    if (float.Parse(TxtBxLength.Text) >= float.Parse(TxtBxWidth.Text))
                    {
                        plate.size = new SizeF((float)UnitConverter.ConvertFrom(float.Parse(TxtBxLength.Text)), (float)UnitConverter.ConvertFrom(float.Parse(TxtBxWidth.Text)));
                        // Overlap is read from the overlap box only when that box raised the call.
                        // The value is then written back as the raw stored number, and _processing
                        // stops that write from re-entering.
                        if (sender as TextBox != null && (sender as TextBox).Equals(TxtBxOverlap))
                            plate.Overlap = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxOverlap.Text));
                        TxtBxOverlap.Text = plate.Overlap.ToString();
                    }
                    else
                    {
                        _processing = true;
                        var frmMessageBox = new FrmMessageBox();
                        frmMessageBox.Show(Properties.Resources.PnlNewPlate_UpdateRectangularPlate_Length_must_be_longer_than_width, Properties.Resources.PnlNewPlate_UpdateRectangularPlate_Dimension_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Restores the three boxes from the current preview plate and exits
                        // without rebuilding. _processing is held so their TextChanged events
                        // return at once.
                        TxtBxLength.Text = UnitConverter.ConvertToString(((RectangularPlate)pltReferenceRectangle.GetPlate()).size.Width);
                        TxtBxWidth.Text = UnitConverter.ConvertToString(((RectangularPlate)pltReferenceRectangle.GetPlate()).size.Height);
                        TxtBxOverlap.Text = UnitConverter.ConvertToString(((RectangularPlate)pltReferenceRectangle.GetPlate()).Overlap);
                        _processing = false;
                        return;
                    }

                    plate.PlateNum = nLRPlate.Value;
                    plate.Row = nLRRow.Value;
                    // Rectangular plates are positioned at (row, plate number).
                    plate.Position = new PointF(nLRRow.Value, nLRPlate.Value);
                    plate.Orientation = rBOrientHorizontal.Checked ? Plate.PlateOrientation.Horizontal : Plate.PlateOrientation.Vertical;


                    plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;

                    var config = new ConfigDetails
                    {
                        PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].
                            GetPeaks(),
                        CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                        CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                    };
                    plate.Calibration = config;

                    // Reference is the only property carried over from the previous preview plate,
                    // so it survives every rebuild.
                    plate.Reference = pltReferenceRectangle.GetPlate().Reference;

                    plate.Mode = rBScanParallel.Checked ? Plate.ScanMode.Parallel : Plate.ScanMode.Raster;

                    //Generate track and create data
                    if (TankFileHelper.PlateExists(MainForm.DataLocation, mainFrm.activeTank, plate))
                    {
                        // A saved plate replaces the built one: track data is cleared and the file
                        // loaded. If loading throws, the error message is shown and the rebuild
                        // stops without showing the plate as saved.
                        Cursor = Cursors.WaitCursor;

                        mainFrm.activeTank.ClearPlateTrackData();
                        try
                        {
                            plate = TankFileHelper.LoadPlate<RectangularPlate>(MilaBex.FileFormats.FMTank.TankFileHelper.GetPlateFileName(MainForm.DataLocation, mainFrm.activeTank, plate), true);
                        }
                        catch (Exception ex)
                        {
                            var frm = new FrmMessageBox();
                            frm.Show(ex.Message, Properties.Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Cursor = Cursors.Default;
                            return;
                        }
                        BtnCreateRectangular.Text = Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Scan;
                        Cursor = Cursors.Default;
                        // Boxes are rewritten from the loaded plate while _processing is set, so
                        // their TextChanged events return without rebuilding.
                        TxtBxLength.Text = UnitConverter.ConvertToString(plate.size.Width);
                        TxtBxWidth.Text = UnitConverter.ConvertToString(plate.size.Height);
                        TxtBxOverlap.Text = UnitConverter.ConvertToString(plate.Overlap);
                        // A saved plate locks every input except the spinners. The radio buttons
                        // are set to the saved orientation and scan pattern so the screen matches
                        // the file.
                        BtnClearPlate.Visible = true;
                        TxtBxWidth.Enabled = false;
                        TxtBxLength.Enabled = false;
                        rbScanRaster.Enabled = false;
                        rBOrientHorizontal.Enabled = false;
                        rBOrientVertical.Enabled = false;
                        rBScanParallel.Enabled = false;
                        TxtBxOverlap.Enabled = false;
                        pltReferenceRectangle.Enabled = false;
                        rBScanWidth250.Enabled = false;
                        rBScanWidth300.Enabled = false;
                        rBOrientHorizontal.Checked = plate.Orientation == Plate.PlateOrientation.Horizontal;
                        rBOrientVertical.Checked = plate.Orientation == Plate.PlateOrientation.Vertical;
                        rBScanParallel.Checked = plate.Mode == Plate.ScanMode.Parallel;
                        rbScanRaster.Checked = plate.Mode == Plate.ScanMode.Raster;
                    }
                    else
                    {
                        // For an unsaved plate, tracks are generated with the current track width
                        // and the plate's overlap, and every input is unlocked.
                        BtnCreateRectangular.Text = Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Create;
                        plate.DefaultTrackWidth = this._defaultTrackWidth;
                        var graph = CreateGraphics();
                        plate.GenerateTracks(ref graph, plate.Overlap);
                        graph.Dispose();
                        BtnClearPlate.Visible = false;
                        TxtBxWidth.Enabled = true;
                        TxtBxLength.Enabled = true;
                        rbScanRaster.Enabled = true;
                        rBOrientHorizontal.Enabled = true;
                        rBOrientVertical.Enabled = true;
                        rBScanParallel.Enabled = true;
                        TxtBxOverlap.Enabled = true;
                        pltReferenceRectangle.Enabled = true;
                        rBScanWidth250.Enabled = true;
                        rBScanWidth300.Enabled = true;
                    }

                    Plate tempPlate = plate;

                    // CalculateCovered runs on both new and loaded plates before the preview
                    // receives the plate.
                    plate.CalculateCovered();
                    lblCalibrationName.Text = mainFrm.activeTank.Calibration[plate.AssociatedCalibrationIndex].Name + ".fm3cal";
                    // Brings the width radio buttons in line with the plate. The nested
                    // rectangular rebuild this triggers returns immediately because _processing is
                    // still set.
                    UpdateDefaultTrackWidth(plate.DefaultTrackWidth);
                    pltReferenceRectangle.UpdateThePlateImage = true;
                    pltReferenceRectangle.SetPlate(tempPlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                    // Calibration is allowed only while the plate reports IsEmpty. The create/scan
                    // button is always enabled here.
                    BtnCalibrateRectangular.Enabled = plate.IsEmpty();
                    BtnCreateRectangular.Enabled = true;
                    #endregion
                }
                catch (Exception)
                {

                }
                finally
                {
                    _processing = false;
                }
            }
        }

        private void BtnCreateRectangular_Click(object sender, EventArgs e)
        {
            // A plate width below 300 stored units is refused before anything is handed over.
            // Example: a width converting to 250 shows the error and the screen stays as it is.
            if(UnitConverter.ConvertFrom(double.Parse(TxtBxWidth.Text)) < 300)
            {
                FrmMessageBox frm = new FrmMessageBox();
                frm.Show(Properties.Resources.PnlNewPlate_BtnCreateRectangular_Click_You_can_t_have_a_plate_width_smaller_than_the_width_of_the_scanner,
                         Properties.Resources.PnlNewPlate_BtnCreateRectangular_Click_Dimensions_Error,
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The preview plate object itself, not a copy, becomes the active plate and is marked
            // Modified.
            mainFrm.activePlate = pltReferenceRectangle.GetPlate();
            mainFrm.activePlate.Modified = true;
            mainFrm.pnlScan.plateDisplay1.SelectedTrack = 0;
            mainFrm.pnlScan.SetColourForPanel();
            if (mainFrm.activePlate != null)
            {
                // A selected calibration index past the end of the list stops the handover after
                // the message. The active plate has already been replaced at that point.
                if (mainFrm.activeTank.CurrentlySelectedCalibration >= mainFrm.activeTank.Calibration.Count)
                {
                    var frmMess = new FrmMessageBox();
                    frmMess.Show("Can't find calibration. No edit possible!\nYou still can export the data as normal.",
                                 "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else
                    mainFrm.pnlScan.plateDisplay1.SetPlate(mainFrm.activePlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
            }
            // Only a plate without a saved file gets a fresh ConfigDetails. XmlGeneric.DeepClone
            // gives it its own copy rather than one shared with other plates. A saved plate keeps
            // the configuration it was loaded with.
            if (TankFileHelper.PlateExists(MainForm.DataLocation, mainFrm.activeTank, mainFrm.activePlate) == false)
            {
                var config = new ConfigDetails
                {
                    PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GetPeaks(),
                    CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                };
                mainFrm.activePlate.Calibration = XmlGeneric.DeepClone<ConfigDetails>(config);
            }
            // The scan display is set up for scanning: overlays on, zoom fitted, full view and the
            // first track selected.
            mainFrm.pnlScan.BtnTransverse.Enabled = MainForm.ScanButtonActive;
            mainFrm.pnlScan.plateDisplay1.ShowCrosshair = true;
            mainFrm.pnlScan.plateDisplay1.ShowDataBox = true;
            mainFrm.pnlScan.plateDisplay1.ShowDefectData = true;
            mainFrm.pnlScan.plateDisplay1.AutoZoom();
            mainFrm.pnlScan.plateDisplay1.UpdateThePlateImage = true;
            mainFrm.pnlScan.plateDisplay1.MiniView = false;
            mainFrm.pnlScan.CurrentTrack = 1;
            mainFrm.pnlScan.plateDisplay1.Invalidate();

            // All previews are cleared, so the next OnLoad builds default plates for each empty
            // preview.
            pltReferenceAnnular.ClearPlate();
            pltReferenceRectangle.ClearPlate();
            pltReferenceSketched.ClearPlate();
            // Calibration is chosen before the scan panel is shown, so the scanner configuration
            // matches the plate.
            LoadCalibration(PlateType.Rectangular);
            mainFrm.ShowControl(mainFrm.pnlScan);
        }

        public void LoadCalibration(PlateType PlateToLoad)
        {
            // Tells a new plate from a loaded one by the create button caption of the given plate
            // type. The default case reads the rectangular button.
            int textIsCreate;
            switch (PlateToLoad)
            {
                case PlateType.Rectangular:
                    textIsCreate = string.Compare(BtnCreateRectangular.Text, Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Create);
                    break;
                case PlateType.Annular:
                    textIsCreate = string.Compare(BtnCreateAnnular.Text, Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Create);
                    break;
                case PlateType.Sketch:
                    textIsCreate = string.Compare(BtnCreateSketched.Text, Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Create);
                    break;
                default:
                    textIsCreate = string.Compare(BtnCreateRectangular.Text, Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Create);
                    break;
            }


            // string.Compare returns 0 when the caption equals the Create text, so a new plate
            // takes this path. A caption sorting before the Create text also takes it; any other
            // caption counts as a loaded plate.
            if (textIsCreate <= 0) // Created or inserted new
            {
                // Calibration files are reloaded. Then the plate's own calibration index is
                // selected, or the last calibration when there is no active plate. The scanner
                // receives that calibration's configuration.
                mainFrm.LoadAllCalibrationFiles();
                if (mainFrm.activePlate != null)
                {
                    mainFrm.activeTank.CurrentlySelectedCalibration = mainFrm.activePlate.AssociatedCalibrationIndex;
                }
                else
                {
                    mainFrm.activeTank.CurrentlySelectedCalibration = mainFrm.activeTank.Calibration.Count - 1;
                }
                mainFrm.Fm3Scanner.SetConfig(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
            }
            else //plate loaded, uses the plate calibration
            {
                try
                {
                    // Loaded plates use the calibration index stored with them. Any exception,
                    // such as no active plate or an index past the list, falls back to the last
                    // calibration.
                    mainFrm.activeTank.CurrentlySelectedCalibration = mainFrm.activePlate.AssociatedCalibrationIndex;
                    mainFrm.Fm3Scanner.SetConfig(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
                }
                catch (Exception)
                {
                    mainFrm.activeTank.CurrentlySelectedCalibration = mainFrm.activeTank.Calibration.Count - 1;
                    mainFrm.Fm3Scanner.SetConfig(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
                }
            }
        }

        private void BtnCreateAnnular_Click(object sender, EventArgs e)
        {
            // Dimensions are checked in display units in this order: base no longer than the
            // overall length; base plus twice the annular length at least the overall length;
            // every dimension at least 1. Example: base 1000, annular 500, length 1400 pass (1000
            // <= 1400 and 2000 >= 1400). Base 1000, annular 100, length 1400 fail because 1200 <
            // 1400.
            if (decimal.Parse(TxtBxAnnBaseLength.Text) > decimal.Parse(TxtBxALength.Text))
            {
                FrmMessageBox frm = new FrmMessageBox();
                frm.Show(Properties.Resources.PnlNewPlate_BtnCreateAnnular_Click_A_cannot_be_bigger_than_C,
                         Properties.Resources.PnlNewPlate_BtnCreateRectangular_Click_Dimensions_Error,
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (decimal.Parse(TxtBxAnnBaseLength.Text) + 2 * decimal.Parse(TxtBxAnnularLength.Text) < decimal.Parse(TxtBxALength.Text))
            {
                FrmMessageBox frm = new FrmMessageBox();
                frm.Show(Properties.Resources.PnlNewPlate_BtnCreateAnnular_Click_Annular_dimensions_are_not_valid___3_must_be_smaller_than__1____2___2__,
                         Properties.Resources.PnlNewPlate_BtnCreateRectangular_Click_Dimensions_Error,
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (decimal.Parse(TxtBxALength.Text) < decimal.Parse(TxtBxAnnBaseLength.Text))
            {
                FrmMessageBox frm = new FrmMessageBox();
                frm.Show(Properties.Resources.PnlNewPlate_BtnCreateAnnular_Click_Annular_dimensions_are_not_valid___3_must_be_bigger_than_1,
                         Properties.Resources.PnlNewPlate_BtnCreateRectangular_Click_Dimensions_Error,
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (decimal.Parse(TxtBxAnnBaseLength.Text) < 1 || decimal.Parse(TxtBxAnnularLength.Text) < 1 || decimal.Parse(TxtBxALength.Text) < 1 || decimal.Parse(TxtBxAWidth.Text) < 1)
            {
                FrmMessageBox frm = new FrmMessageBox();
                frm.Show(Properties.Resources.PnlNewPlate_BtnCreateAnnular_Click_Annular_dimensions_are_not_valid___No_dimension_can_be_less_than_1,
                         Properties.Resources.PnlNewPlate_BtnCreateRectangular_Click_Dimensions_Error,
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // On valid input the preview plate becomes the active plate, tied to the selected
                // calibration. The scan panel is shown before its display receives the plate.
                mainFrm.activePlate = pltReferenceAnnular.GetPlate();
                mainFrm.activePlate.Modified = true;
                mainFrm.activePlate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                mainFrm.pnlScan.plateDisplay1.SelectedTrack = 0;
                mainFrm.ShowControl(mainFrm.pnlScan);
                pltReferenceAnnular.ClearPlate();
                pltReferenceRectangle.ClearPlate();
                if (mainFrm.activePlate != null)
                {
                    mainFrm.pnlScan.plateDisplay1.SetPlate(mainFrm.activePlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                }
                mainFrm.pnlScan.SetColourForPanel();
                mainFrm.pnlScan.plateDisplay1.ShowCrosshair = true;
                mainFrm.pnlScan.plateDisplay1.ShowDataBox = true;
                mainFrm.pnlScan.plateDisplay1.ShowDefectData = true;
                mainFrm.pnlScan.plateDisplay1.AutoZoom();
                mainFrm.pnlScan.plateDisplay1.UpdateThePlateImage = true;
                mainFrm.pnlScan.plateDisplay1.Invalidate();
                // Annular plates get the transverse button disabled. The rectangular and sketch
                // handovers set it from MainForm.ScanButtonActive.
                mainFrm.pnlScan.BtnTransverse.Enabled = false;
                // Runs only when the dimensions passed, choosing the calibration from the annular
                // button caption.
                LoadCalibration(PlateType.Annular);
            }
        }

        private void BtnCreateSketched_Click(object sender, EventArgs e)
        {
            // No dimension checks here: the preview plate is handed over as it stands, and
            // calibration is chosen before the scan panel is shown.
            mainFrm.activePlate = pltReferenceSketched.GetPlate();
            mainFrm.activePlate.Modified = true;
            LoadCalibration(PlateType.Sketch);
            mainFrm.pnlScan.plateDisplay1.SelectedTrack = 0;
            mainFrm.ShowControl(mainFrm.pnlScan);
            mainFrm.pnlScan.BtnTransverse.Enabled = MainForm.ScanButtonActive;
            mainFrm.pnlScan.SetColourForPanel();
            mainFrm.pnlScan.plateDisplay1.ShowCrosshair = true;
            mainFrm.pnlScan.plateDisplay1.ShowDataBox = true;
            mainFrm.pnlScan.plateDisplay1.ShowDefectData = true;
            mainFrm.pnlScan.plateDisplay1.AutoZoom();
            mainFrm.pnlScan.plateDisplay1.UpdateThePlateImage = true;
            mainFrm.pnlScan.plateDisplay1.Invalidate();
        }

        private void btnSwapL1L2_Click(object sender, EventArgs e)
        {
            // Swaps the two sketch lengths. The sketch boxes have no TextChanged handler, so the
            // rebuild is called directly.
            var tempL1 = TxtBxL1Sk.Text;
            var tempL2 = TxtBxL2Sk.Text;
            TxtBxL1Sk.Text = tempL2;
            TxtBxL2Sk.Text = tempL1;
            UpdateSketchedPlate(sender, e);
        }

        private void BtnClearPlate_Click(object sender, EventArgs e)
        {
            FrmMessageBox frmMess = new FrmMessageBox();
            DialogResult result = frmMess.Show(Properties.Resources.PnlNewPlate_BtnClearPlate_Click_Are_you_sure_you_wish_to_delete_the_scans_on_this_plate___This_is_irreversible_,
                                               Properties.Resources.PnlNewPlate_BtnClearPlate_Click_Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            // Only an explicit Yes deletes the saved scans.
            if (result == DialogResult.Yes)
            {
                // The size is read before DeletePlate so the replacement plate keeps the
                // dimensions of the deleted one.
                SizeF tempSize = ((RectangularPlate)pltReferenceRectangle.GetPlate()).size;
                TankFileHelper.DeletePlate(MainForm.DataLocation, mainFrm.activeTank, pltReferenceRectangle.GetPlate());
                // The replacement is built from the screen settings, the tank overlap and the
                // current track width. It gets a deep-copied ConfigDetails of the selected
                // calibration.
                var plate = new RectangularPlate();
                plate.size = tempSize;
                plate.PlateNum = nLRPlate.Value;
                plate.Row = nLRRow.Value;
                plate.Overlap = mainFrm.activeTank.Overlap;
                plate.DefaultTrackWidth = this._defaultTrackWidth;
                plate.Orientation = rBOrientHorizontal.Checked ? Plate.PlateOrientation.Horizontal : Plate.PlateOrientation.Vertical;
                plate.Mode = rBScanParallel.Checked ? Plate.ScanMode.Parallel : Plate.ScanMode.Raster;
                plate.Reference = pltReferenceRectangle.GetPlate().Reference;
                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                plate.Thickness = (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness;
                plate.Coating = (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Coating;

                var config = new ConfigDetails
                {
                    PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].
                        GetPeaks(),
                    CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                };
                plate.Calibration = XmlGeneric.DeepClone<ConfigDetails>(config);

                // The caption goes back to Create so LoadCalibration treats the plate as new.
                BtnCreateRectangular.Text = Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Create;
                Graphics graph = CreateGraphics();
                plate.GenerateTracks(ref graph, mainFrm.activeTank.Overlap);
                graph.Dispose();
                BtnClearPlate.Visible = false;
                TxtBxWidth.Enabled = true;
                TxtBxLength.Enabled = true;
                TxtBxOverlap.Enabled = true;
                rbScanRaster.Enabled = true;
                rBOrientHorizontal.Enabled = true;
                rBOrientVertical.Enabled = true;
                rBScanParallel.Enabled = true;
                pltReferenceRectangle.Enabled = true;
                rBScanWidth250.Enabled = true;
                rBScanWidth300.Enabled = true;
                // A cleared plate has no scans, so calibration is offered again.
                BtnCalibrateRectangular.Enabled = true;
                Plate tempPlate = plate;
                pltReferenceRectangle.SetPlate(tempPlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                // The new plate also replaces mainFrm.activePlate, so other panels stop seeing the
                // deleted one.
                mainFrm.activePlate = plate;
                BtnCreateRectangular.Enabled = true;
                pltReferenceRectangle.UpdateThePlateImage = true;
                pltReferenceRectangle.Invalidate();
                pltReferenceRectangle.Update();
            }
        }

        private void lbClearSketched_Click(object sender, EventArgs e)
        {
            FrmMessageBox frmMess = new FrmMessageBox();
            DialogResult result = frmMess.Show(Properties.Resources.PnlNewPlate_BtnClearPlate_Click_Are_you_sure_you_wish_to_delete_the_scans_on_this_plate___This_is_irreversible_,
                                   Properties.Resources.PnlNewPlate_BtnClearPlate_Click_Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result == DialogResult.Yes)
            {
                // Deletes the saved sketch plate and builds an unsaved replacement from the sketch
                // boxes and radio buttons. The inputs are then unlocked just as in an unsaved
                // sketch rebuild.
                TankFileHelper.DeletePlate(MainForm.DataLocation, mainFrm.activeTank, pltReferenceSketched.GetPlate());
                var plate = new SketchPlate();
                plate.size = new Size(int.Parse(UnitConverter.ConvertTo(double.Parse(TxtBxL1Sk.Text)).ToString()), int.Parse(UnitConverter.ConvertTo(double.Parse(TxtBxL2Sk.Text)).ToString()));
                plate.PlateNum = nLRPlate.Value;
                plate.Row = nLRRow.Value;
                // L1, L2 and width must convert to values that print as whole numbers, or
                // int.Parse rejects them.
                plate.L1 = int.Parse(UnitConverter.ConvertFrom(double.Parse(TxtBxL1Sk.Text)).ToString());
                plate.L2 = int.Parse(UnitConverter.ConvertFrom(double.Parse(TxtBxL2Sk.Text)).ToString());
                plate.Width = int.Parse(UnitConverter.ConvertFrom(int.Parse(TxtBxWidthSk.Text)).ToString());
                plate.Overlap = mainFrm.activeTank.Overlap;
                plate.Orientation = rBOrientHorizontalSk.Checked ? Plate.PlateOrientation.Horizontal : Plate.PlateOrientation.Vertical;
                plate.Mode = rBScanParallelSk.Checked ? Plate.ScanMode.Parallel : Plate.ScanMode.Raster;
                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;

                var config = new ConfigDetails
                {
                    PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].
                        GetPeaks(),
                    CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                };
                plate.Calibration = config;

                BtnCreateSketched.Text = Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Create;
                Graphics graph = CreateGraphics();
                plate.GenerateTracks(ref graph, mainFrm.activeTank.Overlap);
                graph.Dispose();
                lbClearSketched.Visible = false;
                TxtBxWidthSk.Enabled = true;
                TxtBxL1Sk.Enabled = true;
                TxtBxL2Sk.Enabled = true;
                TxtBxSpOverlap.Enabled = true;
                rBScanRasterSk.Enabled = true;
                rBOrientHorizontalSk.Enabled = true;
                rBOrientVerticalSk.Enabled = true;
                rBScanParallelSk.Enabled = true;
                pltReferenceSketched.Enabled = true;
                Plate tempPlate = plate;
                pltReferenceSketched.SetPlate(tempPlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                mainFrm.activePlate = plate;
                BtnCreateSketched.Enabled = true;
                pltReferenceSketched.UpdateThePlateImage = true;
                pltReferenceSketched.Invalidate();
                pltReferenceSketched.Update();
            }
        }

        private void lbClearAnnular_Click(object sender, EventArgs e)
        {
            FrmMessageBox frmMess = new FrmMessageBox();
            DialogResult result = frmMess.Show(Properties.Resources.PnlNewPlate_BtnClearPlate_Click_Are_you_sure_you_wish_to_delete_the_scans_on_this_plate___This_is_irreversible_,
                                   Properties.Resources.PnlNewPlate_BtnClearPlate_Click_Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result == DialogResult.Yes)
            {
                // Centre is kept as the reference when the preview plate's reference cannot be
                // read, for instance when the preview holds no plate.
                Plate.PlateReference reference = Plate.PlateReference.Centre;
                try
                {
                    reference = pltReferenceAnnular.GetPlate().Reference;
                }
                catch (Exception)
                {

                }
                // The replacement annular plate is rebuilt from the boxes with the tank overlap
                // and the current track width. It is always horizontal and in parallel scan mode.
                TankFileHelper.DeletePlate(MainForm.DataLocation, mainFrm.activeTank, pltReferenceAnnular.GetPlate());
                var plate = new AnnularPlate();
                plate.PlateNum = nLRAnnularNumber.Value;
                plate.AnnularLength = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxAnnularLength.Text));
                plate.BaseLength = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxAnnBaseLength.Text));
                plate.Width = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxAWidth.Text));
                plate.Length = (int)UnitConverter.ConvertFrom(double.Parse(TxtBxALength.Text));
                plate.Overlap = mainFrm.activeTank.Overlap;
                plate.DefaultTrackWidth = this._defaultTrackWidth;
                plate.Orientation = Plate.PlateOrientation.Horizontal;
                plate.Mode = Plate.ScanMode.Parallel;
                plate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
                plate.Reference = reference;

                var config = new ConfigDetails
                {
                    PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].
                        GetPeaks(),
                    CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                    CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
                };
                plate.Calibration = config;

                BtnCreateAnnular.Text = Properties.Resources.PnlNewPlate_UpdateAnnularPlate_Create;
                Graphics graph = CreateGraphics();
                plate.GenerateTracks(ref graph, mainFrm.activeTank.Overlap);
                graph.Dispose();
                lbClearAnnular.Visible = false;
                TxtBxAnnularLength.Enabled = true;
                TxtBxAnnBaseLength.Enabled = true;
                TxtBxApOverlap.Enabled = true;
                TxtBxALength.Enabled = true;
                TxtBxAWidth.Enabled = true;
                pltReferenceAnnular.Enabled = true;
                rBAnScanwidth250.Enabled = true;
                rBAnScanwidth300.Enabled = true;
                // Calibration is offered again because the new plate has no scans.
                BtnCalibrateAnnular.Enabled = true;
                Plate tempPlate = plate;
                pltReferenceAnnular.SetPlate(tempPlate, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
                mainFrm.activePlate = plate;
                BtnCreateAnnular.Enabled = true;
                pltReferenceAnnular.UpdateThePlateImage = true;
                pltReferenceAnnular.Invalidate();
                pltReferenceAnnular.Update();
            }
        }

        private void rBOrientHorizontal_CheckedChanged(object sender, EventArgs e)
        {
            if (_processing == false)
            {
                _processing = true;
                _processing = false;
            }
        }

        private void rBOrientVertical_CheckedChanged(object sender, EventArgs e)
        {
            if (_processing == false)
            {
                _processing = true;
                _processing = false;
            }
        }

        private void btnListPlates_Click(object sender, EventArgs e)
        {
            // Setting DataSource to null before assigning the plate list makes the grid bind again
            // even when the list object is unchanged.
            mainFrm.pnlListPlates.dGVPlates.DataSource = null;
            mainFrm.pnlListPlates.dGVPlates.DataSource = mainFrm.activeTank.Plates;
            mainFrm.pnlListPlates.dGVPlates.Refresh();
            mainFrm.pnlListPlates.dGVPlates.Parent.Refresh();
            mainFrm.pnlListPlates.NoSelectionFlag = true; // so all plates can be loaded
            mainFrm.ShowControl(mainFrm.pnlListPlates);
        }

        private void TabPlates_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the plate of the newly selected tab. Each rebuild also checks the index
            // itself, so only one of these calls does work.
            if (TabPlates.SelectedIndex == 0)
                UpdateRectangularPlate(sender, e);
            if (TabPlates.SelectedIndex == 1)
                UpdateAnnularPlate(sender, e);
        }

        public void InitialiseTheControl()
        {
            // Resets all three tabs to default plates. _processing stops the rectangular box
            // writes from starting a rebuild halfway.
            _processing = true;

            //Set the filtering setting so it displays data in the selected Filter mode
            pltReferenceAnnular.TopBottomBoth = FilteredSet.TOP;
            pltReferenceRectangle.TopBottomBoth = FilteredSet.TOP;
            pltReferenceSketched.TopBottomBoth = FilteredSet.TOP;

            // All three defaults share one ConfigDetails snapshot of the selected calibration.
            var config = new ConfigDetails
            {
                PeaksList = mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GetPeaks(),
                CalReference = mainFrm.activeTank.CurrentlySelectedCalibration,
                CalFilename = mainFrm.activeTank.CalibrationFile[mainFrm.activeTank.CurrentlySelectedCalibration]
            };

            var annularPlate = new AnnularPlate(0, 2000, 1000, 3000, 1500);
            var rectangularPlate = new RectangularPlate(1, 1, 2000, 1000, Plate.PlateOrientation.Horizontal, Plate.PlateReference.TopLeft);
            var sketchPlate = new SketchPlate(1, 1, 1, 1500, 2000);
            // Boxes use TargetFormat on every tab. The overlap boxes show each default plate's own
            // overlap, though tracks are generated with the tank overlap.
            TxtBxLength.Text = UnitConverter.ConvertTo(rectangularPlate.size.Width).ToString(UnitConverter.TargetFormat);
            TxtBxWidth.Text = UnitConverter.ConvertTo(rectangularPlate.size.Height).ToString(UnitConverter.TargetFormat);
            TxtBxOverlap.Text = UnitConverter.ConvertTo(rectangularPlate.Overlap).ToString(UnitConverter.TargetFormat);

            TxtBxALength.Text = UnitConverter.ConvertTo(annularPlate.Length).ToString(UnitConverter.TargetFormat);
            TxtBxAnnBaseLength.Text =
                UnitConverter.ConvertTo(annularPlate.BaseLength).ToString(UnitConverter.TargetFormat);
            TxtBxAnnularLength.Text =
                UnitConverter.ConvertTo(annularPlate.AnnularLength).ToString(UnitConverter.TargetFormat);
            TxtBxApOverlap.Text = UnitConverter.ConvertTo(annularPlate.Overlap).ToString(UnitConverter.TargetFormat);
            TxtBxAWidth.Text = UnitConverter.ConvertTo(annularPlate.Width).ToString(UnitConverter.TargetFormat);

            TxtBxL1Sk.Text = UnitConverter.ConvertTo(sketchPlate.L1).ToString(UnitConverter.TargetFormat);
            TxtBxL2Sk.Text = UnitConverter.ConvertTo(sketchPlate.L2).ToString(UnitConverter.TargetFormat);
            TxtBxWidthSk.Text = UnitConverter.ConvertTo(sketchPlate.Width).ToString(UnitConverter.TargetFormat);
            TxtBxSpOverlap.Text = UnitConverter.ConvertTo(sketchPlate.Overlap).ToString(UnitConverter.TargetFormat);
            annularPlate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
            annularPlate.Calibration = config;



            rectangularPlate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
            rectangularPlate.Calibration = config;

            sketchPlate.AssociatedCalibrationIndex = mainFrm.activeTank.CurrentlySelectedCalibration;
            sketchPlate.Calibration = config;

            // Each plate gets a new Graphics from CreateGraphics for its track generation.
            Graphics gr = CreateGraphics();
            annularPlate.GenerateTracks(ref gr, mainFrm.activeTank.Overlap);
            gr.Dispose();
            gr = CreateGraphics();
            rectangularPlate.GenerateTracks(ref gr, mainFrm.activeTank.Overlap);
            gr.Dispose();
            gr = CreateGraphics();
            sketchPlate.GenerateTracks(ref gr, mainFrm.activeTank.Overlap);
            gr.Dispose();

            Plate one = annularPlate, two = rectangularPlate, thr = sketchPlate;
            pltReferenceAnnular.SetPlate(one, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
            pltReferenceRectangle.SetPlate(two, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);
            pltReferenceSketched.SetPlate(thr, (int)mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].Thickness);

            pltReferenceRectangle.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
            pltReferenceAnnular.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
            pltReferenceSketched.SetColourArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].ColourArray);
            pltReferenceRectangle.SetGreyArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
            pltReferenceAnnular.SetGreyArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);
            pltReferenceSketched.SetGreyArray(mainFrm.activeTank.Calibration[mainFrm.activeTank.CurrentlySelectedCalibration].GreyScaleArray);

            pltReferenceRectangle.UpdateThePlateImage = true;
            pltReferenceAnnular.UpdateThePlateImage = true;
            pltReferenceSketched.UpdateThePlateImage = true;

            pltReferenceSketched.Invalidate();
            pltReferenceAnnular.Invalidate();
            pltReferenceRectangle.Invalidate();

            pltReferenceSketched.Update();
            pltReferenceAnnular.Update();
            pltReferenceRectangle.Update();
            // Rectangular rebuilds are allowed again only after all previews are redrawn.
            _processing = false;
        }

        private void lrbScanwidth_Click(object sender, EventArgs e)
        {
            // Either 300 button, annular or rectangular, selects 300; any other sender selects
            // 250. Both tabs' radio pairs are checked together so they always show the same width.
            if (sender.Equals(this.rBAnScanwidth300) || sender.Equals(this.rBScanWidth300))
            {//300
                this._defaultTrackWidth = 300;
                this.rBAnScanwidth300.Checked = true;
                this.rBScanWidth300.Checked = true;
            }
            else
            {//250
                this._defaultTrackWidth = 250;
                this.rBAnScanwidth250.Checked = true;
                this.rBScanWidth250.Checked = true;
            }

            // Rectangular buttons rebuild the rectangular plate and annular buttons the annular
            // one. For an unsaved plate, the new width reaches it through DefaultTrackWidth before
            // its tracks are generated.
            if (sender.Equals(this.rBScanWidth250) || sender.Equals(this.rBScanWidth300))
                UpdateRectangularPlate(sender, e);
            else
                UpdateAnnularPlate(sender, e);
        }

        private void BtnCalibrate_Click(object sender, EventArgs e)
        {
            // The preview plate of the tab whose button was clicked becomes the active plate for
            // the calibrate panel. Any other sender leaves the active plate unchanged.
            if (sender.Equals(this.BtnCalibrateAnnular))
            {
                mainFrm.activePlate = this.pltReferenceAnnular.GetPlate();
            }
            else if (sender.Equals(this.BtnCalibrateRectangular))
            {
                mainFrm.activePlate = this.pltReferenceRectangle.GetPlate();
            }
            mainFrm.ShowControl(mainFrm.pnlCalibrate);
        }


        /// <summary>
        /// Tells LoadCalibration which tab's create button caption to read.
        /// </summary>
        public enum PlateType { Rectangular, Sketch, Annular };

    }
}
