using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace MilaBex.Controls.Forms
{
    /// <summary>
    /// A touch-friendly open dialog: lists the folders under InitialDirectory that hold a file
    /// with Extension (or, with ShowFiles, the files that match Filter) and returns the chosen
    /// file in FileName.
    /// </summary>
    public class FrmLoadFile : Form
    {
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public FrmLoadFile()
        {
            InitialDirectory = Directory.GetCurrentDirectory();
            ShowFiles = true;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(600, 400);
            list.Font = new Font(list.Font.FontFamily, 14f);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 50, FlowDirection = FlowDirection.RightToLeft };
            var open = new Button { Text = "Open", Size = new Size(100, 40) };
            var cancel = new Button { Text = "Cancel", Size = new Size(100, 40), DialogResult = DialogResult.Cancel };
            open.Click += BtnOpen_Click;
            buttons.Controls.Add(open);
            buttons.Controls.Add(cancel);
            Controls.Add(list);
            Controls.Add(buttons);
            CancelButton = cancel;
            Load += (s, e) => Fill();
        }

        public string InitialDirectory { get; set; }
        public string Filter { get; set; }
        public string Extension { get; set; }
        public bool ShowFiles { get; set; }
        public string FileName { get; private set; }

        private string[] Patterns()
        {
            if (!string.IsNullOrEmpty(Extension))
                return new[] { "*" + Extension };
            if (string.IsNullOrEmpty(Filter))
                return new[] { "*.*" };
            var parts = Filter.Split('|');
            return parts.Length > 1 ? parts[1].Split(';') : new[] { "*.*" };
        }

        private void Fill()
        {
            list.Items.Clear();
            if (!Directory.Exists(InitialDirectory))
                return;
            var files = Patterns().SelectMany(p => Directory.GetFiles(InitialDirectory, p, SearchOption.AllDirectories)).Distinct();
            foreach (var file in files.OrderByDescending(File.GetLastWriteTime))
                list.Items.Add(new Entry(file, ShowFiles ? Path.GetFileName(file) : Path.GetFileName(Path.GetDirectoryName(file))));
        }

        private void BtnOpen_Click(object sender, EventArgs e)
        {
            var entry = list.SelectedItem as Entry;
            if (entry == null)
            {
                MessageBox.Show(Icons.FrmLoadFile_BtnOpen_Click_Please_select_file, Icons.FrmLoadFile_BtnOpen_Click_Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            FileName = entry.Path;
            DialogResult = DialogResult.OK;
            Close();
        }

        private class Entry
        {
            public Entry(string path, string text)
            {
                Path = path;
                Text = text;
            }

            public string Path { get; }
            public string Text { get; }

            public override string ToString()
            {
                return Text;
            }
        }
    }
}
