/*
 * A group box that draws its own frame in BorderColor, falling back to red when no colour is set.
 * It then paints its title over the frame on a patch of BackColor.
 */
using System.Windows.Forms;
using System.Drawing;

namespace MilaBex.Controls.Universal
{
    public class LocalisedGroupBox : GroupBox
    {
        private Color borderColor;
        public Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                borderColor = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Size textSize = TextRenderer.MeasureText(this.Text, this.Font);

            // Built from the client area, so a partial repaint still draws the frame around the
            // whole control.
            Rectangle backRect = this.ClientRectangle;
            // Starting the frame half a title height down makes its top edge run through the
            // middle of the title.
            backRect.Y += (textSize.Height / 2);
            backRect.Height -= (textSize.Height / 2) - 1;

            using (Pen framePen = new Pen(borderColor.IsEmpty ? Color.Red : borderColor))
            {
                e.Graphics.DrawRectangle(framePen, backRect);
            }

            Rectangle textRect = this.ClientRectangle;
            textRect.X += 6;
            // The title patch is exactly the measured text size, 6 pixels in from the left, so
            // filling it with BackColor erases the frame line behind the text.
            textRect.Width = textSize.Width;
            textRect.Height = textSize.Height;

            using (SolidBrush backBrush = new SolidBrush(this.BackColor))
            using (SolidBrush foreBrush = new SolidBrush(this.ForeColor))
            {
                e.Graphics.FillRectangle(backBrush, textRect);
                e.Graphics.DrawString(this.Text, this.Font, foreBrush, textRect);
            }
        }
    }
}
