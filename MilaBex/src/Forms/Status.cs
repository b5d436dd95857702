/*
 * Start-up splash form with two status labels, a progress bar, a version label and a small
 * animated marker drawn over the logo. The constructor clones the logo once. A 500 ms Windows
 * Forms timer then redraws a fresh copy on each tick with a white 20x20 square moved further
 * along, so only one square shows at a time. The public setters may be called from worker threads;
 * each one marshals itself onto the control's thread with Invoke and repeats the call there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MilaBex.Forms
{
    /// <summary>
    /// This form displays the status of the start up process
    /// It may not be used anywhere near the final version,
    /// but I think it will be implemented into the final version
    /// as it provides a nice user experience.
    /// </summary>
    public partial class Status : Form
    {
        /// <summary>
        /// This timer is used to animate the arrows in between
        /// the two logos
        /// </summary>
        private readonly Timer timer;

        /// <summary>
        /// Untouched copy of the logo; each frame starts from it, so earlier squares do not stay on
        /// screen.
        /// </summary>
        private readonly Bitmap bmpInitial;

        /// <summary>
        /// The actual bitmap file that is Displayed on the UI
        /// </summary>
        private Bitmap bmpDisplay;

        /// <summary>
        /// The current iteration of the arrow animation
        /// </summary>
        private int arrow;

        /// <summary>
        /// The number of times the arrows appear in the animation
        /// </summary>
        private readonly int numArrows = 7;

        /// <summary>
        /// The starting position of the arrows
        /// </summary>
        private readonly PointF start = new Point(113, 69);

        /// <summary>
        /// The final position of the arrows
        /// </summary>
        private readonly PointF end = new Point(321, 69);

        /// <summary>
        /// The size of the arrows
        /// </summary>
        private readonly Size arrowSize = new Size(20, 20);

        public Status()
        {
            InitializeComponent();

            //clear the labels
            LowerLabel.Text = string.Empty;
            UpperLabel.Text = string.Empty;

            //display the current assembly version
            LblVersion.Text = AssemblyVersion;

            //grab a clean copy before the timer alters the image
            bmpInitial = (Bitmap) pictureBox1.Image.Clone();


            // A Windows Forms timer raises Tick on the UI thread, so the handler can touch
            // pictureBox1 directly.
            timer = new Timer();
            timer.Interval = 500;
            timer.Tick += timer_Tick;
            timer.Start();

            FormClosed += (s, e) => timer.Stop();
            VisibleChanged += (s, e) => { if (Visible) timer.Start(); };
            Disposed += (s, e) => timer.Dispose();
        }

        /// <summary>
        /// Callback on timer and store the result
        /// to the Display Bitmap
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // arrow is 1 to 7 when drawn, because it is incremented before drawing and wrapped to
            // 0 after, so the square never sits exactly at start. Example: arrow 3 gives an X
            // offset of 3*(321-113)/7, about 89.1, so the square is drawn at X 202.1.
            arrow++;

            // The previous frame is disposed before the next one is made, so only one display
            // bitmap is held at a time.
            if (bmpDisplay != null)
                bmpDisplay.Dispose();

            bmpDisplay = null;
            bmpDisplay = new Bitmap(bmpInitial);

            using (var g = Graphics.FromImage(bmpDisplay))
            {
                var draw = start.Add(new PointF(arrow*(end.X - start.X)/numArrows, 0));
                g.FillRectangles(Brushes.White, new[] {new RectangleF(draw, arrowSize)});
            }

            pictureBox1.Image = bmpDisplay;
            pictureBox1.Invalidate();

            arrow %= numArrows;
        }

        /// <summary>
        /// Sets the status displayed under the version numbers
        /// </summary>
        /// <param name="text"></param>
        public void SetLowerStatus(string text)
        {
            // Invoke blocks the calling thread until the UI thread has set the text.
            if (LowerLabel.InvokeRequired)
                LowerLabel.Invoke(new MethodInvoker(() => { SetLowerStatus(text); }));
            else
                LowerLabel.Text = text;
        }

        /// <summary>
        /// Sets the status displayed under the MilaBex banner
        /// </summary>
        /// <param name="text"></param>
        public void SetUpperStatus(string text)
        {
            if (UpperLabel.InvokeRequired)
                UpperLabel.Invoke(new MethodInvoker(() => { SetUpperStatus(text); }));
            else
                UpperLabel.Text = text;
        }

        /// <summary>
        /// Paints the form BlackBorder
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Width-1 and Height-1 keep the right and bottom edges of the one-pixel border inside
            // the form.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
        }

        public void SetProgressMaximum(int i)
        {
            // Set the maximum before calling SetProgress, since setting ProgressBar.Value outside
            // Minimum to Maximum throws ArgumentOutOfRangeException.
            if (ProgressBar.InvokeRequired)
                ProgressBar.Invoke(new MethodInvoker(() => { SetProgressMaximum(i); }));
            else
                ProgressBar.Maximum = i;
        }


        public void SetProgress(int i)
        {
            if (ProgressBar.InvokeRequired)
                ProgressBar.Invoke(new MethodInvoker(() => { SetProgress(i); }));
            else
                ProgressBar.Value = i;
        }

        public void IncreaseProgress(int i)
        {
            // Increment clamps the value to the bar's range instead of throwing.
            if (ProgressBar.InvokeRequired)
                ProgressBar.Invoke(new MethodInvoker(() => { IncreaseProgress(i); }));
            else
                ProgressBar.Increment(i);
        }

        /// <summary>
        /// Version of the assembly that defines Status, shown in LblVersion.
        /// </summary>
        public string AssemblyVersion => GetType().Assembly.GetName().Version.ToString();
    }
}
