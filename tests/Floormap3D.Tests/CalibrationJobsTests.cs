using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Floormap3D.Forms;
using Floormap3D.Panels;
using MilaBex;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using Xunit;
using static Floormap3D.Tests.InspectionJobsTests;

namespace Floormap3D.Tests
{
    /// <summary>
    /// The calibration and service jobs behind the licence check, with the simulated scanner and
    /// filter.exe: MainForm is set up as OnLoad leaves it once the check has passed, then the
    /// panels' own handlers run. Dialogs are answered by a timer, as an operator would.
    /// </summary>
    public class CalibrationJobsTests : IDisposable
    {
        private readonly string data = Path.Combine(Path.GetTempPath(), "fm3d-cal-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> messages = new List<string>();
        /// <summary>What the operator types where a name or number is asked for.</summary>
        private string typed = "Cal1";

        public CalibrationJobsTests()
        {
            foreach (string sub in new[] { "Inspections", "ConfigurationFiles", "CalibrationFiles" })
                Directory.CreateDirectory(Path.Combine(data, sub));
            // The scanner settings shipped with the program, where the start steps put them.
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigurationFiles"), "*.fm3conf"))
                File.Copy(file, Path.Combine(data, "ConfigurationFiles", Path.GetFileName(file)));
        }

        public void Dispose()
        {
            try { Directory.Delete(data, true); } catch (IOException) { }
        }

        /// <summary>
        /// One timer tick: the settings form takes its first plate; message boxes are read, the
        /// typed text goes where a name is asked for and the first button (OK/Yes) is pressed; the
        /// keyboard takes the typed number; the live scan is started, then accepted.
        /// </summary>
        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
            {
                // The service panel shows the captured length from the scanner's thread.
                if (form.InvokeRequired)
                    form.BeginInvoke((MethodInvoker)(() => Answer(form)));
                else
                    Answer(form);
            }
        }

        private void Answer(Form form)
        {
            string name = form.GetType().Name;
            if (name == "FrmSetCalibrationFile")
            {
                Click(form, "BtnAccept_Click");
            }
            else if (name == "FrmMessageBox")
            {
                messages.Add(((Control)Get(form, "LblText")).Text);
                ((Control)Get(form, "tbResponse")).Text = typed;
                Click(form, "Btn1_Click");
            }
            else if (name == "FrmNumericKeyboard")
            {
                ((MilaBex.Controls.NumericKeyboard.FrmNumericKeyboard)form).Value = decimal.Parse(typed);
                Call(form, "Accept");
            }
            else if (name == "FrmScanLive")
            {
                var accept = (Button)Get(form, "BtnAccept");
                if (accept.Enabled) accept.PerformClick();
            }
        }

        /// <summary>Lets the UI run until the condition holds (at most a minute).</summary>
        private static void WaitFor(Func<bool> condition)
        {
            DateTime until = DateTime.Now.AddMinutes(1);
            while (!condition() && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(condition(), "timed out");
        }

        /// <summary>
        /// One STA thread with a message loop runs every job of this class: forms and timers of a
        /// thread that has ended stop Mono's timers on the next one.
        /// </summary>
        private static readonly Lazy<Control> UiThread = new Lazy<Control>(() =>
        {
            Control control = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                control = new Control();
                IntPtr handle = control.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return control;
        });

        /// <summary>Runs a test body on the UI thread with the answering timer.</summary>
        private void Run(Action body)
        {
            Exception failure = null;
            var done = new ManualResetEvent(false);
            UiThread.Value.BeginInvoke((MethodInvoker)(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) => Answer();
                timer.Start();
                try { body(); }
                catch (Exception ex) { failure = ex; }
                timer.Stop();
                timer.Dispose();
                HideMainForms();
                done.Set();
            }));
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(3)), "the job did not end");
            if (failure != null) throw new Exception("job failed; messages: " + string.Join(" | ", messages), failure);
        }

        /// <summary>MainForm as OnLoad leaves it after the licence check gave the mode, shown, with a new tank.</summary>
        private MainForm Open(MainForm.ProgramMode mode)
        {
            MainForm.DataLocation2 = data;
            MainForm.DataLocation = Path.Combine(data, "Inspections");
            var form = new ShownMainForm();
            MainForm.Mode = mode;
            MainForm.ScanButtonActive = false;
            form.RatioFilename = Path.Combine(data, "TopBottomSettings.xml");
            SandboxHelper.TopBottomSettingsFile = form.RatioFilename;
            form.InspectionStat = new InspectionStatus();
            form.InspectionStat.Save(MainForm.DataLocation);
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

            PnlInspection p = form.pnlInspection;
            form.ShowControl(p);
            foreach (var box in new Dictionary<string, string> { { "TxtBxCustomer", "Acme" }, { "TxtBxLocation", "Hull" }, { "TxtBxTankID", "T1" },
                { "TxtBxOperator", "Op" }, { "TxtBxServiceCompany", "Svc" }, { "TxtBxDiameter", "20000" }, { "TxtBxAnnularWidth", "500" },
                { "TxtBxNumberOfAnnulars", "12" }, { "TxtBxOverlap", "50" } })
                ((TextBox)Get(p, box.Key)).Text = box.Value;
            Click(p, "BtnContinue_Click");
            Assert.NotNull(form.activeTank);
            return form;
        }

        [Fact]
        public void FullCalibrationIsSavedWithItsPeaks()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                form.ShowControl(form.pnlCalibrate);
                Click(form.pnlCalibrate, "BtnCalibrate_Click");

                string[] files = Directory.GetFiles(Path.Combine(data, "CalibrationFiles"), "*.fm3cal");
                Assert.Single(files);
                var cal = BinarySerialize.Load<MFLScannerCalibration>(files[0]);
                MFLCalibrationPeaks peaks = cal.CalibrationPeaksList[2];
                // The simulated plate's flaws, 80, 60, 40 and 20 % deep at one to four fifths of the run.
                int run = new SimulatedScanner().RunLength;
                int[] found = { peaks.TopPeak80Position, peaks.TopPeak60Position, peaks.TopPeak40Position, peaks.TopPeak20Position };
                for (int flaw = 1; flaw <= 4; flaw++)
                    Assert.InRange(found[flaw - 1], run * flaw / 5 - 5, run * flaw / 5 + 5);
                Assert.True(peaks.BottomPeak80Value > 0);
                Assert.Contains(Path.GetFileName(files[0]), form.activeTank.CalibrationFile);
                Assert.True(File.Exists(Path.Combine(TankFileHelper.GetTankDir(MainForm.DataLocation, form.activeTank), Path.GetFileName(files[0]))));
                Assert.True(form.BtnScan.Enabled);

                // Save, then Close: the saved calibration is not questioned, the panel is left and Scan is offered.
                messages.Clear();
                ((Button)Get(form.pnlCalibrate, "BtnSaveCalibration")).PerformClick();
                // The gain boxes filled after the calibration leave the shipped 6 mm settings' gains as they were.
                Assert.Equal(new ushort[] { 0, 1780, 2048, 4095 }, BinarySerialize.Load<MFLScannerCalibration>(files[0]).ScannerConfiguration.Gain);
                ((Button)Get(form.pnlCalibrate, "BtnClose")).PerformClick();
                Assert.Empty(messages);
                Assert.DoesNotContain(form.pnlCalibrate, form.Controls.Cast<Control>());
                Assert.True(form.BtnScan.Enabled && form.BtnScan.Visible);
            });
        }

        [Fact]
        public void ReprocessingRefiltersTheScansOfEveryPlate()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                form.ShowControl(form.pnlCalibrate);
                Click(form.pnlCalibrate, "BtnCalibrate_Click");
                form.ShowControl(null);

                // A plate scanned earlier: one track, one pass of raw scanner lines, filtered
                // without calibration and with no defect values yet.
                var scanner = new SimulatedScanner();
                var raw = new byte[scanner.RunLength, ScannerBase.LineLength];
                for (int line = 0; line < scanner.RunLength; line++)
                    Buffer.BlockCopy(scanner.MakeLine(line), 0, raw, line * ScannerBase.LineLength, ScannerBase.LineLength);
                var plate = new RectangularPlate(1, 1, 2000, 1000, Plate.PlateOrientation.Horizontal, Plate.PlateReference.TopLeft)
                {
                    AssociatedCalibrationIndex = form.activeTank.CurrentlySelectedCalibration,
                    Calibration = new ConfigDetails(),
                    Thickness = 6
                };
                var track = new Track { Position = new PointF(0, 150), End = new PointF(2000, 150) };
                var pass = new TrackDataSet { RawData = raw };
                pass.GenerateFilterSandbox(null, null, form.RatioFilename, 6, MainForm.MultiplyFilterLength(), 0);
                track.Segments.Add(pass);
                plate.Tracks.Add(track);
                form.activeTank.Plates.Add(plate);
                TankFileHelper.SavePlate(MainForm.DataLocation, form.activeTank, plate);

                form.ShowControl(form.pnlOptions);
                Click(form.pnlOptions, "btnReprocess_Click");

                Plate saved = TankFileHelper.LoadAllPlatesWithoutTracks(MainForm.DataLocation, form.activeTank).Single();
                saved.LoadTracks(Path.Combine(TankFileHelper.GetPlateDir(MainForm.DataLocation, form.activeTank), saved.Name, saved.Name));
                TrackDataSet segment = saved.Tracks[0].Segments.Single();
                Assert.NotNull(segment.filterSandbox);
                Assert.True(segment.MaxDefect > 0, "defect values set by the reprocessing");
            });
        }

        [Fact]
        public void CalibrationWithPeaksOutOfPlaceIsReportedInvalid()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                // A longer run puts the 80 % flaw beyond the place where the plate holds it.
                form.Fm3Scanner = new SimulatedScanner { RunLength = 2000 };
                form.ShowControl(form.pnlCalibrate);
                Click(form.pnlCalibrate, "BtnCalibrate_Click");

                Assert.Contains("Calibration invalid. Do you still wish to use it for the inspection?", messages);
            });
        }

        [Fact]
        public void FreeScanCalibrationIsSavedWithItsTwoThresholds()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.MFLi3000);
                PnlCalibrate p = form.pnlCalibrate;
                form.ShowControl(p);
                Click(p, "BtnCalibrate_Click");
                Call(p, "threshMFLi_UpdatePercentage", 35);
                Call(p, "threshReporting_UpdatePercentage", 20);
                typed = "Free1";
                Click(p, "BtnExportCurveSave_Click");

                string tankDir = TankFileHelper.GetTankDir(MainForm.DataLocation, form.activeTank);
                var freecal = BinarySerialize.LoadGZ<FreescanCalibration>(Path.Combine(tankDir, "Free1.fm3cal.freescan"));
                Assert.Equal(35, freecal.MFLiThreshold);
                Assert.Equal(20, freecal.ReportingThreshold);
                Assert.NotNull(freecal.Scan);
                Assert.True(File.Exists(Path.Combine(data, "CalibrationFiles", "Free1.fm3cal")));
                Assert.True(form.BtnFreeScan.Enabled);

                // The operator closes the panel: the saved calibration is not questioned, the panel is
                // left, and the program keeps running.
                messages.Clear();
                ((Button)Get(p, "BtnClose")).PerformClick();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Assert.Empty(messages);
                Assert.DoesNotContain(p, form.Controls.Cast<Control>());
                Assert.True(form.BtnFreeScan.Enabled && form.BtnFreeScan.Visible);
            });
        }

        [Fact]
        public void ServicePanelCapturesRawDataAndSetsTheEncoderRatio()
        {
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = data;
            try
            {
                Run(() =>
                {
                    MainForm form = Open(MainForm.ProgramMode.FM3Di);
                    form.ShowControl(form.pnlOptions);
                    typed = "5180";
                    Click(form.pnlOptions, "BtnService_Click");
                    PnlDebug debug = form.pnlDebug;
                    Assert.NotNull(debug.Parent);

                    Click(debug, "BtnScanClick");
                    WaitFor(() => messages.Contains("320000 "));
                    Click(debug, "BtnStopClick");
                    Assert.Equal(320000, new FileInfo(Path.Combine(data, "test2.dat")).Length);

                    // The operator measured 2320 mm for the 1000 encoder steps of the run (plus
                    // the 160 mm head margin): a ratio of 2.
                    typed = "2320";
                    var ratio = new FrmEncoderRatio(form);
                    ratio.Show();
                    Click(ratio, "BtnScanEncoder_Click");
                    WaitFor(() => (double)Get(ratio, "_newRatio") != 1);
                    Click(ratio, "BtnAcceptNewRatio_Click");
                    Assert.Equal(2.0, form.EncoderRatio, 3);
                    Assert.Equal("2", File.ReadAllText(Path.Combine(data, "EncoderRatio.dat")));
                });
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        /// <summary>
        /// Runs await continuations on this class's UI thread: Mono's WindowsFormsSynchronizationContext
        /// posts them to a control of the first thread that made one, which may be another job's ended thread.
        /// </summary>
        private class UiThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Value.BeginInvoke(d, state);
        }

        [Fact]
        public void SecondEncoderScanGivesItsOwnRatio()
        {
            Run(() =>
            {
                MainForm form = Open(MainForm.ProgramMode.FM3Di);
                form.Fm3Scanner.SetConfig(XmlGeneric.LoadFromFile<MFLConfig>(Path.Combine(data, "ConfigurationFiles", "Plate6mm_Coating0mm.fm3conf")));
                var ratio = new FrmEncoderRatio(form);
                ratio.Show();
                // 2320 mm, then 3480 mm measured for the 1000 steps of each run (plus the 160 mm margin).
                typed = "2320";
                SynchronizationContext.SetSynchronizationContext(new UiThreadContext());
                Click(ratio, "BtnScanEncoder_Click");
                WaitFor(() => form.Enabled && Math.Abs((double)Get(ratio, "_newRatio") - 2) < 0.01);
                typed = "3480";
                SynchronizationContext.SetSynchronizationContext(new UiThreadContext());
                Click(ratio, "BtnScanEncoder_Click");
                WaitFor(() => form.Enabled && Math.Abs((double)Get(ratio, "_newRatio") - 3) < 0.01);
                ratio.Close();
            });
        }
    }
}
