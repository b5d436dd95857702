using System.Drawing;
using System.Windows.Forms;

namespace MilaBex.Controls.Universal
{
    /// <summary>
    /// Flat button in the house colours (its BackColor, grey when disabled) with centred text, or
    /// its image when it has no text; in universal mode it shows the universal image instead of
    /// the text.
    /// </summary>
    public class LocalisedButton : Button, IUniversalControl
    {
        private Image _universalImage;
        private string _text;
        private readonly LocalisedCommon common = new LocalisedCommon();

        public LocalisedButton()
        {
            BackColor = common.MilaBexPurple;
            ForeColor = Color.White;
            FlatStyle = FlatStyle.Flat;
        }

        public void SetImage(Image universal)
        {
            _universalImage = universal;
        }

        public void UniversalEnabled()
        {
            _text = Text;
            Text = string.Empty;
            BackgroundImage = _universalImage;
            BackgroundImageLayout = ImageLayout.Zoom;
        }

        public void UniversalDisabled()
        {
            BackgroundImage = null;
            Text = _text ?? Text;
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            var g = pevent.Graphics;
            var rect = new Rectangle(0, 0, Width, Height);
            using (var fill = new SolidBrush(Enabled ? BackColor : Color.LightGray))
                g.FillRectangle(fill, rect);
            if (BackgroundImage != null)
            {
                g.DrawImage(BackgroundImage, rect);
            }
            else if (!string.IsNullOrEmpty(Text))
            {
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                using (var text = new SolidBrush(Enabled ? ForeColor : Color.Gray))
                    g.DrawString(Text, Font, text, rect, format);
            }
            else if (Image != null)
            {
                var location = new Point((Width - Image.Width) / 2, (Height - Image.Height) / 2);
                if (Enabled)
                    g.DrawImage(Image, new Rectangle(location, Image.Size));
                else
                    using (var grey = common.GreyAttributes())
                        g.DrawImage(Image, new Rectangle(location, Image.Size), 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, grey);
            }
        }
    }

    /// <summary>
    /// Label that shows the universal image instead of its text in universal mode.
    /// </summary>
    public class LocalisedLabel : Label, IUniversalControl
    {
        private Image _universalImage;
        private string _text;

        public void SetImage(Image universal)
        {
            _universalImage = universal;
        }

        public void UniversalEnabled()
        {
            _text = Text;
            Text = string.Empty;
            Image = _universalImage;
        }

        public void UniversalDisabled()
        {
            Image = null;
            Text = _text ?? Text;
        }
    }

    /// <summary>
    /// Vertical scroll bar; it has no text, so universal mode leaves it as it is.
    /// </summary>
    public class LocalisedVScrollbar : VScrollBar, IUniversalControl
    {
        public void SetImage(Image universal)
        {
        }

        public void UniversalEnabled()
        {
        }

        public void UniversalDisabled()
        {
        }
    }
}
