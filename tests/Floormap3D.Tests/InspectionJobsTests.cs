using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Floormap3D.Panels;
using MilaBex;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using Xunit;

// MainForm keeps its data folders and mode in static fields: the tests of this project run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Floormap3D.Tests
{
    /// <summary>
    /// The day-to-day jobs behind the licence check: each test sets MainForm up as OnLoad does
    /// once the check has passed (mode, data folders, status, colours, panels, scanner), then
    /// drives the panels' own handlers. Dialogs are answered by a timer, as an operator would.
    /// </summary>
    public class InspectionJobsTests : IDisposable
    {
        internal readonly string data = Path.Combine(Path.GetTempPath(), "fm3d-jobs-" + Guid.NewGuid().ToString("N"));
        internal readonly List<string> messages = new List<string>();
        internal Func<Form, bool> dialogAnswer = f => false;

        public InspectionJobsTests()
        {
            foreach (string sub in new[] { "Inspections", "ConfigurationFiles", "CalibrationFiles" })
                Directory.CreateDirectory(Path.Combine(data, sub));
        }

        public void Dispose()
        {
            try { Directory.Delete(data, true); } catch (IOException) { }
        }

        internal static object Get(object o, string name)
        {
            Type type = o.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null)
                type = type.BaseType;
            return type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        internal static object Call(object o, string name, params object[] args)
        {
            Type type = o.GetType();
            while (!type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly).Any(x => x.Name == name))
                type = type.BaseType;
            MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == name && x.GetParameters().Length == args.Length);
            return m.Invoke(o, args);
        }

        /// <summary>
        /// MainForm shown on screen as the program shows it. Its OnLoad (splash, data folder, the
        /// licence check, then the set-up that Open does) is left out: the jobs begin behind the check.
        /// </summary>
        internal class ShownMainForm : MainForm
        {
            protected override void OnLoad(EventArgs e)
            {
            }
        }

        /// <summary>Hides the main windows this thread's job showed, so that a later job sees only its own.</summary>
        internal static void HideMainForms()
        {
            foreach (Form form in Application.OpenForms.OfType<ShownMainForm>().Where(f => !f.InvokeRequired).ToList())
                form.Hide();
        }

        /// <summary>Lets the UI run until the archive panel's copy thread has ended (at most a minute).</summary>
        private static void WaitForBackup(PnlArchive p)
        {
            DateTime end = DateTime.Now.AddMinutes(1);
            while (((Thread)Get(p, "backupThread")).IsAlive && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        internal static void Click(object o, string handler)
        {
            Call(o, handler, null, EventArgs.Empty);
        }

        /// <summary>One timer tick: message boxes are read and answered Yes/OK, other dialogs by dialogAnswer.</summary>
        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
            {
                if (form.GetType().Name == "FrmMessageBox")
                {
                    messages.Add(((Control)Get(form, "LblText")).Text);
                    form.DialogResult = (DialogResult)Get(form, "Btn1Result");
                }
                else if (!dialogAnswer(form))
                {
                    form.DialogResult = DialogResult.Cancel;
                }
            }
        }

        /// <summary>Runs a test body on an STA thread with the answering timer.</summary>
        internal void Run(Action body)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) => Answer();
                timer.Start();
                try { body(); }
                catch (Exception ex) { failure = ex; }
                timer.Stop();
                HideMainForms();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(3)), "the job did not end");
            if (failure != null) throw new Exception("job failed; messages: " + string.Join(" | ", messages), failure);
        }

        /// <summary>MainForm as OnLoad leaves it after the licence check gave the mode, shown.</summary>
        internal MainForm Open(MainForm.ProgramMode mode)
        {
            MainForm.DataLocation2 = data;
            MainForm.DataLocation = Path.Combine(data, "Inspections");
            var form = new ShownMainForm();
            MainForm.Mode = mode;
            MainForm.ScanButtonActive = false;
            form.RatioFilename = Path.Combine(data, "TopBottomSettings.xml");
            form.InspectionStat = new InspectionStatus();
            if (form.InspectionStat.Exists(MainForm.DataLocation))
                form.InspectionStat = InspectionStatus.Load(MainForm.DataLocation);
            else
                form.InspectionStat.Save(MainForm.DataLocation);
            typeof(MainForm).GetField("colourSettingsFile", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(form, Path.Combine(data, "ConfigurationFiles", "ColourSettings.dat"));
            form.ColourSettings = new Dictionary<string, ColourSettingsList>();
            foreach (string map in Enum.GetNames(typeof(MainForm.ColourMaps)))
            {
                var list = new ColourSettingsList();
                list.Add(new ColourSettings(0, 0f, 1f, Color.Black, Color.White));
                form.ColourSettings.Add(map, list);
            }
            form.EncoderRatio = 1;
            Call(form, "InitialisePanels");
            form.ScanConfig = new ScannerConfiguration { MarginStart = 160, MarginEnd = 80, MarginSide = 25, ScanheadWidth = 300, ADCBits = 8 };
            form.FindScanner();
            Call(form, "PopulateFields");
            form.Show();
            return form;
        }

        /// <summary>Fills the new-inspection panel and presses Continue; returns the tank file.</summary>
        internal string NewInspection(MainForm form, string tankId)
        {
            PnlInspection p = form.pnlInspection;
            form.ShowControl(p);
            ((TextBox)Get(p, "TxtBxCustomer")).Text = "Acme";
            ((TextBox)Get(p, "TxtBxLocation")).Text = "Hull";
            ((TextBox)Get(p, "TxtBxTankID")).Text = tankId;
            ((TextBox)Get(p, "TxtBxOperator")).Text = "Op";
            ((TextBox)Get(p, "TxtBxServiceCompany")).Text = "Svc";
            ((TextBox)Get(p, "TxtBxDiameter")).Text = "20000";
            ((TextBox)Get(p, "TxtBxAnnularWidth")).Text = "500";
            ((TextBox)Get(p, "TxtBxNumberOfAnnulars")).Text = "12";
            ((TextBox)Get(p, "TxtBxOverlap")).Text = "50";
            Click(p, "BtnContinue_Click");
            Assert.NotNull(form.activeTank);
            return form.InspectionStat.InspectionLocation;
        }

        [Fact]
        public void NewInspectionIsSavedAndLoadedBack()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                string file = NewInspection(form, "T1");
                Assert.True(File.Exists(file), file);
                Assert.EndsWith(".fm3insp", file);

                MainForm again = Open(MainForm.ProgramMode.FM3Di);
                again.LoadInspection(file, true);
                Assert.Equal("T1", again.activeTank.TankID);
                Assert.Equal("Hull", again.activeTank.Location);
                Assert.Equal(12, again.activeTank.NumberOfAnnulars);
            });
        }

        [Fact]
        public void UnreadableInspectionLeavesTheLoadedOneInPlace()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                NewInspection(form, "T6");
                string bad = Path.Combine(data, "Inspections", "bad.fm3insp");
                File.WriteAllText(bad, "not xml");

                form.LoadInspection(bad, true);
                Assert.Equal("T6", form.activeTank.TankID);
            });
        }

        [Fact]
        public void ExitSavesTheStatusThatTheNextStartReads()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                string file = NewInspection(form, "T2");
                form.Close();

                MainForm again = Open(MainForm.ProgramMode.FM3Di);
                Assert.Equal(file, again.InspectionStat.InspectionLocation);
                Assert.True(File.Exists(again.InspectionStat.InspectionLocation));
            });
        }

        [Fact]
        public void PaletteChangedInOptionsIsSaved()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                NewInspection(form, "T4");
                var thermal = new ColourSettingsList();
                thermal.Add(new ColourSettings(0, 0f, 0.5f, Color.Blue, Color.Yellow));
                thermal.Add(new ColourSettings(1, 0.5f, 1f, Color.Yellow, Color.Red));
                XmlGeneric.SaveToXml(Path.Combine(data, "ConfigurationFiles", "Thermal.ColourSettings"), thermal);
                PnlOptions p = form.pnlOptions;
                form.ShowControl(p);
                Call(p, "OnLoad", EventArgs.Empty);
                IntPtr handle = p.Handle;
                var list = (ListBox)Get(p, "listBxColours");
                list.SelectedItem = MainForm.ColourMaps.MFL.ToString();
                Assert.NotNull(list.SelectedItem);
                var panel = (ColorPalettePanel)Get(p, "colPnlRaw");
                var choice = (ComboBox)Get(panel, "_list");
                choice.BindingContext = form.BindingContext;
                choice.SelectedIndex = panel.Colors.IndexOf(panel.Colors.Single(c => c.Name == "Thermal"));

                Assert.Equal(Color.Red.ToArgb(), form.ColourSettings["MFL"][1].ColourEnd.ToArgb());
                var saved = BinarySerialize.Load<Dictionary<string, ColourSettingsList>>(Path.Combine(data, "ConfigurationFiles", "ColourSettings.dat"));
                Assert.Equal(Color.Red.ToArgb(), saved["MFL"][1].ColourEnd.ToArgb());
            });
        }

        [Fact]
        public void EachModeSetsUpItsButtons()
        {
            Run(() =>
            {
                foreach (MainForm.ProgramMode mode in new[] { MainForm.ProgramMode.FM3Di, MainForm.ProgramMode.FM3DiDesktop, MainForm.ProgramMode.MFLi3000 })
                {
                    MainForm form = Open(mode);
                    NewInspection(form, "M" + (int)mode);
                    Call(form, "PopulateFields");
                    var buttons = (TableLayoutPanel)Get(form, "tblLayoutMainButton");
                    Assert.True((mode == MainForm.ProgramMode.MFLi3000) == (form.BtnFreeScan.Parent == buttons), mode + " free scan");
                    Assert.True((mode != MainForm.ProgramMode.MFLi3000) == (form.BtnScan.Parent == buttons), mode + " scan");
                }
            });
        }

        [Fact]
        public void UniversalLanguageSwapsTheCaptionsInsideTheLayoutAndBack()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                var exit = (Control)Get(form, "BtnExit");
                string caption = exit.Text;
                form.UniversalLanguage = true;
                form.UniversalLanguageCheck();
                Assert.Equal("", exit.Text);

                form.UniversalLanguage = false;
                form.UniversalLanguageCheck();
                Assert.Equal(caption, exit.Text);
            });
        }

        [Fact]
        public void ArchiveIsWrittenAsZipToTheRemovableDrive()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                NewInspection(form, "T3");
                string usb = Path.Combine(data, "usb");
                Directory.CreateDirectory(usb);
                PnlArchive p = form.pnlArchive;
                form.BtnScan.Enabled = true;
                form.ShowControl(p);
                ((CheckBox)Get(p, "cbCompressed")).Checked = true;
                string zip = Path.Combine(usb, form.activeTank.GetName() + ".zip");
                ((TextBox)Get(p, "TxtBxDestLocation")).Text = zip;
                var archive = (Button)Get(p, "BtnArchive");
                messages.Clear();
                Click(p, "BtnArchive_Click");
                DateTime end = DateTime.Now.AddMinutes(1);
                while (messages.Count(m => m.Contains(zip)) < 2 && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.True(File.Exists(zip), form.activeTank.FileLocation + " " + Get(p, "_zipStream") + " " + string.Join("|", messages) + " " + string.Join(",", Directory.GetFiles(usb)));
                using (var read = System.IO.Compression.ZipFile.OpenRead(zip))
                    Assert.Contains(read.Entries, e => e.FullName.EndsWith(".fm3insp"));
            });
        }

        [Fact]
        public void ArchiveIsCopiedByRoboCopyToTheRemovableDrive()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                NewInspection(form, "T5");
                string usb = Path.Combine(data, "usb");
                Directory.CreateDirectory(usb);
                PnlArchive p = form.pnlArchive;
                form.BtnScan.Enabled = true;
                form.ShowControl(p);
                ((CheckBox)Get(p, "cbCompressed")).Checked = false;
                string copy = Path.Combine(usb, form.activeTank.GetName());
                ((TextBox)Get(p, "TxtBxDestLocation")).Text = copy;
                messages.Clear();
                Click(p, "BtnArchive_Click");
                WaitForBackup(p);
                Assert.True(File.Exists(Path.Combine(copy, Path.GetFileName(form.activeTank.FileLocation))), string.Join("|", messages));
                // Only the finish handler says "archived to", once robocopy has exited with 0 or 1.
                Assert.Equal(1, messages.Count(m => m == "Successfully archived to " + copy));
            });
        }

        [Fact]
        public void PlainCopyLeavesTheArchiveButtonToCancelIt()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                NewInspection(form, "T6");
                string usb = Path.Combine(data, "usb");
                Directory.CreateDirectory(usb);
                PnlArchive p = form.pnlArchive;
                form.BtnScan.Enabled = true;
                form.ShowControl(p);
                ((CheckBox)Get(p, "cbCompressed")).Checked = false;
                ((TextBox)Get(p, "TxtBxDestLocation")).Text = Path.Combine(usb, form.activeTank.GetName());
                Click(p, "BtnArchive_Click");
                Assert.True(((Button)Get(p, "BtnArchive")).Enabled);
                WaitForBackup(p);
            });
        }

        [Fact]
        public void ZipThatCannotBeCreatedIsReportedAndTheButtonsComeBack()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                NewInspection(form, "T7");
                PnlArchive p = form.pnlArchive;
                form.BtnScan.Enabled = true;
                form.ShowControl(p);
                ((CheckBox)Get(p, "cbCompressed")).Checked = true;
                // The drive was removed: the destination folder is gone.
                ((TextBox)Get(p, "TxtBxDestLocation")).Text = Path.Combine(data, "removed", form.activeTank.GetName() + ".zip");
                messages.Clear();
                Click(p, "BtnArchive_Click");
                WaitForBackup(p);
                Application.DoEvents();
                Assert.Contains(messages, m => m.Contains("DirectoryNotFoundException"));
                Assert.True(((Button)Get(p, "BtnArchive")).Enabled && ((Button)Get(p, "BtnClose")).Enabled);
                Assert.False(((ProgressBar)Get(p, "progressBar2")).Visible);
            });
        }
    }
}
