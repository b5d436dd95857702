using System;
using System.Drawing;
using System.Windows.Forms;

namespace MilaBex.Controls
{
    /// <summary>
    /// A number between Min and Max with a left (down) and a right (up) button. ValueChanged is
    /// raised when the value changes; the public Update field, when set, is called as well.
    /// </summary>
    public class NumericLeftRight : UserControl
    {
        public delegate void NumericLeftRightUpdate(object sender, EventArgs e);

        public event NumericLeftRightUpdate ValueChanged;

        /// <summary>
        /// Called after ValueChanged; callers clear it with null.
        /// </summary>
        public NumericLeftRightUpdate Update;

        private readonly Button left = new Button { Text = "<", Dock = DockStyle.Left, Width = 40 };
        private readonly Button right = new Button { Text = ">", Dock = DockStyle.Right, Width = 40 };
        private readonly Label label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private int value;
        private int min;
        private int max = 100;

        public NumericLeftRight()
        {
            Controls.Add(label);
            Controls.Add(left);
            Controls.Add(right);
            left.Click += (s, e) => Value = value - 1;
            right.Click += (s, e) => Value = value + 1;
            ShowValue();
        }

        public int Min
        {
            get { return min; }
            set { min = value; Value = this.value; }
        }

        public int Max
        {
            get { return max; }
            set { max = value; Value = this.value; }
        }

        /// <summary>
        /// Kept between Min and Max.
        /// </summary>
        public int Value
        {
            get { return value; }
            set
            {
                var clamped = Math.Max(min, Math.Min(max, value));
                var changed = clamped != this.value;
                this.value = clamped;
                ShowValue();
                if (!changed)
                    return;
                ValueChanged?.Invoke(this, EventArgs.Empty);
                Update?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ShowValue()
        {
            label.Text = value.ToString();
            left.Enabled = value > min;
            right.Enabled = value < max;
        }
    }
}
