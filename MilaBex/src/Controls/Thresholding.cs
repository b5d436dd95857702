using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MilaBex.Controls
{
    public delegate void PercentageChanged(int percentValue);

    /// <summary>
    /// A vertical threshold slider over a colour bar: Value runs from 0 to Maximum (Inverted puts
    /// 0 at the top), the scale is marked in ScaleSteps steps. Clicking or dragging sets the value
    /// and raises UpdatePercentage with it. The bar, the threshold line and the value text are
    /// drawn as DrawBar, DrawThreshold and DrawValue say; RecommendedThreshold is marked on the
    /// scale.
    /// </summary>
    public class Thresholding : UserControl
    {
        private int value;
        private Color[] colours = new Color[0];

        public Thresholding()
        {
            Maximum = 100;
            ScaleSteps = 10;
            DrawBar = true;
            DrawThreshold = true;
            DrawValue = true;
            DoubleBuffered = true;
        }

        public event PercentageChanged UpdatePercentage;

        public int Maximum { get; set; }
        public int ScaleSteps { get; set; }
        public bool DrawBar { get; set; }
        public bool DrawThreshold { get; set; }
        public bool DrawValue { get; set; }
        public bool Inverted { get; set; }
        public int? PreviousValue { get; set; }
        public int RecommendedThreshold { get; set; }

        public int Value
        {
            get { return value; }
            set
            {
                this.value = Math.Max(0, Math.Min(Maximum, value));
                Invalidate();
            }
        }

        public void SetColorList(ColourSettingsList list)
        {
            colours = new ColourBarGenerator(list).GetColorList(Math.Max(2, Maximum), 0f);
            Invalidate();
        }

        /// <summary>
        /// Goes back to the value it had before the last change.
        /// </summary>
        public void InitialiseControl()
        {
            if (PreviousValue.HasValue)
                Value = PreviousValue.Value;
        }

        private int ValueAt(int y)
        {
            var ratio = Height <= 1 ? 0 : (float)y / (Height - 1);
            if (!Inverted)
                ratio = 1 - ratio;
            return (int)Math.Round(ratio * Maximum);
        }

        private int YOf(int v)
        {
            var ratio = Maximum == 0 ? 0 : (float)v / Maximum;
            if (!Inverted)
                ratio = 1 - ratio;
            return (int)(ratio * (Height - 1));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            SetFromMouse(e.Y);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
                SetFromMouse(e.Y);
        }

        private void SetFromMouse(int y)
        {
            if (!Enabled)
                return;
            PreviousValue = value;
            Value = ValueAt(Math.Max(0, Math.Min(Height - 1, y)));
            UpdatePercentage?.Invoke(value);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var barWidth = Width / 3;
            for (var y = 0; y < Height && colours.Length > 0; y++)
            {
                var index = Math.Min(colours.Length - 1, ValueAt(y) * (colours.Length - 1) / Math.Max(1, Maximum));
                using (var pen = new Pen(Enabled ? colours[index] : Color.LightGray))
                    g.DrawLine(pen, 0, y, barWidth, y);
            }
            using (var pen = new Pen(ForeColor))
            {
                for (var step = 0; step <= ScaleSteps; step++)
                {
                    var y = YOf(Maximum * step / Math.Max(1, ScaleSteps));
                    g.DrawLine(pen, barWidth, y, barWidth + 6, y);
                }
                if (RecommendedThreshold > 0)
                {
                    var y = YOf(RecommendedThreshold);
                    g.DrawLine(Pens.Green, barWidth, y, Width, y);
                }
                var valueY = YOf(value);
                if (DrawThreshold)
                    g.DrawLine(Pens.Red, 0, valueY, Width, valueY);
                if (DrawBar)
                    g.FillPolygon(Brushes.Black, new[] { new Point(barWidth + 8, valueY), new Point(Width - 1, valueY - 6), new Point(Width - 1, valueY + 6) });
                if (DrawValue)
                    g.DrawString(value.ToString(), Font, Brushes.Black, barWidth + 8, Math.Max(0, valueY - Font.Height));
            }
        }
    }

    /// <summary>
    /// Up and down buttons that step a value from 0 to 100 by 5 and raise UpdatePercentage.
    /// </summary>
    public class ThresholdButtons : UserControl
    {
        private int value;

        public ThresholdButtons()
        {
            var up = new Button { Text = "+", Dock = DockStyle.Top, Height = 40 };
            var down = new Button { Text = "-", Dock = DockStyle.Bottom, Height = 40 };
            up.Click += (s, e) => Step(5);
            down.Click += (s, e) => Step(-5);
            Controls.Add(up);
            Controls.Add(down);
        }

        public event PercentageChanged UpdatePercentage;

        public int Value
        {
            get { return value; }
            set { this.value = Math.Max(0, Math.Min(100, value)); }
        }

        private void Step(int delta)
        {
            Value = value + delta;
            UpdatePercentage?.Invoke(value);
        }
    }
}
