using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Floormap3D.Panels;
using MilaBex;
using MilaBex.Controls.Forms;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using Xunit;

namespace Floormap3D.Tests
{
    /// <summary>
    /// The plate jobs behind the licence check: MainForm is set up as InspectionJobsTests does,
    /// a tank gets a calibration file, and the panels' own handlers define, scan, prove up and
    /// list its plates.
    /// </summary>
    public class PlateJobsTests : IDisposable
    {
        internal readonly InspectionJobsTests jobs = new InspectionJobsTests();

        public void Dispose()
        {
            jobs.Dispose();
        }

        /// <summary>Scan lines of 256 channels on a level of 10 with a pit in every bank, as a calibration plate gives.</summary>
        private static List<int[]> SyntheticScan(int[] lines, int[] heights)
        {
            var scan = new List<int[]>();
            for (var line = 0; line < 400; line++)
            {
                var row = Enumerable.Repeat(10, 256).ToArray();
                for (var p = 0; p < lines.Length; p++)
                {
                    var distance = Math.Abs(line - lines[p]);
                    if (distance < 10)
                        for (var bank = 0; bank < 4; bank++)
                            row[bank * 64 + 30] = 10 + heights[p] * (10 - distance) / 10;
                }
                scan.Add(row);
            }
            return scan;
        }

        /// <summary>A new inspection given a calibration through the calibration panel's Load Calibration; Scan opens the new-plate panel.</summary>
        internal MainForm TankWithCalibration(string tankId)
        {
            MainForm form = jobs.Open(MainForm.ProgramMode.FM3Di);
            jobs.NewInspection(form, tankId);
            var config = new MFLConfig { PreferredScanWidth = 300 };
            for (int i = 0; i < 256; i++) config.SensorChannels[i] = (byte)i;
            var calibration = new MFLScannerCalibration
            {
                Name = "plate6",
                Thickness = 6,
                AutoBias = new int[256],
                TopFilteredScan = SyntheticScan(new[] { 60, 140, 220, 300 }, new[] { 190, 140, 90, 40 }),
                BottomFilteredScan = SyntheticScan(new[] { 80, 160, 240, 320 }, new[] { 180, 130, 80, 30 }),
                ColourArray = new List<System.Drawing.Color[]>(),
                GreyScaleArray = new List<System.Drawing.Color[]>(),
                ScannerConfiguration = config
            };
            calibration.GeneratePeaks();
            BinarySerialize.Save(Path.Combine(jobs.data, "CalibrationFiles", "plate6.fm3cal"), calibration);
            Func<Form, bool> answer = jobs.dialogAnswer;
            jobs.dialogAnswer = f =>
            {
                if (!(f is FrmLoadFile)) return answer(f);
                ((ListBox)InspectionJobsTests.Get(f, "list")).SelectedIndex = 0;
                InspectionJobsTests.Click(f, "BtnOpen_Click");
                return true;
            };
            form.ShowControl(form.pnlCalibrate);
            InspectionJobsTests.Click(form.pnlCalibrate, "BtnLoadCalibration_Click");
            jobs.dialogAnswer = answer;
            Assert.Equal(new List<string> { "plate6.fm3cal" }, form.activeTank.CalibrationFile);
            form.activePlate = null;
            InspectionJobsTests.Click(form, "BtnScan_Click");
            Assert.NotNull(form.pnlNewPlate);
            IntPtr handle = form.pnlNewPlate.Handle;
            return form;
        }

        /// <summary>Fills in the new-plate panel's rectangular tab and presses Create.</summary>
        internal static void CreateRectangular(PnlNewPlate p, string length, string width)
        {
            ((TabControl)InspectionJobsTests.Get(p, "TabPlates")).SelectedIndex = 0;
            ((TextBox)InspectionJobsTests.Get(p, "TxtBxLength")).Text = length;
            ((TextBox)InspectionJobsTests.Get(p, "TxtBxWidth")).Text = width;
            InspectionJobsTests.Click(p, "BtnCreateRectangular_Click");
        }

        [Fact]
        public void RectangularAndAnnularPlatesAreDefinedAndANarrowPlateRefused()
        {
            jobs.Run(() =>
            {
                MainForm form = TankWithCalibration("P1");
                PnlNewPlate p = form.pnlNewPlate;
                jobs.messages.Clear();
                CreateRectangular(p, "2000", "250");
                Assert.Contains(jobs.messages, m => m.Contains("smaller than the width of the scanner"));
                Assert.Null(form.activePlate);

                CreateRectangular(p, "2000", "1500");
                var rect = Assert.IsType<RectangularPlate>(form.activePlate);
                Assert.Equal(2000f, rect.size.Width);
                Assert.Equal(1500f, rect.size.Height);
                Assert.True(rect.Tracks.Count > 0);
                Assert.Same(rect, form.pnlScan.plateDisplay1.GetPlate());

                form.activePlate = null;
                InspectionJobsTests.Click(form, "BtnScan_Click");
                p = form.pnlNewPlate;
                IntPtr handle = p.Handle;
                ((TabControl)InspectionJobsTests.Get(p, "TabPlates")).SelectedIndex = 1;
                ((TextBox)InspectionJobsTests.Get(p, "TxtBxAnnBaseLength")).Text = "1000";
                ((TextBox)InspectionJobsTests.Get(p, "TxtBxAnnularLength")).Text = "500";
                ((TextBox)InspectionJobsTests.Get(p, "TxtBxALength")).Text = "1400";
                ((TextBox)InspectionJobsTests.Get(p, "TxtBxAWidth")).Text = "600";
                InspectionJobsTests.Click(p, "BtnCreateAnnular_Click");
                var annular = Assert.IsType<AnnularPlate>(form.activePlate);
                Assert.Equal(1400, annular.Length);
                Assert.Equal(600, annular.Width);
                Assert.True(annular.Tracks.Count > 0);
                Assert.Same(annular, form.pnlScan.plateDisplay1.GetPlate());
            });
        }

        [Fact]
        public void PlateListShowsTheSavedPlate()
        {
            jobs.Run(() =>
            {
                MainForm form = jobs.Open(MainForm.ProgramMode.FM3Di);
                jobs.NewInspection(form, "L1");
                // A plate as the new-plate screen hands it over.
                form.activePlate = new RectangularPlate(7, 2, 1400, 1000, Plate.PlateOrientation.Horizontal, Plate.PlateReference.TopLeft);
                TankFileHelper.SavePlate(MainForm.DataLocation, form.activeTank, form.activePlate);
                form.ShowControl(form.pnlListPlates);
                var grid = (DataGridView)InspectionJobsTests.Get(form.pnlListPlates, "dGVPlates");
                Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => r.Cells[0].Value.ToString() == form.activePlate.Name);
                Assert.True(((Button)InspectionJobsTests.Get(form.pnlListPlates, "BtnLoadPlate")).Enabled);
            });
        }

        [Fact]
        public void PlateWithACalibrationIndexBeyondTheTanksListLoadsWithTheLastCalibration()
        {
            jobs.Run(() =>
            {
                MainForm form = TankWithCalibration("L2");
                // A plate saved with calibration 2 in a tank that now holds only one calibration.
                form.activePlate = new RectangularPlate(7, 2, 1400, 1000, Plate.PlateOrientation.Horizontal, Plate.PlateReference.TopLeft) { AssociatedCalibrationIndex = 1 };
                TankFileHelper.SavePlate(MainForm.DataLocation, form.activeTank, form.activePlate);
                string name = form.activePlate.Name;
                Assert.Equal(name, ProveUpJobsTests.LoadPlate(form, name).Name);
                Assert.Equal(0, form.activeTank.CurrentlySelectedCalibration);
                Assert.Same(form.activePlate, form.pnlScan.plateDisplay1.GetPlate());
            });
        }
    }
}
