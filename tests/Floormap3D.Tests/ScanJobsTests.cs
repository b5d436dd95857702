using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Floormap3D.Forms;
using Floormap3D.Panels;
using MilaBex.FileFormats.FMTank;
using Xunit;
using static MilaBex.SignalProcessing.FilterSandbox;

namespace Floormap3D.Tests
{
    /// <summary>
    /// The scan job behind the licence check: a plate defined through the new-plate panel is
    /// scanned with the simulated scanner from PnlScan's own handlers, filtered by filter.exe and
    /// shown on the plate display. The operator takes the offered offsets and track, and accepts
    /// each pass once the scanner has stopped.
    /// </summary>
    public class ScanJobsTests : System.IDisposable
    {
        private readonly PlateJobsTests plates = new PlateJobsTests();

        public void Dispose()
        {
            plates.Dispose();
        }

        /// <summary>Paints the plate display as the screen would; the display makes the pictures of the shown set.</summary>
        private static void Paint(PnlScan scan)
        {
            using (var bitmap = new Bitmap(400, 300))
            using (Graphics g = Graphics.FromImage(bitmap))
                InspectionJobsTests.Call(scan.plateDisplay1, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 400, 300)));
        }

        [Fact]
        public void TracksAreScannedFilteredAndShownOnThePlate()
        {
            InspectionJobsTests jobs = plates.jobs;
            jobs.dialogAnswer = f => f is FrmResume && InspectionJobsTests.Call(f, "Btn1_Click", null, System.EventArgs.Empty) == null;
            jobs.Run(() =>
            {
                MainForm form = plates.TankWithCalibration("S1");
                PlateJobsTests.CreateRectangular(form.pnlNewPlate, "2400", "2400");
                Plate plate = form.activePlate;
                PnlScan scan = form.pnlScan;
                var operatorTimer = new Timer { Interval = 200 };
                operatorTimer.Tick += (s, e) =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                        if (open is FrmTransverse)
                            InspectionJobsTests.Click(open, "BtnOK_Click");
                        else if (open is FrmScanProgress && ((FrmScanProgress)open).AcceptEnabled)
                            InspectionJobsTests.Click(open, "BtnAccept_Click");
                };
                operatorTimer.Start();
                InspectionJobsTests.Click(scan, "BtnScanClick");

                TrackDataSet segment = Assert.Single(plate.Tracks[0].Segments);
                Assert.NotNull(segment.filterSandbox);
                Assert.True(segment.MaxDefect > segment.MinDefect, "defect values of the filtered pass");
                Plate saved = TankFileHelper.LoadAllPlatesWithoutTracks(MainForm.DataLocation, form.activeTank).Single(x => x.Name == plate.Name);
                saved.LoadTracks(System.IO.Path.Combine(TankFileHelper.GetPlateDir(MainForm.DataLocation, form.activeTank), saved.Name, saved.Name));
                Assert.Single(saved.Tracks[0].Segments);
                Assert.Same(plate, scan.plateDisplay1.GetPlate());
                ((RadioButton)InspectionJobsTests.Get(scan, "rBTop")).Checked = true;
                Paint(scan);
                Assert.NotNull(segment.GetTexture(FilteredSet.TOP));

                // A transverse track across the plate, placed with FrmTransverse.
                int tracks = plate.Tracks.Count;
                InspectionJobsTests.Click(scan, "BtnTransverseClick");
                operatorTimer.Stop();
                Assert.Equal(tracks + 1, plate.Tracks.Count);
                Assert.NotNull(Assert.Single(plate.Tracks.Last().Segments).filterSandbox);
                Assert.Empty(jobs.messages);
            });
        }
    }
}
