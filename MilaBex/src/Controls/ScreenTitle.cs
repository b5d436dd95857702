using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MilaBex.Controls
{
    /// <summary>
    /// The title bar of a screen: its text, bold and centred, on the control's back colour.
    /// </summary>
    public class ScreenTitle : Label
    {
        public ScreenTitle()
        {
            TextAlign = ContentAlignment.MiddleCenter;
            Font = new Font(Font.FontFamily, 14f, FontStyle.Bold);
        }

        public ScreenTitle(IContainer container) : this()
        {
            container.Add(this);
        }
    }

    /// <summary>
    /// Label that draws its Image at the left and its text Gap pixels to the right of it.
    /// </summary>
    public class ImageLabel : Label
    {
        public int Gap { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            var left = 0;
            if (Image != null)
            {
                e.Graphics.DrawImage(Image, 0, (Height - Image.Height) / 2, Image.Width, Image.Height);
                left = Image.Width + Gap;
            }
            var rect = new Rectangle(left, 0, Width - left, Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, rect, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }

    public delegate void MessageBoxResponse(string response);
}
