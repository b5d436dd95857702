using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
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

        /// <summary>Paints the plate display on its background as the screen would; the display makes the pictures of the shown set.</summary>
        private static Bitmap Paint(PnlScan scan)
        {
            var bitmap = new Bitmap(scan.plateDisplay1.Width, scan.plateDisplay1.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(scan.plateDisplay1.BackColor);
                InspectionJobsTests.Call(scan.plateDisplay1, "OnPaint", new PaintEventArgs(g, new Rectangle(Point.Empty, bitmap.Size)));
            }
            return bitmap;
        }

        /// <summary>The bounds of the pixels whose colour passes the test.</summary>
        private static Rectangle Bounds(Bitmap bitmap, System.Func<Point, Color, bool> test)
        {
            int left = bitmap.Width, top = bitmap.Height, right = -1, bottom = -1;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (test(new Point(x, y), bitmap.GetPixel(x, y)))
                    {
                        left = System.Math.Min(left, x); right = System.Math.Max(right, x);
                        top = System.Math.Min(top, y); bottom = System.Math.Max(bottom, y);
                    }
            return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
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
                // The offset offered and taken: the scanner's start margin from the track's start.
                Assert.Equal(form.ScanConfig.MarginStart + plate.Tracks[0].Position.X, segment.StartX);
                // The filtered values, in the palette's colours that the scan leaves on the display (the
                // calibration's: 0 clear), show in the pass's scanned area inside the plate outline, the
                // only dark pixels of the mini view besides them.
                var palette = new HashSet<int>(form.activeTank.Calibration[form.activeTank.CurrentlySelectedCalibration].ColourArray.SelectMany(p => p).Where(c => c.A == 255).Select(c => c.ToArgb()));
                scan.plateDisplay1.MiniView = true;
                using (Bitmap shown = Paint(scan))
                using (Matrix toScreen = scan.plateDisplay1._TransformScreen2World)
                using (GraphicsPath area = segment.GetScannedArea(plate.Tracks[0], plate))
                {
                    toScreen.Invert();
                    area.Transform(toScreen);
                    Rectangle values = Bounds(shown, (p, c) => area.IsVisible(p) && palette.Contains(c.ToArgb()));
                    Rectangle outline = Bounds(shown, (p, c) => c.R < 100 && c.G < 100 && c.B < 100);
                    Assert.False(values.IsEmpty, "values drawn");
                    Assert.True(outline.Contains(values), outline + " holds " + values);
                }
                scan.plateDisplay1.MiniView = false;
                ((RadioButton)InspectionJobsTests.Get(scan, "rBTop")).Checked = true;
                Paint(scan).Dispose();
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
