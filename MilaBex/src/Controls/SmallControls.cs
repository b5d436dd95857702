using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MilaBex.Controls
{
    /// <summary>
    /// Label for a length field that shows the unit of the UnitConverter's target unit.
    /// </summary>
    public class UnitLabel : Label
    {
        public UnitLabel()
        {
        }

        public UnitLabel(IContainer container) : this()
        {
            container.Add(this);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Text = UnitConverter.TargetUnit;
            base.OnPaint(e);
        }
    }

    /// <summary>
    /// Label whose tab characters line up at TabStops (in pixels), the first at TabStopOffset.
    /// </summary>
    public class TabstopLabel : Label
    {
        public float TabStopOffset { get; set; }
        public float[] TabStops { get; set; } = new float[0];

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var format = new StringFormat())
            using (var brush = new SolidBrush(ForeColor))
            {
                format.SetTabStops(TabStopOffset, TabStops);
                e.Graphics.DrawString(Text, Font, brush, ClientRectangle, format);
            }
        }
    }

    /// <summary>
    /// A compass rose with its north arrow turned by direction (degrees, clockwise).
    /// </summary>
    public class Compass : Control
    {
        private int angle;

        public Compass()
        {
            DoubleBuffered = true;
        }

        public int direction
        {
            get { return angle; }
            set { angle = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var radius = Math.Min(Width, Height) / 2f - 2;
            var centre = new PointF(Width / 2f, Height / 2f);
            using (var pen = new Pen(ForeColor, 2))
                g.DrawEllipse(pen, centre.X - radius, centre.Y - radius, 2 * radius, 2 * radius);
            var state = g.Save();
            g.TranslateTransform(centre.X, centre.Y);
            g.RotateTransform(angle);
            using (var brush = new SolidBrush(ForeColor))
            {
                g.FillPolygon(brush, new[] { new PointF(0, -radius), new PointF(radius / 5, 0), new PointF(-radius / 5, 0) });
                g.DrawString("N", Font, brush, -Font.Size / 2, -radius - Font.Height < -centre.Y ? -radius : -radius - Font.Height);
            }
            g.Restore(state);
        }
    }

    /// <summary>
    /// Label showing the current time, updated every second.
    /// </summary>
    public class RealTimeClock : Label
    {
        private readonly Timer timer = new Timer { Interval = 1000 };

        public RealTimeClock()
        {
            TextAlign = ContentAlignment.MiddleCenter;
            Text = DateTime.Now.ToString("HH:mm:ss");
            timer.Tick += (s, e) => Text = DateTime.Now.ToString("HH:mm:ss");
            timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The program's logo for the mode it runs in.
    /// </summary>
    public class FloormapLogo : Control
    {
        public enum LogoE
        {
            None,
            FM3Di,
            MFLi3000
        }

        private LogoE logo;

        public FloormapLogo()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        public LogoE Logo
        {
            get { return logo; }
            set { logo = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (logo == LogoE.None)
                return;
            var text = logo == LogoE.FM3Di ? "Floormap3Di" : "MFLi3000";
            using (var font = new Font(Font.FontFamily, Math.Max(8f, Height / 3f), FontStyle.Bold))
            using (var brush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(text, font, brush, ClientRectangle, new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
        }
    }
}
