using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace MilaBex.Controls.Forms
{
    /// <summary>
    /// The start-up window: the program's logo, its version and what it is doing.
    /// </summary>
    public class FrmSplashScreen : Form
    {
        private readonly FloormapLogo logo = new FloormapLogo { Dock = DockStyle.Fill, ForeColor = Color.FromArgb(84, 22, 110) };
        private readonly Label version = new Label { Dock = DockStyle.Bottom, Height = 24, TextAlign = ContentAlignment.MiddleRight };
        private readonly Label status = new Label { Dock = DockStyle.Bottom, Height = 24, TextAlign = ContentAlignment.MiddleLeft };

        public FrmSplashScreen(FloormapLogo.LogoE logo)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;
            ClientSize = new Size(480, 240);
            Controls.Add(this.logo);
            Controls.Add(status);
            Controls.Add(version);
            Logo = logo;
        }

        public FloormapLogo.LogoE Logo
        {
            get { return logo.Logo; }
            set { logo.Logo = value; }
        }

        public void SetVersion(string text)
        {
            version.Text = text;
        }

        public void UpdateStatus(string text)
        {
            status.Text = text;
            status.Refresh();
        }
    }

    /// <summary>
    /// Asks for a date on a calendar.
    /// </summary>
    public class FrmGetDate : Form
    {
        private readonly MonthCalendar calendar = new MonthCalendar { MaxSelectionCount = 1, Dock = DockStyle.Top };

        public FrmGetDate()
        {
            StartPosition = FormStartPosition.CenterScreen;
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, Height = 40, DialogResult = DialogResult.OK };
            Controls.Add(calendar);
            Controls.Add(ok);
            AcceptButton = ok;
            ClientSize = new Size(calendar.Width + 20, calendar.Height + 50);
        }

        public DateTime SelectedDate
        {
            get { return calendar.SelectionStart.Date; }
            set { calendar.SetDate(value); }
        }
    }

    /// <summary>
    /// Lets the user pick the language (culture) of the program from those it has translations
    /// for; English is always offered.
    /// </summary>
    public class FrmLanguage : Form
    {
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public FrmLanguage()
        {
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 360);
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, Height = 40, DialogResult = DialogResult.OK };
            Controls.Add(list);
            Controls.Add(ok);
            AcceptButton = ok;
            var folder = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? Application.ExecutablePath);
            var cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .Where(c => c.Name == "en" || (c.Name.Length > 0 && System.IO.Directory.Exists(System.IO.Path.Combine(folder ?? ".", c.Name))))
                .ToArray();
            list.Items.AddRange(cultures.Cast<object>().ToArray());
            list.DisplayMember = "NativeName";
        }

        public CultureInfo Culture
        {
            get { return list.SelectedItem as CultureInfo ?? CultureInfo.CurrentCulture; }
            set
            {
                var match = list.Items.Cast<CultureInfo>().FirstOrDefault(c => c.Name == value.Name || c.Name == value.TwoLetterISOLanguageName);
                if (match == null)
                    list.Items.Add(match = value);
                list.SelectedItem = match;
            }
        }
    }

    /// <summary>
    /// Shows the program's name and version and the serial number of the scanner.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox(string scannerSerial)
        {
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 160);
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var text = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = string.Format("{0}\nVersion {1}\nScanner: {2}", assembly.GetName().Name, assembly.GetName().Version, scannerSerial)
            };
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, Height = 40, DialogResult = DialogResult.OK };
            Controls.Add(text);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }

    /// <summary>
    /// Edits a colour set: its bands are listed with their range (in Minimum..Maximum units) and
    /// colours, and a band's start or end colour is changed by double-clicking it.
    /// </summary>
    public class FrmSelectColours : Form
    {
        private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly PictureBox preview = new PictureBox { Dock = DockStyle.Right, Width = 40 };
        private ColourSettingsList colours = new ColourSettingsList();

        public FrmSelectColours()
        {
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(480, 360);
            Maximum = 100;
            list.Columns.Add("From", 80);
            list.Columns.Add("To", 80);
            list.Columns.Add("Start colour", 120);
            list.Columns.Add("End colour", 120);
            list.MouseDoubleClick += EditBand;
            preview.Paint += (s, e) => PaintPreview(e.Graphics);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 50, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(new Button { Text = "OK", Size = new Size(100, 40), DialogResult = DialogResult.OK });
            buttons.Controls.Add(new Button { Text = "Cancel", Size = new Size(100, 40), DialogResult = DialogResult.Cancel });
            Controls.Add(list);
            Controls.Add(preview);
            Controls.Add(buttons);
        }

        public int Minimum { get; set; }
        public int Maximum { get; set; }

        /// <summary>
        /// A copy of the set is edited, so Cancel leaves the caller's set as it was.
        /// </summary>
        public ColourSettingsList SelectedColorSet
        {
            get { return colours; }
            set
            {
                colours = new ColourSettingsList();
                colours.AddRange((value ?? new ColourSettingsList()).Select(c => new ColourSettings(c)));
                Fill();
            }
        }

        private void Fill()
        {
            list.Items.Clear();
            foreach (var band in colours)
            {
                var item = new ListViewItem(new[]
                {
                    (Minimum + band.startRatio * (Maximum - Minimum)).ToString("0"),
                    (Minimum + band.endRatio * (Maximum - Minimum)).ToString("0"),
                    ColorTranslator.ToHtml(band.ColourStart),
                    ColorTranslator.ToHtml(band.ColourEnd)
                }) { Tag = band };
                list.Items.Add(item);
            }
            preview.Invalidate();
        }

        private void EditBand(object sender, MouseEventArgs e)
        {
            var hit = list.HitTest(e.Location);
            var band = hit.Item?.Tag as ColourSettings;
            if (band == null)
                return;
            var end = hit.Item.SubItems.IndexOf(hit.SubItem) == 3;
            using (var dialog = new ColorDialog { Color = end ? band.ColourEnd : band.ColourStart })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                if (end)
                    band.ColourEnd = dialog.Color;
                else
                    band.ColourStart = dialog.Color;
            }
            Fill();
        }

        private void PaintPreview(Graphics g)
        {
            var generator = new ColourBarGenerator(colours);
            for (var y = 0; y < preview.Height; y++)
                using (var pen = new Pen(generator.GetColor(1f - (float)y / Math.Max(1, preview.Height - 1))))
                    g.DrawLine(pen, 0, y, preview.Width, y);
        }
    }
}
