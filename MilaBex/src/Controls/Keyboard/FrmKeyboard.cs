using System;
using System.Drawing;
using System.Windows.Forms;

namespace MilaBex.Controls.Keyboard
{
    /// <summary>
    /// On-screen keyboard for a touch screen: edits a copy of the target control's text and, on
    /// OK, writes it back to the target.
    /// </summary>
    public class FrmKeyboard : Form
    {
        private static readonly string[] Rows = { "1234567890", "QWERTYUIOP", "ASDFGHJKL-", "ZXCVBNM,./" };
        private readonly Control target;
        private readonly TextBox entry = new TextBox();
        private bool shift = true;

        public FrmKeyboard(Control target)
        {
            this.target = target;
            Text = target.Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(10 * 50 + 20, 6 * 50 + 60);
            TopMost = true;

            entry.Text = target.Text;
            entry.Font = new Font(Font.FontFamily, 16f);
            entry.SetBounds(10, 10, ClientSize.Width - 20, 40);
            Controls.Add(entry);

            for (var r = 0; r < Rows.Length; r++)
                for (var c = 0; c < Rows[r].Length; c++)
                {
                    var key = Rows[r][c];
                    AddKey(key.ToString(), 10 + c * 50, 60 + r * 50, 48, (s, e) => Type(key));
                }
            var y = 60 + Rows.Length * 50;
            AddKey("Shift", 10, y, 98, (s, e) => shift = !shift);
            AddKey("Space", 110, y, 198, (s, e) => Type(' '));
            AddKey("<-", 310, y, 98, (s, e) => Backspace());
            AddKey("Clear", 410, y, 98, (s, e) => entry.Text = string.Empty);
            AddKey("Cancel", 10, y + 50, 248, (s, e) => { DialogResult = DialogResult.Cancel; Close(); });
            AddKey("OK", 260, y + 50, 248, (s, e) => Accept());
        }

        private void AddKey(string text, int x, int y, int width, EventHandler click)
        {
            var button = new Button { Text = text };
            button.SetBounds(x, y, width, 48);
            button.Click += click;
            Controls.Add(button);
        }

        private void Type(char key)
        {
            entry.Text += shift ? char.ToUpper(key) : char.ToLower(key);
        }

        private void Backspace()
        {
            if (entry.Text.Length > 0)
                entry.Text = entry.Text.Substring(0, entry.Text.Length - 1);
        }

        private void Accept()
        {
            target.Text = entry.Text;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
