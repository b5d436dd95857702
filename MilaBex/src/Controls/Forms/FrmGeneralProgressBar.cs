using System;
using System.Drawing;
using System.Windows.Forms;

namespace MilaBex.Controls.Forms
{
    /// <summary>
    /// A small window with a line of text and a progress bar, for long jobs. Its methods may be
    /// called from any thread.
    /// </summary>
    public class FrmGeneralProgressBar : Form
    {
        private readonly Label label = new Label { Dock = DockStyle.Top, Height = 40, TextAlign = ContentAlignment.MiddleCenter };
        private readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Top, Height = 30 };

        public FrmGeneralProgressBar()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 80);
            Controls.Add(bar);
            Controls.Add(label);
        }

        private void OnUi(Action action)
        {
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }

        public void SetMarkers(int minimum, int maximum, int step)
        {
            OnUi(() =>
            {
                bar.Minimum = minimum;
                bar.Maximum = Math.Max(minimum, maximum);
                bar.Step = step;
                bar.Value = minimum;
            });
        }

        public void SetText(string text)
        {
            OnUi(() => label.Text = text);
        }

        public void IncreaseProgress()
        {
            OnUi(() => bar.Value = Math.Min(bar.Maximum, bar.Value + bar.Step));
        }

        public void SetProgressValue(int value)
        {
            OnUi(() => bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value)));
        }

        public void SetLocationToScreenCentre()
        {
            var screen = Screen.PrimaryScreen.WorkingArea;
            StartPosition = FormStartPosition.Manual;
            Location = new Point(screen.Left + (screen.Width - Width) / 2, screen.Top + (screen.Height - Height) / 2);
        }
    }
}
