using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace MilaBex.Controls.NumericKeyboard
{
    /// <summary>
    /// On-screen number pad: edits a number and, on OK, writes it to the target control's text.
    /// With CheckBounds a value outside Minimum..Maximum is refused; without EnablePoint only
    /// whole numbers can be typed.
    /// </summary>
    public class FrmNumericKeyboard : Form
    {
        private readonly Control target;
        private readonly TextBox entry = new TextBox();
        private readonly Button pointKey;

        public FrmNumericKeyboard(Control target)
        {
            this.target = target;
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            EnablePoint = true;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(3 * 60 + 20, 6 * 60 + 20);
            TopMost = true;

            entry.Text = target.Text;
            entry.Font = new Font(Font.FontFamily, 16f);
            entry.SetBounds(10, 10, ClientSize.Width - 20, 50);
            Controls.Add(entry);

            for (var i = 1; i <= 9; i++)
            {
                var digit = i;
                AddKey(digit.ToString(), 10 + (i - 1) % 3 * 60, 70 + (i - 1) / 3 * 60, (s, e) => entry.Text += digit);
            }
            AddKey("-", 10, 250, (s, e) => entry.Text = entry.Text.StartsWith("-") ? entry.Text.Substring(1) : "-" + entry.Text);
            AddKey("0", 70, 250, (s, e) => entry.Text += "0");
            pointKey = AddKey(".", 130, 250, (s, e) => { if (!entry.Text.Contains(".")) entry.Text += "."; });
            AddKey("<-", 10, 310, (s, e) => { if (entry.Text.Length > 0) entry.Text = entry.Text.Substring(0, entry.Text.Length - 1); });
            AddKey("X", 70, 310, (s, e) => { DialogResult = DialogResult.Cancel; Close(); });
            AddKey("OK", 130, 310, (s, e) => Accept());
        }

        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }
        public bool CheckBounds { get; set; }

        public bool EnablePoint
        {
            get { return pointKey == null || pointKey.Enabled; }
            set { if (pointKey != null) pointKey.Enabled = value; }
        }

        public decimal Value
        {
            get
            {
                decimal value;
                return decimal.TryParse(entry.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
            set { entry.Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        private Button AddKey(string text, int x, int y, EventHandler click)
        {
            var button = new Button { Text = text };
            button.SetBounds(x, y, 58, 58);
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        private void Accept()
        {
            decimal value;
            if (!decimal.TryParse(entry.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out value)
                || (CheckBounds && (value < Minimum || value > Maximum)))
            {
                entry.BackColor = Color.LightPink;
                return;
            }
            target.Text = entry.Text;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
