/*
 * Lets the operator choose one transverse scan track across a plate and reports its start and end
 * points in plate units through TransverseFeedback, or reports a cancel through WeCancelled. The
 * constructor picks a picture set from the plate's orientation and reference corner, and sets the
 * default choice. OnShown then fills the offset text box. Each radio button change records the
 * direction in _toOrigin and rewrites or shows the offset. BtnOK reads _toOrigin and the offset
 * text to build a track parallel to the plate's Y axis, raises the event and closes the form.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MilaBex;
using MilaBex.Controls.NumericKeyboard;
using MilaBex.FileFormats.FMTank;
using Floormap3D.Properties;


namespace Floormap3D.Forms
{
    public delegate void TransverseResponse(PointF start, PointF finish);
    public delegate void TransverseCancel();

    public partial class FrmTransverse : Form
    {
        /// <summary>
        /// Backing delegate for TransverseFeedback; BtnOK_Click invokes it directly with the start
        /// and end points.
        /// </summary>
        private TransverseResponse _deleGateResponse;

        public event TransverseResponse TransverseFeedback
        {
            add { _deleGateResponse += value; }
            remove { _deleGateResponse -= value; }
        }

        /// <summary>
        /// Backing delegate for WeCancelled, invoked directly by BtnCancel_Click.
        /// </summary>
        private TransverseCancel _deleGateCancel;

        public event TransverseCancel WeCancelled
        {
            add { _deleGateCancel += value; }
            remove { _deleGateCancel -= value; }
        }

        private bool _toOrigin; // if true the track runs towards the Origin, if false away from it

        /// <summary>
        /// Kept so that later handlers can read the plate's size and ScanMargin; only
        /// RectangularPlate gives tracks an extent.
        /// </summary>
        private Plate _plate;

        public FrmTransverse (Plate plate)
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;

            // The designer already checks this button before it attaches the CheckedChanged
            // handler, so no CheckedChanged fires here. The default offset is therefore written in
            // OnShown, not by Lrb_CheckedChanged.
            LrbNearFromOrigin.Checked = true;

            // Each reference corner gets its own set of six pictures so that the drawn track
            // matches the corner the operator sees.
            if (plate.Orientation == Plate.PlateOrientation.Horizontal)
            {
                switch (plate.Reference)
                {
                    case Plate.PlateReference.BottomRight:
                        LrbNearFromOrigin.Image = Resources.bottomright_right_up;
                        LrbAwayFromOrigin.Image = Resources.bottomright_left_up;
                        LrbNearToOrigin.Image = Resources.bottomright_right_down;
                        LrbAwayToOrigin.Image = Resources.bottomright_left_down;
                        LrbCentreToOrigin.Image = Resources.botrightcenterdown;
                        LrbCentreFromOrigin.Image = Resources.botrightcenterup;
                        break;
                    case Plate.PlateReference.TopLeft:
                        LrbNearFromOrigin.Image = Resources.topleft_left_down;
                        LrbAwayFromOrigin.Image = Resources.topleft_right_down;
                        LrbNearToOrigin.Image = Resources.topleft_left_up;
                        LrbAwayToOrigin.Image = Resources.topleft_right_up;
                        LrbCentreToOrigin.Image = Resources.topleftcenterup;
                        LrbCentreFromOrigin.Image = Resources.topleftcenterdown;
                        break;
                    case Plate.PlateReference.TopRight:
                        LrbNearFromOrigin.Image = Resources.topright_right_down;
                        LrbAwayFromOrigin.Image = Resources.topright_left_down;
                        LrbNearToOrigin.Image = Resources.topright_right_up;
                        LrbAwayToOrigin.Image = Resources.topright_left_up;
                        LrbCentreToOrigin.Image = Resources.toprightcenterup;
                        LrbCentreFromOrigin.Image = Resources.toprightcenterdown;
                        break;
                    default:
                        LrbNearFromOrigin.Image = Resources.TransNearFromOrig;
                        LrbAwayFromOrigin.Image = Resources.TransAwayFromOrig;
                        LrbNearToOrigin.Image = Resources.TransNearToOrig;
                        LrbAwayToOrigin.Image = Resources.TransAwayToOrig;
                        LrbCentreToOrigin.Image = Resources.leftcenterdown;
                        LrbCentreFromOrigin.Image = Resources.leftcenterup;
                        break;
                }
            }
            else
            {
                // we have to rotate all of the image resoruces 90 degrees clockwise as the plate is in landscape mode
                switch (plate.Reference)
                {
                    // Landscape plates reuse the set of the corner that a clockwise quarter turn
                    // carries onto this reference, then turn each picture to match. For example,
                    // the top-right pictures, once rotated, serve a bottom-right reference.
                    case Plate.PlateReference.BottomRight:
                        LrbNearFromOrigin.Image = Resources.topright_right_down;
                        LrbNearFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbAwayFromOrigin.Image = Resources.topright_left_down;
                        LrbAwayFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbNearToOrigin.Image = Resources.topright_right_up;
                        LrbNearToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbAwayToOrigin.Image = Resources.topright_left_up;
                        LrbAwayToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbCentreToOrigin.Image = Resources.toprightcenterup;
                        LrbCentreToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbCentreFromOrigin.Image = Resources.toprightcenterdown;
                        LrbCentreFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case Plate.PlateReference.TopLeft:
                        LrbNearFromOrigin.Image = Resources.TransNearFromOrig;
                        LrbNearFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbAwayFromOrigin.Image = Resources.TransAwayFromOrig;
                        LrbAwayFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbNearToOrigin.Image = Resources.TransNearToOrig;
                        LrbNearToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbAwayToOrigin.Image = Resources.TransAwayToOrig;
                        LrbAwayToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbCentreToOrigin.Image = Resources.leftcenterdown;
                        LrbCentreToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbCentreFromOrigin.Image = Resources.leftcenterup;
                        LrbCentreFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case Plate.PlateReference.TopRight:
                        LrbNearFromOrigin.Image = Resources.topleft_left_down;
                        LrbNearFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbAwayFromOrigin.Image = Resources.topleft_right_down;
                        LrbAwayFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbNearToOrigin.Image = Resources.topleft_left_up;
                        LrbNearToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbAwayToOrigin.Image = Resources.topleft_right_up;
                        LrbAwayToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbCentreToOrigin.Image = Resources.topleftcenterup;
                        LrbCentreToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbCentreFromOrigin.Image = Resources.topleftcenterdown;
                        LrbCentreFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    default:
                        LrbNearFromOrigin.Image = Resources.bottomright_right_up;
                        LrbNearFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbAwayFromOrigin.Image = Resources.bottomright_left_up;
                        LrbAwayFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbNearToOrigin.Image = Resources.bottomright_right_down;
                        LrbNearToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbAwayToOrigin.Image = Resources.bottomright_left_down;
                        LrbAwayToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbCentreToOrigin.Image = Resources.botrightcenterdown;
                        LrbCentreToOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        LrbCentreFromOrigin.Image = Resources.botrightcenterup;
                        LrbCentreFromOrigin.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                }
            }

            // The free-scan choice stays hidden and has no CheckedChanged handler, so _toOrigin
            // and the offset box never react to it.
            lRBFreeScan.Visible = false;

            // Matches the default near-edge, away-from-origin choice.
            _toOrigin = false;

            LrbNearFromOrigin.Checked = true;

            _plate = plate;
        }

        /// <summary>
        /// The form has no border style, so a one-pixel black frame is drawn just inside its edges.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
        }

        /// <summary>
        /// Runs once _plate is set, giving the near-edge default. With a ScanMargin of 25, the box
        /// shows 175 in display units.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            tbOffset.Text = _plate != null ? UnitConverter.ConvertTo(150 + _plate.ScanMargin).ToString(UnitConverter.TargetFormat) : "0";
        }

        private void tbOffset_Click(object sender, EventArgs e)
        {
            // The keyboard is bound to the clicked text box, so its limits apply to the offset
            // value.
            var fnk = new FrmNumericKeyboard((Control)sender);
            // Limits are converted from plate units to display units, the same units the text box
            // holds.
            fnk.Minimum = (decimal)UnitConverter.ConvertTo(150);
            if (_plate is RectangularPlate)
            {
                RectangularPlate rPlate = _plate as RectangularPlate;
                // The upper limit keeps the track 150 inside the far edge. For a 2000-wide plate
                // it is 1850. Other plate types get no maximum and no bounds check.
                fnk.Maximum = (decimal)UnitConverter.ConvertTo(rPlate.size.Width - 150);
                fnk.CheckBounds = true;
            }
            fnk.ShowDialog();
            fnk.Dispose();
        }

        /// <summary>
        /// Both points come from the offset text, which is converted back to plate units, and from
        /// the plate height. Non-rectangular plates return without raising an event or closing the
        /// form.
        /// </summary>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            PointF pSta, pFin;

            if (lRBFreeScan.Checked)
            {
                // A free scan spans the whole plate, from the origin to the opposite corner
                // (Width, Height).
                pSta = new PointF(0, 0);
                if (_plate is RectangularPlate)
                {
                    RectangularPlate rPlate = _plate as RectangularPlate;
                    pFin = new PointF(rPlate.size.Width, rPlate.size.Height);
                }
                else
                {
                    return;
                }
            }
            else if (_plate is RectangularPlate)
            {
                RectangularPlate rPlate = _plate as RectangularPlate;
                // With an offset of 175 and a height of 1500, an away track runs from (175, 0) to
                // (175, 1500). A track towards the origin swaps the two ends.
                if (!_toOrigin)
                {
                    pSta = new PointF((float)UnitConverter.ConvertFrom(float.Parse(tbOffset.Text)), 0);
                    pFin = new PointF((float)UnitConverter.ConvertFrom(float.Parse(tbOffset.Text)), rPlate.size.Height);
                }
                else
                {
                    pFin = new PointF((float)UnitConverter.ConvertFrom(float.Parse(tbOffset.Text)), 0);
                    pSta = new PointF((float)UnitConverter.ConvertFrom(float.Parse(tbOffset.Text)), rPlate.size.Height);
                }
            }
            else
            {
                return;
            }

            // Raised only after both points are set. The form then closes itself.
            _deleGateResponse.Invoke(pSta, pFin);
            Close();
        }

        /// <summary>
        /// The cancel event is raised before the form closes.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            _deleGateCancel.Invoke();
            Close();
        }

        /// <summary>
        /// Shared by the six track buttons. It fires both for the button being unchecked and for
        /// the one being checked, so the highlight moves with the selection.
        /// </summary>
        private void Lrb_CheckedChanged(object sender, EventArgs e)
        {
            var rb = sender as RadioButton;

            if (rb == null) return;

            // highlight the checked button
            if (rb.Checked)
            {
                rb.BackColor = Color.DarkMagenta;

                // the chosen button determines if its going towards or away from the Origin
                if (rb.Equals(LrbNearToOrigin) || rb.Equals(LrbAwayToOrigin) || rb.Equals(LrbCentreToOrigin))
                {
                    // Only the three ToOrigin buttons reverse the track, so that BtnOK_Click
                    // starts it at the plate height.
                    _toOrigin = true;
                }
                else
                {
                    _toOrigin = false;
                }

                // Centre tracks are the only ones whose offset box is shown and editable. They
                // start at half the plate width, 1000 for a 2000-wide plate.
                if (rb.Equals(LrbCentreFromOrigin) || rb.Equals(LrbCentreToOrigin))
                {
                    if (_plate is RectangularPlate)
                    {
                        var plate = _plate as RectangularPlate;
                        var width = plate.size.Width/2;
                        tbOffset.Text = string.Format("{0}", UnitConverter.ConvertTo(width).ToString(UnitConverter.TargetFormat));
                        tbOffset.Enabled = true;
                        tbOffset.Visible = true;
                        LlblOffset.Visible = true;

                    }
                    else
                    {
                        // On other plate types the offset text is left as it was.
                        MessageBox.Show(Resources.FrmTransverse_Lrb_CheckedChanged_Transverse_tracks_not_implemented_on_this_plate_type, Resources.FrmTransverse_Lrb_CheckedChanged_No_Transverse_Tracks, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else if (rb.Equals(LrbNearFromOrigin) || rb.Equals(LrbNearToOrigin))
				{
					// A near track sits 150 plus the scan margin from the origin edge, and its box
					// is hidden so the value is fixed.
					tbOffset.Text = string.Format("{0}", UnitConverter.ConvertTo(150 + _plate.ScanMargin).ToString(UnitConverter.TargetFormat));
					tbOffset.Visible = false;
                    LlblOffset.Visible = false;
                }
                else
                {
                    if (_plate is RectangularPlate)
                    {
                        var plate = _plate as RectangularPlate;
                        // An away track mirrors the near one from the far edge. With a width of
                        // 2000 and a margin of 25, it gives 1825.
                        tbOffset.Text = string.Format("{0}", UnitConverter.ConvertTo(plate.size.Width - 150 - _plate.ScanMargin).ToString(UnitConverter.TargetFormat));
                        tbOffset.Visible = false;
                        LlblOffset.Visible = false;
                    }
                    else
                    {
                        MessageBox.Show(Resources.FrmTransverse_Lrb_CheckedChanged_Transverse_tracks_not_implemented_on_this_plate_type, Resources.FrmTransverse_Lrb_CheckedChanged_No_Transverse_Tracks, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else
            {
                // Clears the highlight of the button that lost the selection.
                rb.BackColor = Color.Transparent;
            }
        }
    }
}
