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
            // Frame starts halfway down the caption so the caption sits across the top edge.
            Size textSize = TextRenderer.MeasureText(this.Text, this.Font);

            // Built from the clip rectangle, so a partial repaint draws the frame around the
            // invalidated area.
            Rectangle backRect = e.ClipRectangle;
            backRect.Y += (textSize.Height / 2);
            backRect.Height -= (textSize.Height / 2) - 1;

            e.Graphics.DrawRectangle(Pens.Red, backRect);

            Rectangle textRect = e.ClipRectangle;
            textRect.X += 6;
            textRect.Width = textSize.Width;
            textRect.Height = textSize.Height;

            // Caption background is filled first to hide the frame line behind the text.
            e.Graphics.FillRectangle(new SolidBrush(this.BackColor), textRect);
            e.Graphics.DrawString(this.Text, this.Font, new SolidBrush(this.ForeColor), textRect);
        }
    }
}
