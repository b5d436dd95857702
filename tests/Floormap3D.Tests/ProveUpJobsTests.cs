using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Floormap3D.Controls;
using Floormap3D.Forms;
using Floormap3D.Panels;
using MilaBex.Controls.Forms;
using MilaBex.FileFormats.FMTank;
using Xunit;

namespace Floormap3D.Tests
{
    /// <summary>
    /// Prove-ups behind the licence check: on a plate defined through the new-plate panel, boxes are
    /// drawn on the plate display, FrmProveUp is answered, and the labels are saved with the plate
    /// and come back when the inspection or the plate is loaded again.
    /// </summary>
    public class ProveUpJobsTests : IDisposable
    {
        private readonly PlateJobsTests plates = new PlateJobsTests();
        private readonly InspectionJobsTests jobs;
        private string comment;

        public ProveUpJobsTests()
        {
            jobs = plates.jobs;
            jobs.dialogAnswer = f =>
            {
                if (!(f is FrmProveUp)) return false;
                ((ComboBox)InspectionJobsTests.Get(f, "cbTypes")).SelectedIndex = (int)ProveUpType.Dents;
                ((TextBox)InspectionJobsTests.Get(f, "tbResponse")).Text = comment;
                InspectionJobsTests.Click(f, "BtnAccept_Click");
                return true;
            };
        }

        public void Dispose()
        {
            plates.Dispose();
        }

        /// <summary>Defines a 2000 x 1500 plate and adds one label per comment through the labelling menu.</summary>
        private MainForm PlateWithProveUps(string tankId, params string[] comments)
        {
            MainForm form = plates.TankWithCalibration(tankId);
            PlateJobsTests.CreateRectangular(form.pnlNewPlate, "2000", "1500");
            PlateDisplay display = form.pnlScan.plateDisplay1;
            display.Size = new Size(400, 300);
            InspectionJobsTests.Click(form.pnlScan, "BtnLabellingClick");
            for (int i = 0; i < comments.Length; i++)
            {
                comment = comments[i];
                InspectionJobsTests.Click(form.pnlScan, "BtnAddItemClick");
                // The operator drags a box on the plate display.
                foreach (var step in new[] { Tuple.Create("OnMouseDown", 50 + 100 * i), Tuple.Create("OnMouseMove", 110 + 100 * i), Tuple.Create("OnMouseUp", 110 + 100 * i) })
                    typeof(PlateDisplay).GetMethod(step.Item1, BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(display, new object[] { new MouseEventArgs(MouseButtons.Left, 1, step.Item2, step.Item2, 0) });
            }
            return form;
        }

        /// <summary>Loads the plate again through the plate list's Load button.</summary>
        internal static Plate LoadPlate(MainForm form, string name)
        {
            form.activePlate = null;
            form.ShowControl(form.pnlListPlates);
            var grid = (DataGridView)InspectionJobsTests.Get(form.pnlListPlates, "dGVPlates");
            grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells[0].Value.ToString() == name).Selected = true;
            InspectionJobsTests.Click(form.pnlListPlates, "BtnLoadPlate_Click");
            return form.activePlate;
        }

        [Fact]
        public void ProveUpIsSavedAndComesBackWhenTheInspectionIsLoaded()
        {
            jobs.Run(() =>
            {
                MainForm form = PlateWithProveUps("U1", "dent by the weld");
                Plate plate = form.activePlate;
                ProveUp added = Assert.Single(plate.ProveUps);
                Assert.Equal(ProveUpType.Dents, added.Item);
                string folder = Path.Combine(TankFileHelper.GetPlateDir(MainForm.DataLocation, form.activeTank), plate.Name);
                Assert.True(File.Exists(Path.Combine(folder, "ProveUp_1.fm3proveup")), folder);

                // The next start loads the inspection through its Load button and the file dialog,
                // which reopens the newest plate.
                string tankFile = form.activeTank.FileLocation;
                jobs.dialogAnswer = f =>
                {
                    if (!(f is FrmLoadFile)) return false;
                    var list = (ListBox)InspectionJobsTests.Get(f, "list");
                    list.SelectedItem = list.Items.Cast<object>().Single(i => (string)i.GetType().GetProperty("Path").GetValue(i) == tankFile);
                    InspectionJobsTests.Click(f, "BtnOpen_Click");
                    return true;
                };
                MainForm again = jobs.Open(MainForm.ProgramMode.FM3Di);
                InspectionJobsTests.Click(again, "BtnLoadInspection_Click");
                Assert.Equal("U1", again.activeTank.TankID);
                Assert.Equal(plate.Name, again.activePlate.Name);
                ProveUp loaded = Assert.Single(again.activePlate.ProveUps);
                Assert.Equal("dent by the weld", loaded.Comment);
                Assert.Equal(ProveUpType.Dents, loaded.Item);
                Assert.Equal(1, loaded.Number);
                Assert.Equal(added.Location.GetBounds(), loaded.Location.GetBounds());
            });
        }

        [Fact]
        public void ProveUpDialogHoldsItsEntryBoxes()
        {
            jobs.Run(() =>
            {
                Func<Form, bool> answer = jobs.dialogAnswer;
                var shown = new List<bool>();
                jobs.dialogAnswer = f =>
                {
                    if (f is FrmProveUp)
                        shown.Add(new[] { "cbTypes", "tbResponse", "tbPercent" }.All(n => f.Contains((Control)InspectionJobsTests.Get(f, n))));
                    return answer(f);
                };
                PlateWithProveUps("U3", "pit");
                Assert.Equal(new[] { true }, shown);
            });
        }

        [Fact]
        public void EditAfterLoadingChangesTheSelectedLabel()
        {
            jobs.Run(() =>
            {
                MainForm form = PlateWithProveUps("U2", "first", "second");
                Plate plate = LoadPlate(form, form.activePlate.Name);
                InspectionJobsTests.Click(form.pnlScan, "BtnLabellingClick");
                comment = "edited";
                InspectionJobsTests.Click(form.pnlScan, "BtnEditItemClick");
                Assert.Equal("edited", plate.ProveUps.Single(u => u.Number == 1).Comment);
                Assert.Equal("second", plate.ProveUps.Single(u => u.Number == 2).Comment);
            });
        }
    }
}
