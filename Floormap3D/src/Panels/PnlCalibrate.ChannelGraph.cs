/*
 * Draws one calibration channel into a ZedGraph pane. It clears the pane, picks an x scale factor
 * and tick step from the target unit system, then adds the top peak trace and top signal. Except
 * for the Stars set, it also adds the matching bottom trace and signal, shifted along x by an
 * offset. Sample indices become x values by multiplying by one correction factor, so every curve
 * and the axis maximum share the same scale, and the bottom shift always comes from calibration
 * peak entry 2, whatever set is drawn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MilaBex.Devices.MFL;
using MilaBex;
using ZedGraph;

namespace Floormap3D.Panels
{
    public partial class PnlCalibrate : UserControl
    {
        /// <summary>
        /// The set index selects the row in GraphValuesTop, GraphValuesBottom and
        /// CalibrationPeaksList and the label in a four-entry array, so it must be 0 to 3;
        /// CalibrationPeaksList also needs at least three entries because entry 2 is always read.
        /// </summary>
        private void DrawGraphNew(MFLScannerCalibration cal, GraphPane pane, string title, int set, Color topColor, Color bottomColor)
        {
            // The pane is cleared before the null check, so a null calibration or missing top
            // values leaves an empty pane that keeps its earlier titles and scales.
            pane.CurveList.Clear();
            double correctionFactor = 1;
            pane.Legend.Position = LegendPos.Right;
            double[] YStepSteps;
            // Any target other than Imperial uses factor 2 with the first candidate list; Imperial
            // uses the smaller fixed factor with the second list.
            if (UnitConverter.TargetType != UnitType.Imperial)
            {
                correctionFactor = 2;
                YStepSteps = new double[] { 10, 20, 50, 100, 200, 500, 1000, 2000, 5000 };
            }
            else
            {
                correctionFactor = 0.07874015748031496;
                YStepSteps = new double[] { 1, 2, 6, 12, 24, 48, 96, 192, 384 };
            }

            if (cal == null || cal.GraphValuesTop == null)
                return;

            // Aims for roughly ten major ticks and then rounds up to the next candidate step, e.g.
            // 300 samples non-imperial gives 300*2/10 = 60, so the step becomes 100 with minor
            // step 50.
            pane.XAxis.Scale.MajorStep = cal.GraphValuesTop[set].Length * correctionFactor / 10;
            foreach (double step in YStepSteps)
            {

                // If the raw step exceeds every candidate, the loop never breaks and the unrounded
                // value stays.
                if (pane.XAxis.Scale.MajorStep <= step) { pane.XAxis.Scale.MajorStep = step; break; }
            }

            // Produces the caller's title, then " - " and the calibration name, with thickness and
            // coating in parentheses on a second line.
            pane.Title.Text = title +
                              string.Format(" - {2}\n({0} - {1})",
                                            UnitConverter.FormatTo(cal.Thickness), UnitConverter.FormatTo(cal.Coating), cal.Name);
            pane.Title.FontSpec.Size = 24;

            // Setup the grid
            pane.YAxis.MajorGrid.Color = Color.LightGray;
            pane.YAxis.MajorGrid.IsVisible = true;
            pane.YAxis.MajorGrid.PenWidth = 0.1f;
            pane.YAxis.MajorGrid.DashOff = 0;
            pane.YAxis.MajorGrid.DashOn = 1;
            // The y axis uses fixed ticks of 20 and 10 up to 256, independent of the data; only
            // the minimum is left to the pane.
            pane.YAxis.Scale.MajorStep = 20;
            pane.YAxis.Scale.MinorStep = 10;
            pane.YAxis.Scale.MinorStepAuto = false;
            pane.YAxis.Scale.Max = 256;
            pane.YAxis.Title.Text = Properties.Resources.PnlCalibrate_Graph_SignalU;


            pane.XAxis.MajorGrid.Color = Color.LightGray;
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.XAxis.MajorGrid.PenWidth = 0.1f;
            pane.XAxis.MajorGrid.DashOff = 0;
            pane.XAxis.MajorGrid.DashOn = 1;
            // The axis maximum uses the full array length even though plotting starts at sample
            // 20, so the first 20 sample positions stay blank.
            pane.XAxis.Scale.Max = cal.GraphValuesTop[set].Length * correctionFactor;
            pane.XAxis.Scale.MinorStep = 0.5 * pane.XAxis.Scale.MajorStep;
            pane.XAxis.Scale.MinorStepAuto = false;
            pane.XAxis.Title.Text = String.Format("x [{0}]", UnitConverter.TargetUnit);


            int bottomOffset = 0;
            // When the 80 and 60 positions are ordered the same way for top and bottom, the bottom
            // is aligned on the 80 peaks; otherwise the top 80 peak is matched to the bottom 20
            // peak. E.g. top 80/60 at 150/120 and bottom 80/60 at 130/100 gives offset 150-130 =
            // 20.
            if (cal.CalibrationPeaksList[2].TopPeak80Position > cal.CalibrationPeaksList[2].TopPeak60Position &&
                cal.CalibrationPeaksList[2].BottomPeak80Position > cal.CalibrationPeaksList[2].BottomPeak60Position ||
                cal.CalibrationPeaksList[2].TopPeak80Position < cal.CalibrationPeaksList[2].TopPeak60Position &&
                cal.CalibrationPeaksList[2].BottomPeak80Position < cal.CalibrationPeaksList[2].BottomPeak60Position)
            {
                bottomOffset = cal.CalibrationPeaksList[2].TopPeak80Position - cal.CalibrationPeaksList[2].BottomPeak80Position;
            }
            else
            {
                bottomOffset = cal.CalibrationPeaksList[2].TopPeak80Position - cal.CalibrationPeaksList[2].BottomPeak20Position;
            }


            // Top Peaks
            PointPairList topPeaks = new PointPairList
                                          {
                                              { cal.CalibrationPeaksList[set].TopPeak20Position * correctionFactor, cal.CalibrationPeaksList[set].TopPeak20Value },
                                              { cal.CalibrationPeaksList[set].TopPeak40Position * correctionFactor, cal.CalibrationPeaksList[set].TopPeak40Value },
                                              { cal.CalibrationPeaksList[set].TopPeak60Position * correctionFactor, cal.CalibrationPeaksList[set].TopPeak60Value },
                                              { cal.CalibrationPeaksList[set].TopPeak80Position * correctionFactor, cal.CalibrationPeaksList[set].TopPeak80Value }
                                          };

            // Top Scan
            PointPairList topvalues = new PointPairList();
            // Starts at sample 20; an array of 20 or fewer samples yields an empty signal curve.
            for (int i = 20; i < cal.GraphValuesTop[set].Length; i++)
            {
                topvalues.Add(new PointPair((i) * correctionFactor, cal.GraphValuesTop[set][i]));
            }

            string[] titles = new string[4] { "Z ", "X ", "MFL ", "STARS " };
            LineItem tmpTopTrace = pane.AddCurve(titles[set] + Properties.Resources.PnlCalibrate_TopTrace, topPeaks, topColor, SymbolType.None);
            LineItem tmpTopSignal = pane.AddCurve(titles[set] + Properties.Resources.PnlCalibrate_TopSignal, topvalues, topColor, SymbolType.None);
            // Only the peak traces are widened, so the four peak points stand out over the thinner
            // raw signal.
            tmpTopTrace.Line.Width = 3;
            // The Stars set draws only top curves, so bottomColor and GraphValuesBottom are not
            // read for it.
            if (set != (int) ScanningSet.Stars)
            {
                // Bottom Peaks
                PointPairList bottomPeaks = new PointPairList
                                                {
                                                    {
                                                        (cal.CalibrationPeaksList[set].BottomPeak20Position + bottomOffset) *
                                                        correctionFactor,
                                                        cal.CalibrationPeaksList[set].BottomPeak20Value
                                                    },
                                                    {
                                                        (cal.CalibrationPeaksList[set].BottomPeak40Position + bottomOffset) *
                                                        correctionFactor,
                                                        cal.CalibrationPeaksList[set].BottomPeak40Value
                                                    },
                                                    {
                                                        (cal.CalibrationPeaksList[set].BottomPeak60Position + bottomOffset) *
                                                        correctionFactor,
                                                        cal.CalibrationPeaksList[set].BottomPeak60Value
                                                    },
                                                    {
                                                        (cal.CalibrationPeaksList[set].BottomPeak80Position + bottomOffset) *
                                                        correctionFactor,
                                                        cal.CalibrationPeaksList[set].BottomPeak80Value
                                                    }
                                                };

                // Bottom Scan
                PointPairList bottomvalues = new PointPairList();
                for (int i = 20; i < cal.GraphValuesBottom[set].Length; i++)
                {
                    // The offset is added in sample units before scaling, matching the bottom peak
                    // points, so the bottom trace and signal move together.
                    bottomvalues.Add(new PointPair((i + bottomOffset) * correctionFactor,
                                                   cal.GraphValuesBottom[set][i]));
                }

                LineItem tmpBottomTrace = pane.AddCurve(titles[set] + Properties.Resources.PnlCalibrate_BottomTrace,
                                                        bottomPeaks,
                                                        bottomColor, SymbolType.None);

                LineItem tmpBottomSignal = pane.AddCurve(titles[set] + Properties.Resources.PnlCalibrate_BottomSignal, bottomvalues,
                                                         bottomColor, SymbolType.None);
                // As with the top trace, the bottom peak trace is drawn thicker than the bottom
                // signal.
                tmpBottomTrace.Line.Width = 3;
            }
        }
    }
}
