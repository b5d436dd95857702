/*
 * Builds a sortable table of every plate recorded for the main form's active tank, giving each
 * plate's largest and smallest defect and its coverage, and opens the chosen plate on the scan
 * panel. The table is rebuilt each time the control gets a parent, and a paint handler attached
 * then shades rows by plate row until Close detaches it. Plate names are wrapped in PlateEntry so
 * that sorting the name column goes through its CompareTo. Loading a plate sets the main form's
 * active plate, its calibration and the scanner configuration before the scan panel is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Floormap3D.Properties;
using MilaBex.FileFormats.FMTank;

namespace Floormap3D.Panels
{
    public partial class PnlListPlates : UserControl
    {
        private MainForm frmMain;
        /// <summary>
        /// Stays -1 until the user first clicks a column header, even though the constructor has
        /// already sorted by name, so that first click always sorts ascending.
        /// </summary>
        private int _sortedCol = -1;
        private ListSortDirection _sortDirection;

        /// <summary>
        /// When true, Close goes back to the new-plate panel instead of the archive, and Close
        /// resets it to false on both paths.
        /// </summary>
        [Description("Flag for detecting when user has pressed No in the dialog asking if they had made new selections")]
        public bool NoSelectionFlag;

        public PnlListPlates(MainForm frmMain)
        {
            InitializeComponent();

            this.frmMain = frmMain;

            dGVPlates.AutoGenerateColumns = false;
            // Sorts by the name column and shows the matching ascending glyph, so the list opens
            // in plate order.
            dGVPlates.Sort(this.dgvHPlate, ListSortDirection.Ascending);
            this.dgvHPlate.HeaderCell.SortGlyphDirection = SortOrder.Ascending;
            dGVPlates.DefaultCellStyle.SelectionBackColor = Color.FromArgb(84, 22, 110);
            this.NoSelectionFlag = false;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Runs on both adding and removing the control, so the Parent check limits the rebuild
            // to the moment the panel is shown.
            if (frmMain.activeTank != null && this.Parent != null)
            {
                //add the plates that were relevant to this tank
                List<KeyValuePair<string, Type>> list = TankFileHelper.GetPlateListFromFiles(frmMain.activeTank);
                DataTable dt = new DataTable();
                // The name column is typed as PlateEntry, so sorting uses PlateEntry.CompareTo and
                // ToString supplies the shown text.
                dt.Columns.Add("Name", typeof(PlateEntry));
                dt.Columns.Add("DefectMax", typeof(int));
                dt.Columns.Add("DefectMin", typeof(int));
                dt.Columns.Add("Covered", typeof(int));

                Plate thisPlate;
                foreach (KeyValuePair<string, Type> kvp in list)
                {
                    // Each plate is first loaded with the last argument false; only when its
                    // coverage comes back as 0 is it reloaded with true so CalculateCovered can
                    // fill in the value.
                    thisPlate = TankFileHelper.LoadPlate(kvp.Key, kvp.Value, false);

                    if (thisPlate.Covered == 0)
                    {
                        thisPlate = TankFileHelper.LoadPlate(kvp.Key, kvp.Value, true);
                        thisPlate.CalculateCovered();
                    }
                    
                    dt.Rows.Add(new PlateEntry(thisPlate.Name), thisPlate.DefectMax, thisPlate.DefectMin, thisPlate.Covered);
                }

                dGVPlates.DataSource = dt;
                // Any handler left from an earlier showing is removed first so only one is attached;
                // BtnClose_Click also removes it.
                dGVPlates.Paint -= DGvPlatesOnPaint;
                dGVPlates.Paint += DGvPlatesOnPaint;

                this.dGVPlates.Sort(dGVPlates.Columns[0], ListSortDirection.Ascending);
                dGVPlates.Refresh();

                // Lets the slider reach the last full page: with 30 rows and 12 showing, the
                // highest reachable value is 18, putting rows 18 to 29 in view.
                vsScroll.Maximum = dGVPlates.Rows.Count - dGVPlates.DisplayedRowCount(false) + vsScroll.LargeChange - 1;
                vsScroll.Minimum = 0;

                // With no plate files the load button stays disabled, so BtnLoadPlate_Click always
                // has rows to choose from.
                BtnLoadPlate.Enabled = (list.Count != 0);
            }
        }

        #region FORM EVENTS
        private void DGvPlatesOnPaint(object sender, PaintEventArgs paintEventArgs)
        {
            bool alt = false;
            foreach (DataGridViewRow row in dGVPlates.Rows)
            {
                // The colour depends only on whether the plate's row number is odd or even: R3
                // gives 2 or 3 and is shaded, R4 gives 0 or 1 and stays white. A name with no row
                // number counts as 0 and stays white.
                int num = (GetRowNumber(row) % 2)*2 + (alt ? 1 : 0);
                switch (num)
                {
                    case 0:
                    case 1:
                        row.DefaultCellStyle.BackColor = Color.White;
                        break;
                    case 2:
                    case 3:
                        row.DefaultCellStyle.BackColor = Color.FromArgb(225, 183, 240);
                        break;
                }
                alt = !alt;
            }
        }

        private int GetRowNumber(DataGridViewRow theRow)
        {
            // Both variables hold the same shown name, which is PlateEntry.Name.
            string nonStarboard, starboard = nonStarboard = theRow.Cells[0].Value.ToString();
            
            Match m1 = Regex.Match(nonStarboard, @"R(\d+).*");
            Match m2 = Regex.Match(starboard, @"A(\d+).*");

            // The A pattern is tested first and neither pattern is anchored: "A7" returns 7 and
            // "R12_P3" returns 12.
            if (m2.Success)
                return int.Parse(m2.Groups[1].Value);
            if (m1.Success)
                return int.Parse(m1.Groups[1].Value);
            return 0;
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            if (NoSelectionFlag)
            {
                // Recolours the scan panel before returning to the new-plate panel.
                frmMain.pnlScan.SetColourForPanel();
                frmMain.ShowControl(frmMain.pnlNewPlate);
                NoSelectionFlag = false;
            }
            else
            {
                frmMain.ShowControl(frmMain.pnlArchive);
                NoSelectionFlag = false;
            }

            dGVPlates.Paint -= DGvPlatesOnPaint;
        }

        private void BtnLoadPlate_Click(object sender, EventArgs e)
        {
            DataGridViewSelectedRowCollection selectedRows = dGVPlates.SelectedRows;

            if (selectedRows.Count == 1) //should always be true due to selection mode set
            {
                PlateEntry plate = (PlateEntry)selectedRows[0].Cells[0].Value;
                // Loads the plate selected in the grid; if that returns null, the plate display is
                // not updated.
                frmMain.activePlate = TankFileHelper.LoadPlate(plate.Name, frmMain.activeTank, true);

                // Associate plate with its own calibration instead of the starting calibration.
                try
                {
                   // If reading or applying the plate's own calibration throws, the last
                   // calibration in the tank's list is selected and its scanner configuration
                   // applied instead.
                   this.frmMain.activeTank.CurrentlySelectedCalibration = this.frmMain.activePlate.AssociatedCalibrationIndex;
                   this.frmMain.Fm3Scanner.SetConfig(this.frmMain.activeTank.Calibration[this.frmMain.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
                }
                catch (Exception)
                {
                   this.frmMain.activeTank.CurrentlySelectedCalibration = this.frmMain.activeTank.Calibration.Count - 1;
                   this.frmMain.Fm3Scanner.SetConfig(this.frmMain.activeTank.Calibration[this.frmMain.activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
                }

                if (this.frmMain.activePlate != null)
                {
                   this.frmMain.pnlScan.plateDisplay1.SetPlate(this.frmMain.activePlate, (int)this.frmMain.activeTank.Calibration[this.frmMain.activeTank.CurrentlySelectedCalibration].Thickness);
                }

                frmMain.pnlScan.SetColourForPanel();

                // The track data is cleared and the image flagged for rebuild after the scan panel
                // is shown; the Invalidate then makes the display redraw with the new plate.
                frmMain.ShowControl(frmMain.pnlScan);
                frmMain.activeTank.ClearPlateTrackData();
                frmMain.pnlScan.plateDisplay1.UpdateThePlateImage = true;
                frmMain.pnlScan.plateDisplay1.Invalidate();
            }
        }

        private void dGVPlates_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridViewColumn currentSortCol = this.dGVPlates.Columns[e.ColumnIndex];
            DataGridViewColumn previousSortCol = this.dGVPlates.SortedColumn;
            ListSortDirection newSortDirection;

            // The same header clicked while ascending switches to descending. Any other click,
            // including the same header while descending, sorts ascending and clears the glyph on
            // the column sorted before.
            if (_sortedCol >= 0) //was sorted
            {
                if (_sortedCol == e.ColumnIndex && _sortDirection == ListSortDirection.Ascending) //same header clicked -> reverse sortDirection
                    newSortDirection = ListSortDirection.Descending;
                else //another header clicked -> ascending
                {
                    newSortDirection = ListSortDirection.Ascending;
                    previousSortCol.HeaderCell.SortGlyphDirection = SortOrder.None;
                }
            }
            else
                newSortDirection = ListSortDirection.Ascending;

            _sortDirection = newSortDirection;
            _sortedCol = e.ColumnIndex;
            dGVPlates.Sort(currentSortCol, newSortDirection);
            currentSortCol.HeaderCell.SortGlyphDirection = (newSortDirection == ListSortDirection.Ascending) ? SortOrder.Ascending : SortOrder.Descending;
        }

        private void vsGridSlider_Scroll(object sender, ScrollEventArgs e)
        {
            // The slider value is the index of the top visible row, which matches the range set in
            // OnParentChanged.
            if (e.NewValue < dGVPlates.Rows.Count)
                dGVPlates.FirstDisplayedScrollingRowIndex = e.NewValue;
        }
        #endregion

        #region INNER CLASSES
        /// <summary>
        /// Orders plates with all A names before all R names. A names compare by their number, so
        /// A2 comes before A10, and R names compare by row and then by plate number.
        /// </summary>
        private class PlateEntry : IComparable
        {
            public string Name { get; set; }

            public PlateEntry(string name)
            {
                Name = name;
            }

            public int CompareTo(object obj)
            {
                PlateEntry pe = obj as PlateEntry;
                // Anything that is not a PlateEntry sorts after this entry.
                if (pe == null)
                    return -1;

                if (this.Name.StartsWith("A") && pe.Name.StartsWith("R"))
                    return -1;

                if (this.Name.StartsWith("A") && pe.Name.StartsWith("A"))
                {
                    int strNum1;
                    int strNum2;

                    // Everything after the leading A must be digits, or int.Parse throws.
                    strNum1 = int.Parse(this.Name.Substring(1));
                    strNum2 = int.Parse(pe.Name.Substring(1));

                    return strNum1.CompareTo(strNum2);
                }

                if (this.Name.StartsWith("R") && pe.Name.StartsWith("R"))
                {
                    int strNum1;
                    int strNum2;

                    //extract the row number first
                    int p1 = this.Name.IndexOf("P");
                    int p2 = pe.Name.IndexOf("P");

                    // Assumes exactly one character between the row digits and the P: "R12_P3" has
                    // P at 4, so the row is Substring(1, 2) = "12" and the plate is "3".
                    strNum1 = int.Parse(this.Name.Substring(1, p1 - 2));
                    strNum2 = int.Parse(pe.Name.Substring(1, p2 - 2));

                    int res = strNum1.CompareTo(strNum2);
                    if (res != 0)
                        return res;

                    //have to compare the plate number now
                    strNum1 = int.Parse(this.Name.Substring(p1 + 1));
                    strNum2 = int.Parse(pe.Name.Substring(p2 + 1));

                    return strNum1.CompareTo(strNum2);
                }

                if (this.Name.StartsWith("R") && pe.Name.StartsWith("A"))
                    return 1;

                //shouldn't be here
                return 0;
            }

            public override string ToString()
            {
                return Name;
            }
        }
        #endregion
    }
}
