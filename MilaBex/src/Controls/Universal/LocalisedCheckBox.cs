/*
 * A check box that, in Button appearance, paints its own face: a fill coloured by its state, the
 * text centred to the right of a 30-pixel tick area, and a green tick when checked or an orange
 * question mark when indeterminate. SetFills picks the fill and text brushes from LocalisedCommon
 * whenever the check state or the enabled state changes, then invalidates; OnPaint draws with
 * those brushes. Normal appearance keeps the base drawing. The IUniversalControl methods do
 * nothing here.
 */
using MilaBex.Controls.Universal;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Resources;

namespace MilaBex.Controls.Universal
{
    public class LocalisedCheckBox : CheckBox, IUniversalControl
    {
        #region common objects

        /// <summary>
        /// Half-transparent white laid over the tick area so it stands apart from the fill.
        /// </summary>
        Brush checkboxBrush = new SolidBrush(Color.FromArgb(128, Color.White));
        LocalisedCommon common;

        #endregion

        public LocalisedCheckBox ()
        {
            common = new LocalisedCommon();

            // Starting brushes cover any painting that happens before SetFills has run.
            fillB = common.FillBrush;
            textB = common.TextBrush;
        }

        public LocalisedCheckBox(IContainer container)
            : this()
        {
            // Registers with the designer container, which then disposes the control along with
            // itself.
            container.Add(this);
        }

        public void SetImage(Image universal){}
        public void UniversalEnabled(){}
        public void UniversalDisabled(){}

        #region fills & paint

        private Brush fillB;
        private Brush textB;

        protected override void OnCheckStateChanged(EventArgs e)
        {
            base.OnCheckStateChanged(e);
            SetFills();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            SetFills();
        }

        private void SetFills()
        {
            textB = this.Enabled ? common.TextBrush : common.TextBrushDisabled;

            // A disabled box uses the plain disabled fill whatever its check state, and
            // Indeterminate shares the unchecked fill.
            if (this.Enabled)
            {
                switch (base.CheckState)
                {
                    case CheckState.Checked:
                        fillB = common.FillBrushChecked;
                        break;

                    case CheckState.Unchecked:
                    case CheckState.Indeterminate:
                        fillB = common.FillBrush;
                        break;
                }
            }
            else
            {
                fillB = common.FillBrushDisabled;
            }

            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (Appearance == Appearance.Normal)
            {
                base.OnPaint(pevent);
                return;
            }

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            sf.Trimming = StringTrimming.EllipsisCharacter;

            Graphics g = pevent.Graphics;
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            g.FillRectangle(fillB, rect);

            if (this.Text != null && this.Text.Trim().Length > 0)
            {
                // Text is moved clear of the tick area only when there is room; on narrower boxes
                // it is centred over the whole face.
                if (rect.Width > 30)
                {
                    rect.X += 30;
                    rect.Width -= 30;
                }

                g.DrawString(this.Text, this.Font, textB, rect, sf);
            }

            GraphicsPath gp = new GraphicsPath();
            PointF[] tickpoints = new PointF[3];
            // The tick spans 15 pixels vertically, so an offset of Height / 2 - 7.5 centres it; at
            // Height 30 the points are (25, 7.5), (10, 22.5) and (5, 17.5).
            tickpoints[0] = new PointF(25, 0 + (this.Height / 2f - 7.5f));
            tickpoints[1] = new PointF(10, 15 + (this.Height / 2f - 7.5f));
            tickpoints[2] = new PointF(5, 10 + (this.Height / 2f - 7.5f));
            gp.AddLines(tickpoints);

            // Drawn first and wider than the green pen, so the tick gets a black outline.
            Pen blackPen = new System.Drawing.Pen(Brushes.Black, 4.5f);
            blackPen.StartCap = LineCap.Square;
            blackPen.EndCap = LineCap.Square;

            Rectangle tickRect = new Rectangle(0, 0, 30, this.Height);
            g.FillRectangle(checkboxBrush, tickRect);

            // An unchecked box leaves the tick area empty.
            switch (CheckState)
            {
                case CheckState.Checked:
                    SolidBrush greenBrush = new SolidBrush(Color.FromArgb(0, 255, 0));
                    // A disabled box draws the tick in the disabled fill colour instead of green.
                    Pen greenPen = new System.Drawing.Pen((this.Enabled) ? greenBrush : common.FillBrushDisabled, 3);
                    greenPen.StartCap = LineCap.Square;
                    greenPen.EndCap = LineCap.Square;

                    g.DrawLines(blackPen, tickpoints);
                    g.DrawLines(greenPen, tickpoints);
                    greenPen.Dispose();
                    greenBrush.Dispose();
                    break;

                case CheckState.Indeterminate:
                    GraphicsPath questionMark = new GraphicsPath();
                    // Converts 28 points to pixels for the device, about 37.3 pixels at 96 dpi,
                    // centred in the tick area.
                    questionMark.AddString("?", Font.FontFamily, (int)FontStyle.Bold, 28.0f * g.DpiY / 72.0f, tickRect, sf);
                    gp.Widen(blackPen);
                    g.FillPath(Brushes.Orange, questionMark);
                    g.DrawPath(Pens.Black, questionMark);
                    questionMark.Dispose();
                    break;
            }

            blackPen.Dispose();
            gp.Dispose();
            sf.Dispose();
        }
        #endregion
    }
}
