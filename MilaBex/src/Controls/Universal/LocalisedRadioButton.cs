/*
 * SetImage must be called before UniversalEnabled, which sizes the button to that image and hides
 * its text. UniversalDisabled restores automatic sizing, black text and the saved text. Choosing
 * brushes and painting are kept apart: in Button appearance, SetFills picks the fill and text
 * brushes from LocalisedCommon on resize, check and enabled changes, and OnPaint draws with them.
 * Normal appearance uses the base drawing.
 */
using MilaBex.Controls.Universal;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MilaBex.Controls.Universal
{
    /// <summary>
    /// Radio button that can swap its text for an image; in Button appearance it paints its own
    /// state fill, the universal image, centred text or scaled image, and a tick at the top right
    /// when checked.
    /// </summary>
    public class LocalisedRadioButton : RadioButton, IUniversalControl
    {
        private Image _img;
        [Localizable(true)]
        private string _text;
        private bool _enabled;
        private Image _universalImage;

        #region common objects

        Brush fillB;
        Brush textB;
        LocalisedCommon common;

        #endregion

        public LocalisedRadioButton()
        {
            common = new LocalisedCommon();

            // Starting brushes for any painting that happens before SetFills is first called.
            fillB = common.FillBrush;
            textB = common.TextBrush;
        }

        public void SetImage(Image universal)
        {
            this._universalImage = universal;
        }

        public void UniversalEnabled()
        {
            this._enabled = true;
            BackgroundImage = _universalImage;
            ForeColor = Color.Transparent;
            this._text = this.Text;
            this.Text = string.Empty;
            AutoSize = false;
            // Reads the stored image's size, so SetImage must have supplied an image first.
            this.Size = new Size(_universalImage.Width, _universalImage.Height);
        }

        public void UniversalDisabled()
        {
            AutoSize = true;
            _enabled = false;
            BackgroundImage = null;
            ForeColor = Color.Black;
            // Restores the text saved by UniversalEnabled; before any enable call the text is kept.
            this.Text = this._text ?? this.Text;
        }
        #region fills & paint

        

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (Appearance == Appearance.Normal)
            {
                base.OnPaint(pevent);
                return;
            }

            Graphics g = pevent.Graphics;
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            g.FillRectangle(fillB, rect);
            if (BackgroundImage != null)
            {
                // The background image is stretched over the whole face, on top of the fill.
                g.DrawImage(BackgroundImage, rect);
            }

            // Non-blank text takes precedence, and Image is drawn only when there is no text to
            // show.
            if (this.Text != null && this.Text.Trim().Length > 0)
            {
                using (StringFormat sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;

                    g.DrawString(this.Text, this.Font, textB, rect, sf);
                }
            }
            else if (this.Image != null)
            {
                int borderSize = 4;
                // Fits the image inside the face less a 4-pixel border, keeping its aspect ratio.
                // Example: a 104 x 54 button gives a 100 x 50 box and maxRatio 2; a 200 x 50 image
                // (ratio 4) is relatively wider, so it scales by 100 / 200 = 0.5 to 100 x 25 and
                // is centred at (2, 14).
                float maxRatio = (float)(this.Width - borderSize) / (float)(this.Height - borderSize);
                float imageRatio = (float)Image.Width / (float)Image.Height;

                float scaleFactor = 1;
                // Images that already fit are drawn at their own size and are never enlarged.
                if ((Image.Height <= this.Height - borderSize) && (Image.Width <= this.Width - borderSize))
                {
                    scaleFactor = 1.0f;
                }
                else if (imageRatio > maxRatio)
                {
                    scaleFactor = (float)(this.Width - borderSize) / (float)Image.Width;
                }
                else
                {
                    scaleFactor = (float)(this.Height - borderSize) / (float)Image.Height;
                }

                Rectangle imgRect;
                Size imgSize = new Size((int)(scaleFactor * Image.Width), (int)(scaleFactor * Image.Height));
                imgRect = new Rectangle(new Point((this.Width - imgSize.Width) / 2, (this.Height - imgSize.Height) / 2), imgSize);

                if (this.Enabled)
                {
                    g.DrawImage(this.Image, imgRect);
                }
                else
                {
                    //gray scale the image
                    using (System.Drawing.Imaging.ImageAttributes grey = common.GreyAttributes())
                    {
                        // A disabled button draws its image through the greyscale colour matrix
                        // from LocalisedCommon.
                        g.DrawImage(this.Image, imgRect, 0, 0, this.Image.Width, this.Image.Height, GraphicsUnit.Pixel, grey);
                    }
                }
            }

            //select tick
            if (this.Checked)
            {
                using (Brush tickBrush = new SolidBrush(Color.FromArgb(0, 255, 0)))
                using (Pen greenPen = new System.Drawing.Pen((this.Enabled) ? tickBrush : common.FillBrushDisabled, 3))
                using (Pen blackPen = new System.Drawing.Pen(Brushes.Black, 5))
                {
                    Point[] tickpoints = new Point[3];
                    // The tick sits in the top-right corner at fixed offsets from the right edge,
                    // drawn in black under green to give it an outline.
                    tickpoints[0] = new Point(this.Width - 7, 5);
                    tickpoints[1] = new Point(this.Width - 22, 20);
                    tickpoints[2] = new Point(this.Width - 27, 15);
                    greenPen.StartCap = LineCap.Square;
                    greenPen.EndCap = LineCap.Square;

                    blackPen.StartCap = LineCap.Square;
                    blackPen.EndCap = LineCap.Square;

                    g.DrawLines(blackPen, tickpoints);
                    g.DrawLines(greenPen, tickpoints);
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Brushes are refreshed only in Button appearance, because Normal appearance never
            // reads them.
            if (Appearance == Appearance.Button)
                SetFills();
            
            base.OnResize(e);
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (Appearance == Appearance.Button)
                SetFills();

            base.OnCheckedChanged(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            if(Appearance == Appearance.Button)
                SetFills();

            base.OnEnabledChanged(e);
        }

        private void SetFills()
        {
            textB = this.Enabled ? common.TextBrush : common.TextBrushDisabled;

            if (this.Enabled)
            {
                // The enabled and checked states together pick one of four fills, so a disabled
                // checked button stays darker than a disabled unchecked one.
                fillB = Checked ? common.FillBrushChecked : common.FillBrush;
            }
            else
            {
                fillB = Checked ? common.FillBrushDisabledChecked : common.FillBrushDisabled;
            }

            this.Invalidate();
        }
        #endregion
    }
}
