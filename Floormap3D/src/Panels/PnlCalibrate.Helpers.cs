using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MilaBex;
using MilaBex.Controls.NumericKeyboard;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.CalibrationDB;
using ZedGraph;

namespace Floormap3D.Panels
{
    /// <summary>
    /// The calibration panel's helpers: settings dialog answers, scanner reset and cancel, the
    /// calibration list of the tank, graphs and the gain-test tab.
    /// </summary>
    public partial class PnlCalibrate
    {
        /// <summary>The four sensor sets of a calibration, in the order of its peak lists.</summary>
        private enum ScanningSet
        {
            Z,
            X,
            MFL,
            Stars,
        }

        /// <summary>True when p lies on or above the line through start and end.</summary>
        private static bool AboveLowerLine(Point start, Point end, Point p)
        {
            return p.Y >= LineY(start, end, p.X);
        }

        /// <summary>True when p lies on or below the line through start and end.</summary>
        private static bool BelowUpperLine(Point start, Point end, Point p)
        {
            return p.Y <= LineY(start, end, p.X);
        }

        private static double LineY(Point start, Point end, int x)
        {
            if (end.X == start.X) return Math.Max(start.Y, end.Y);
            return start.Y + (double)(end.Y - start.Y) * (x - start.X) / (end.X - start.X);
        }

        /// <summary>FrmSetCalibrationFile accepted: the new calibration takes its plate and gains.</summary>
        private void AcceptedSettings(double thickness, double coating, MFLConfig config)
        {
            _cal.Thickness = thickness;
            _cal.Coating = coating;
            _cal.ScannerConfiguration = config;
            _waiting = false;
        }

        private void CancelSettings()
        {
            _cancelled = true;
            _waiting = false;
        }

        /// <summary>Cancel on the progress form: the capture stops and the waiting loop ends.</summary>
        private void RespondToCancel()
        {
            _cancelled = true;
            _waiting = false;
            mainFrm.Fm3Scanner.StopCapture(0);
        }

        /// <summary>Resets the scanner and waits (at most 10 s) until it is idle or ready again.</summary>
        private void ResetScannerAndWait()
        {
            mainFrm.Fm3Scanner.Reset();
            DateTime until = DateTime.Now.AddSeconds(10);
            while (DateTime.Now < until)
            {
                ScannerBase.State state = mainFrm.Fm3Scanner.GetState();
                if (state == ScannerBase.State.Idle || state == ScannerBase.State.Ready) break;
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>A calibration file, or null when it is missing or unreadable.</summary>
        private MFLScannerCalibration LoadCalibration(string path)
        {
            try
            {
                return File.Exists(path) ? BinarySerialize.Load<MFLScannerCalibration>(path) : null;
            }
            catch (Exception ex)
            {
                logger.TraceException("LoadCalibration " + path, ex);
                return null;
            }
        }

        /// <summary>
        /// The index of the tank's calibration of the same name, which cal replaces; cal is added
        /// when the tank has none of that name.
        /// </summary>
        public int SearchCalibrationOrAdd(MFLScannerCalibration cal)
        {
            var list = mainFrm.activeTank.Calibration;
            if (list == null)
                list = mainFrm.activeTank.Calibration = new System.Collections.Generic.List<MFLScannerCalibration>();
            int index = list.FindIndex(c => c != null && c.Name == cal.Name);
            if (index >= 0)
            {
                list[index] = cal;
                return index;
            }
            list.Add(cal);
            if (mainFrm.activeTank.CalibrationFile == null)
                mainFrm.activeTank.CalibrationFile = new System.Collections.Generic.List<string>();
            if (cal.Name != null && !mainFrm.activeTank.CalibrationFile.Contains(cal.Name + ".fm3cal"))
                mainFrm.activeTank.CalibrationFile.Add(cal.Name + ".fm3cal");
            return list.Count - 1;
        }

        /// <summary>
        /// The reference trace for the calibration's plate thickness and coating from
        /// ConfigurationFiles/reference.calDb, drawn on graphMFLReference; null without one.
        /// </summary>
        private MFLScannerCalibration UpdateReferenceCal(MFLScannerCalibration cal)
        {
            string path = Path.Combine(MainForm.DataLocation2, "ConfigurationFiles", "reference.calDb");
            if (cal == null || !File.Exists(path)) return null;
            using (var db = new CalibrationDB())
            {
                db.Load(path);
                MFLScannerCalibration reference = db.FindTrace(cal.Thickness, cal.Coating);
                if (reference != null)
                {
                    graphMFLReference.GraphPane.CurveList.Clear();
                    DrawGraphNew(reference, graphMFLReference.GraphPane, reference.Name, (int)ScanningSet.MFL, Color.Red, Color.Blue);
                    graphMFLReference.AxisChange();
                    graphMFLReference.Invalidate();
                }
                return reference;
            }
        }

        /// <summary>Peak graphs: MFL and STARS sets on the Y-axis graph, Z and X under the pole.</summary>
        private void DrawGraph(MFLScannerCalibration cal, ZedGraphControl yAxis, ZedGraphControl underpole, bool reference)
        {
            if (cal == null || cal.CalibrationPeaksList == null) return;
            yAxis.GraphPane.CurveList.Clear();
            underpole.GraphPane.CurveList.Clear();
            DrawGraphNew(cal, yAxis.GraphPane, cal.Name, (int)ScanningSet.MFL, Color.Red, Color.Blue);
            DrawGraphNew(cal, yAxis.GraphPane, cal.Name, (int)ScanningSet.Stars, Color.Green, Color.Green);
            DrawGraphNew(cal, underpole.GraphPane, cal.Name, (int)ScanningSet.Z, Color.Red, Color.Blue);
            DrawGraphNew(cal, underpole.GraphPane, cal.Name, (int)ScanningSet.X, Color.Orange, Color.Purple);
            yAxis.AxisChange();
            underpole.AxisChange();
            yAxis.Invalidate();
            underpole.Invalidate();
        }

        /// <summary>
        /// One sensor's side view of a free scan (the largest value of each scan line) with a
        /// threshold line across it.
        /// </summary>
        private void DrawSideView(GraphPane pane, DateTime date, byte[] data, string title, string name, string yTitle,
            Color color, string thresholdTitle, int threshold, Color thresholdColor)
        {
            pane.CurveList.Clear();
            pane.Title.Text = string.Format("{0} {1} {2:g}", title, name, date);
            pane.XAxis.Title.Text = Properties.Resources.PnlCalibrate_PnlCalibrate_Sensor_Value;
            pane.YAxis.Title.Text = yTitle;
            if (data == null || data.Length == 0) return;
            var values = new PointPairList();
            for (int i = 0; i < data.Length; i++) values.Add(i, data[i]);
            pane.AddCurve(yTitle, values, color, SymbolType.None);
            var line = new PointPairList { { 0, threshold }, { data.Length - 1, threshold } };
            pane.AddCurve(thresholdTitle, line, thresholdColor, SymbolType.None).Line.Width = 2;
            pane.XAxis.Scale.Max = data.Length;
            pane.YAxis.Scale.Min = 0;
            pane.YAxis.Scale.Max = 256;
            pane.AxisChange();
        }

        /// <summary>The calibration's filtered top scan in the calibrated colours, fitted to width x height.</summary>
        private Image GenerateScanImage(MFLScannerCalibration cal, int width, int height)
        {
            if (cal == null || cal.TopFilteredScan == null || cal.TopFilteredScan.Count == 0 || width < 1 || height < 1) return null;
            var generator = new ColourBarGenerator(mainFrm.ColourSettings[MainForm.ColourMaps.Calibrated.ToString()]);
            using (Image scan = cal.GetCalibrationImage(generator))
            {
                var image = new Bitmap(width, height);
                using (Graphics g = Graphics.FromImage(image))
                    g.DrawImage(scan, 0, 0, width, height);
                return image;
            }
        }

        /// <summary>Shows the free-scan calibration's thresholds and side views.</summary>
        private void UpdateFreeScanControls()
        {
            bool loaded = Freecal != null && Freecal.Scan != null;
            tpFreeScan.Enabled = loaded;
            if (!loaded) return;
            GenerateFreeY();
            GenerateFreeMFLi();
        }

        private void BtnSaveCalibration_Click(object sender, EventArgs e)
        {
            if (_cal == null || string.IsNullOrEmpty(_cal.Name)) return;
            BinarySerialize.Save(Path.Combine(MainForm.DataLocation2, "CalibrationFiles", _cal.Name + ".fm3cal"), _cal);
            if (mainFrm.activeTank != null)
                BinarySerialize.Save(Path.Combine(MilaBex.FileFormats.FMTank.TankFileHelper.GetTankDir(MainForm.DataLocation, mainFrm.activeTank), _cal.Name + ".fm3cal"), _cal);
            BtnSaveCalibration.Enabled = false;
        }

        private void TxtBxShowNumericKeyboard(object sender, EventArgs e)
        {
            var keyboard = new FrmNumericKeyboard((Control)sender) { Minimum = 0, Maximum = ushort.MaxValue, CheckBounds = true, EnablePoint = false };
            keyboard.ShowDialog();
            keyboard.Dispose();
        }

        private void tabGraphs_Selected(object sender, TabControlEventArgs e)
        {
            if (e.TabPage == tpFreeScan) UpdateFreeScanControls();
            else if (e.TabPage == tpGainTesting && _cal != null) pbScanImage.Image = GenerateScanImage(_cal, pbScanImage.Width, pbScanImage.Height);
            else DrawGraph(_cal, graphYAxis, graphUnderpole, false);
        }

        /// <summary>A click on the peak graph redraws it with the current calibration.</summary>
        private void zgPeaks_Click(object sender, EventArgs e)
        {
            if (_cal == null) return;
            zgPeaks.GraphPane.CurveList.Clear();
            DrawGraphNew(_cal, zgPeaks.GraphPane, _cal.Name, (int)ScanningSet.MFL, Color.Red, Color.Blue);
            zgPeaks.AxisChange();
            zgPeaks.Invalidate();
        }

        // Gain test: the Z, X, Y and U boxes hold the gains 0 to 3 of the calibration's configuration,
        // as BtnCalibrate_Click fills them.
        private void SetGain(int index, TextBox box)
        {
            ushort gain;
            if (_cal == null || _cal.ScannerConfiguration == null || !ushort.TryParse(box.Text, out gain)) return;
            _cal.ScannerConfiguration.Gain[index] = gain;
        }

        private static void StepGain(TextBox box, int step)
        {
            int gain;
            int.TryParse(box.Text, out gain);
            box.Text = Math.Max(0, Math.Min(ushort.MaxValue, gain + step)).ToString();
        }

        private void tbUGain_TextChanged(object sender, EventArgs e) { SetGain(3, tbUGain); }
        private void tbXGain_TextChanged(object sender, EventArgs e) { SetGain(1, tbXGain); }
        private void tbYGain_TextChanged(object sender, EventArgs e) { SetGain(2, tbYGain); }
        private void tbZGain_TextChanged(object sender, EventArgs e) { SetGain(0, tbZGain); }
        private void btnUPlus_Click(object sender, EventArgs e) { StepGain(tbUGain, 1); }
        private void btnUMinus_Click(object sender, EventArgs e) { StepGain(tbUGain, -1); }
        private void btnXPlus_Click(object sender, EventArgs e) { StepGain(tbXGain, 1); }
        private void btnXMinus_Click(object sender, EventArgs e) { StepGain(tbXGain, -1); }
        private void btnYPlus_Click(object sender, EventArgs e) { StepGain(tbYGain, 1); }
        private void btnYMinus_Click(object sender, EventArgs e) { StepGain(tbYGain, -1); }
        private void btnZPlus_Click(object sender, EventArgs e) { StepGain(tbZGain, 1); }
        private void btnZMinus_Click(object sender, EventArgs e) { StepGain(tbZGain, -1); }

        /// <summary>Sends the tested gains to the scanner, then runs the calibration scans with them.</summary>
        private void btnScanPlate_Click(object sender, EventArgs e)
        {
            if (_cal == null) return;
            mainFrm.Fm3Scanner.SetConfig(_cal.ScannerConfiguration);
            BtnCalibrate_Click(sender, e);
        }

        private void btnSaveGainCalibration_Click(object sender, EventArgs e)
        {
            BtnSaveCalibration_Click(sender, e);
        }

        private void btnShowMaxGraphs_Click(object sender, EventArgs e)
        {
            DrawGraph(_cal, graphYAxis, graphUnderpole, false);
            tabGraphs.SelectedTab = tabYAxis;
        }

        /// <summary>Shows the scan image again from the calibration's filtered scan.</summary>
        private void btnRectify_Click(object sender, EventArgs e)
        {
            pbScanImage.Image = GenerateScanImage(_cal, pbScanImage.Width, pbScanImage.Height);
        }

        /// <summary>Plots the calibration's auto-bias values, one a channel.</summary>
        private void btnShowAutobiased_Click(object sender, EventArgs e)
        {
            if (_cal == null || _cal.AutoBias == null) return;
            zgPeaks.GraphPane.CurveList.Clear();
            var values = new PointPairList();
            for (int i = 0; i < _cal.AutoBias.Length; i++) values.Add(i, _cal.AutoBias[i]);
            zgPeaks.GraphPane.AddCurve("AutoBias", values, Color.Black, SymbolType.None);
            zgPeaks.AxisChange();
            zgPeaks.Invalidate();
        }

        /// <summary>Saves the scan image as a PNG named after the calibration in the data folder.</summary>
        private void btnSaveScan_Click(object sender, EventArgs e)
        {
            if (_cal == null || pbScanImage.Image == null) return;
            pbScanImage.Image.Save(Path.Combine(MainForm.DataLocation2, (_cal.Name ?? "scan") + ".png"), System.Drawing.Imaging.ImageFormat.Png);
        }
    }
}
