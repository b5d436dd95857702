/*
 * Renders one calibration result onto three ZedGraph charts: X axis, Y axis and under-pole. It
 * clears the previous curves, styles the grids and plots the raw top and bottom sensor rows, with
 * the bottom rows realigned to the top rows. It then overlays each data set's 20/40/60/80 peak
 * polyline and adds green/red reference lines that show whether that set passed each check. Peak
 * set 1 feeds the X chart, set 2 the Y chart and set 3 the under-pole chart. The validation
 * helpers and the windowSizing field decide the colours. Clearing must come first because AddCurve
 * only appends; scales and repaint come last so every curve is in place before drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Floormap3D.Properties;
using MilaBex.Devices.MFL;
using ZedGraph;

namespace Floormap3D.Panels {
    public partial class PnlCalibrate : UserControl {
        #region Graph

        /// <summary>
        /// Draws the whole calibration view from cal. Preconditions from the indexing below:
        /// CalibrationPeaksList needs at least four entries (0 to 3), and GraphValuesTop,
        /// GraphValuesBottom and TopFilteredScan need at least four rows each. GraphValuesTop[0]
        /// sets the sample count for the x axis. The method holds no state between calls; every
        /// curve is rebuilt from cal each time it runs.
        /// </summary>
        private void DrawGraphSteve(MFLScannerCalibration cal) {
            // AddCurve appends to CurveList, so without these clears each redraw would stack new
            // curves on top of the ones from the previous calibration.
            graphYAxis.GraphPane.CurveList.Clear();
            graphXAxis.GraphPane.CurveList.Clear();
            graphUnderpole.GraphPane.CurveList.Clear();
            // Short aliases for the three panes. From here on, pX is the X-axis chart, pY the
            // Y-axis chart and pU the under-pole chart.
            var pY = graphYAxis.GraphPane;
            var pX = graphXAxis.GraphPane;
            var pU = graphUnderpole.GraphPane;

            #region Set theme

            // Grid styling is identical on all six axes: light grey major grid, a line every 20
            // units and a 0.1 pen. A DashOff of 0 leaves no gaps, so the lines render solid.
            pY.YAxis.MajorGrid.Color = Color.LightGray;
            // A MajorStep of 20 gives about 13 grid lines on the 0 to 256 vertical range set at
            // the end of the method.
            pY.YAxis.Scale.MajorStep = 20;
            pY.YAxis.MajorGrid.IsVisible = true;
            pY.YAxis.MajorGrid.PenWidth = 0.1f;
            // Dashed (1 point on, 0 point off)
            pY.YAxis.MajorGrid.DashOff = 0;
            pY.YAxis.MajorGrid.DashOn = 1;

            // The horizontal axis of the Y chart uses the same 20-unit step. That spacing is
            // counted in sample indices, not in a physical unit.
            pY.XAxis.MajorGrid.Color = Color.LightGray;
            pY.XAxis.Scale.MajorStep = 20;
            pY.XAxis.MajorGrid.IsVisible = true;
            pY.XAxis.MajorGrid.PenWidth = 0.1f;
            // Dashed (1 point on, 0 point off)
            pY.XAxis.MajorGrid.DashOff = 0;
            pY.XAxis.MajorGrid.DashOn = 1;

            // Same theme applied to the X chart's vertical axis.
            pX.YAxis.MajorGrid.Color = Color.LightGray;
            pX.YAxis.Scale.MajorStep = 20;
            pX.YAxis.MajorGrid.IsVisible = true;
            pX.YAxis.MajorGrid.PenWidth = 0.1f;
            // Dashed (1 point on, 0 point off)
            pX.YAxis.MajorGrid.DashOff = 0;
            pX.YAxis.MajorGrid.DashOn = 1;

            pX.XAxis.MajorGrid.Color = Color.LightGray;
            pX.XAxis.Scale.MajorStep = 20;
            pX.XAxis.MajorGrid.IsVisible = true;
            pX.XAxis.MajorGrid.PenWidth = 0.1f;
            // Dashed (1 point on, 0 point off)
            pX.XAxis.MajorGrid.DashOff = 0;
            pX.XAxis.MajorGrid.DashOn = 1;

            // Same theme applied to the under-pole chart's vertical axis. Its horizontal axis
            // follows below.
            pU.YAxis.MajorGrid.Color = Color.LightGray;
            pU.YAxis.Scale.MajorStep = 20;
            pU.YAxis.MajorGrid.IsVisible = true;
            pU.YAxis.MajorGrid.PenWidth = 0.1f;
            // Dashed (1 point on, 0 point off)
            pU.YAxis.MajorGrid.DashOff = 0;
            pU.YAxis.MajorGrid.DashOn = 1;

            pU.XAxis.MajorGrid.Color = Color.LightGray;
            pU.XAxis.Scale.MajorStep = 20;
            pU.XAxis.MajorGrid.IsVisible = true;
            pU.XAxis.MajorGrid.PenWidth = 0.1f;
            // Dashed (1 point on, 0 point off)
            pU.XAxis.MajorGrid.DashOff = 0;
            pU.XAxis.MajorGrid.DashOn = 1;

            #endregion

            // The x values are just sample indices 0..n-1, where n is the length of top row 0.
            // Every data curve below is plotted against this one array, so all rows share the same
            // index positions.
            var xAxis = new double[cal.GraphValuesTop[0].Length];

            // Fills xAxis with its own index; for n = 4 it becomes {0, 1, 2, 3}.
            for (int index = 0; index < xAxis.Length; index++) {
                xAxis[index] = index;
            }

            // Bottom row of data needs shifting
            var shift = cal.CalibrationPeaksList[2].TopPeak80Position - cal.CalibrationPeaksList[2].BottomPeak80Position;
            // The offset comes from data set 2's 80% peak: its top position minus its bottom
            // position. Example: top at 120 and bottom at 112 give a shift of +8. All four bottom
            // rows, and the plotted bottom peak positions, are moved by this one value so that
            // they line up with the top rows.
            var shiftAmount = shift;
            var bottomData = new List<int[]>();

            // Only rows 0 to 3 are realigned, so GraphValuesBottom must have at least four rows.
            // Each row is copied into a fresh array, and cal's own arrays are left untouched.
            for (int t = 0; t < 4; t++) {
                // The new length is the source length plus the shift. It grows for a positive
                // shift and shrinks for a negative one. Example: 100 samples with shift +8 gives
                // 108, and with shift -3 gives 97.
                var newArray = new int[cal.GraphValuesBottom[t].Length + shiftAmount];
                // Positive shift: source sample i lands at i + shift, and the first shift slots
                // keep their default of 0. With shift 8, newArray[8] = src[0] and newArray[107] =
                // src[99].
                if (shiftAmount > 0) {
                    for (int index = shiftAmount; index < cal.GraphValuesBottom[t].Length + shiftAmount; index++) {
                        newArray[index] = cal.GraphValuesBottom[t][index - shiftAmount];
                    }
                }
                else {
                    // Zero or negative shift: the first |shift| source samples are dropped and the
                    // rest move left. With shift -3, newArray[0] = src[3] and newArray[96] =
                    // src[99]. With shift 0 this is a plain copy.
                    for (int index = 0; index < cal.GraphValuesBottom[t].Length + shiftAmount; index++) {
                        newArray[index] = cal.GraphValuesBottom[t][index + Math.Abs(shiftAmount)];
                    }
                }

                // bottomData keeps the row order of GraphValuesBottom, so bottomData[1] and
                // bottomData[2] below are the realigned rows 1 and 2.
                bottomData.Add(newArray);
            }

            // Converts each int row to double for ZedGraph and pairs it with the shared index
            // array. Only rows 1 to 3 are plotted later: row 1 on the X chart, row 2 on the Y
            // chart and row 3 on the under-pole chart.
            var p0Data = new PointPairList(xAxis, cal.GraphValuesTop[0].Select(t => (double)t).ToArray());
            var p1Data = new PointPairList(xAxis, cal.GraphValuesTop[1].Select(t => (double)t).ToArray());
            var p2Data = new PointPairList(xAxis, cal.GraphValuesTop[2].Select(t => (double)t).ToArray());
            var p3Data = new PointPairList(xAxis, cal.GraphValuesTop[3].Select(t => (double)t).ToArray());

            // Realigned bottom rows are paired with the same xAxis array, so sample k of a shifted
            // row is drawn at index k. That is where the shift shows up visually against the top
            // row.
            var p0DataBottom = new PointPairList(xAxis, bottomData[0].Select(t => (double)t).ToArray());
            var p1DataBottom = new PointPairList(xAxis, bottomData[1].Select(t => (double)t).ToArray());
            var p2DataBottom = new PointPairList(xAxis, bottomData[2].Select(t => (double)t).ToArray());

            // Peak-validity results decide whether a peak polyline is drawn at all. xCorrectD
            // gates the Y chart's top peaks and xCorrectDBottom gates the Y chart's bottom peaks.
            // Both come from set 2.
            var xCorrectD = AreTopPeaksValid(cal.CalibrationPeaksList[2]);
            var xCorrectDBottom = AreBottomPeaksValid(cal.CalibrationPeaksList[2]);

            var xNo1D = AreTopPeaksValid(cal.CalibrationPeaksList[1]);
            var xNo1DBottom = AreBottomPeaksValid(cal.CalibrationPeaksList[1]);

            // xNo2D, from set 3's top peaks, gates the under-pole chart's top peak polyline.
            var xNo2D = AreTopPeaksValid(cal.CalibrationPeaksList[3]);
            var xNo2DBottom = AreBottomPeaksValid(cal.CalibrationPeaksList[3]);

            // Four-point polyline through data set 1's top peaks, in 20/40/60/80 order, with each
            // peak's position as x and its value as y. It is drawn on the X chart.
            var u20D = new PointPairList {
                {
                    cal.CalibrationPeaksList[1].TopPeak20Position,
                    cal.CalibrationPeaksList[1].TopPeak20Value
                },
                {
                    cal.CalibrationPeaksList[1].TopPeak40Position,
                    cal.CalibrationPeaksList[1].TopPeak40Value
                },
                {
                    cal.CalibrationPeaksList[1].TopPeak60Position,
                    cal.CalibrationPeaksList[1].TopPeak60Value
                },
                {
                    cal.CalibrationPeaksList[1].TopPeak80Position,
                    cal.CalibrationPeaksList[1].TopPeak80Value
                }
            };

            // Set 1's bottom peaks, with shift added to each position. The polyline then sits on
            // the realigned bottom row instead of the raw one. Example: a bottom 80% peak at 112
            // with shift 8 is drawn at 120.
            var u20DBottom = new PointPairList {
                {
                    cal.CalibrationPeaksList[1].BottomPeak20Position + shift,
                    cal.CalibrationPeaksList[1].BottomPeak20Value
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak40Position + shift,
                    cal.CalibrationPeaksList[1].BottomPeak40Value
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak60Position + shift,
                    cal.CalibrationPeaksList[1].BottomPeak60Value
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak80Position + shift,
                    cal.CalibrationPeaksList[1].BottomPeak80Value
                }
            };

            // Data set 2's top peaks, drawn on the Y chart only when xCorrectD is true.
            var x20D = new PointPairList {
                {
                    cal.CalibrationPeaksList[2].TopPeak20Position,
                    cal.CalibrationPeaksList[2].TopPeak20Value
                },
                {
                    cal.CalibrationPeaksList[2].TopPeak40Position,
                    cal.CalibrationPeaksList[2].TopPeak40Value
                },
                {
                    cal.CalibrationPeaksList[2].TopPeak60Position,
                    cal.CalibrationPeaksList[2].TopPeak60Value
                },
                {
                    cal.CalibrationPeaksList[2].TopPeak80Position,
                    cal.CalibrationPeaksList[2].TopPeak80Value
                }
            };

            // Set 2's bottom peaks, moved by the same shift, drawn on the Y chart only when
            // xCorrectDBottom is true.
            var x20DBottom = new PointPairList {
                {
                    cal.CalibrationPeaksList[2].BottomPeak20Position + shift,
                    cal.CalibrationPeaksList[2].BottomPeak20Value
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak40Position + shift,
                    cal.CalibrationPeaksList[2].BottomPeak40Value
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak60Position + shift,
                    cal.CalibrationPeaksList[2].BottomPeak60Value
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak80Position + shift,
                    cal.CalibrationPeaksList[2].BottomPeak80Value
                }
            };

            var first20D = new PointPairList {
                {
                    cal.CalibrationPeaksList[0].TopPeak20Position,
                    cal.CalibrationPeaksList[0].TopPeak20Value
                },
                {
                    cal.CalibrationPeaksList[0].TopPeak40Position,
                    cal.CalibrationPeaksList[0].TopPeak40Value
                },
                {
                    cal.CalibrationPeaksList[0].TopPeak60Position,
                    cal.CalibrationPeaksList[0].TopPeak60Value
                },
                {
                    cal.CalibrationPeaksList[0].TopPeak80Position,
                    cal.CalibrationPeaksList[0].TopPeak80Value
                }
            };

            var first20DBottom = new PointPairList {
                {
                    cal.CalibrationPeaksList[0].BottomPeak20Position + shift,
                    cal.CalibrationPeaksList[0].BottomPeak20Value
                },
                {
                    cal.CalibrationPeaksList[0].BottomPeak40Position + shift,
                    cal.CalibrationPeaksList[0].BottomPeak40Value
                },
                {
                    cal.CalibrationPeaksList[0].BottomPeak60Position + shift,
                    cal.CalibrationPeaksList[0].BottomPeak60Value
                },
                {
                    cal.CalibrationPeaksList[0].BottomPeak80Position + shift,
                    cal.CalibrationPeaksList[0].BottomPeak80Value
                }
            };

            // Data set 3's top peaks, drawn on the under-pole chart only when xNo2D is true.
            var xNo2DData = new PointPairList {
                {
                    cal.CalibrationPeaksList[3].TopPeak20Position,
                    cal.CalibrationPeaksList[3].TopPeak20Value
                },
                {
                    cal.CalibrationPeaksList[3].TopPeak40Position,
                    cal.CalibrationPeaksList[3].TopPeak40Value
                },
                {
                    cal.CalibrationPeaksList[3].TopPeak60Position,
                    cal.CalibrationPeaksList[3].TopPeak60Value
                },
                {
                    cal.CalibrationPeaksList[3].TopPeak80Position,
                    cal.CalibrationPeaksList[3].TopPeak80Value
                }
            };

            var xNo2DBottomData = new PointPairList {
                {
                    cal.CalibrationPeaksList[3].BottomPeak20Position,
                    cal.CalibrationPeaksList[3].BottomPeak20Value
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak40Position,
                    cal.CalibrationPeaksList[3].BottomPeak40Value
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak60Position,
                    cal.CalibrationPeaksList[3].BottomPeak60Value
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak80Position,
                    cal.CalibrationPeaksList[3].BottomPeak80Value
                }
            };


            // The Point values are filled by the GetDataSetGradient calls below through out
            // parameters. Each call writes six points, two per line segment.
            var yNeg10Point1 = new Point();
            var yNeg10Point2 = new Point();
            var yPos10Point1 = new Point();
            var yPos10Point2 = new Point();
            var yTop0 = new Point();
            var yNeg102 = new Point();

            var xNo2Point1 = new Point();
            var xNo2Point2 = new Point();

            var xTop0 = new Point();
            var xTop2Point1 = new Point();
            var xTop2Point2 = new Point();
            var xTop3Point2 = new Point();

            // Gradient reference points for data set 2 (Y chart). Only the third to sixth outputs
            // are plotted, as two two-point segments.
            GetDataSetGradient(cal, 2, out yNeg10Point1, out yNeg10Point2, out yPos10Point1, out yPos10Point2, out yTop0,
                out yNeg102);

            // Same extraction for data set 1 (X chart). xTop0 and xTop3Point2 end up as the second
            // segment.
            GetDataSetGradient(cal, 1, out xNo2Point1, out xNo2Point2, out xTop2Point1, out xTop2Point2, out xTop0,
                out xTop3Point2);

            // Each reference line is a single straight segment between two points returned by the
            // gradient helper.
            var lineData1 = new PointPairList {{yPos10Point1.X, yPos10Point1.Y}, {yPos10Point2.X, yPos10Point2.Y}};
            var lineData2 = new PointPairList {{yTop0.X, yTop0.Y}, {yNeg102.X, yNeg102.Y}};

            // The X chart's two gradient segments, built from set 1's output points.
            var lineData3 = new PointPairList {{xTop2Point1.X, xTop2Point1.Y}, {xTop2Point2.X, xTop2Point2.Y}};
            var lineData4 = new PointPairList {{xTop0.X, xTop0.Y}, {xTop3Point2.X, xTop3Point2.Y}};

            LineItem curveY1;
            LineItem curveY2;
            LineItem curveX1;
            LineItem curveX2;
            LineItem u80U;
            LineItem u80L;
            LineItem x80U;
            LineItem x80L;
            LineItem y80U;
            LineItem y80L;

            LineItem winXTop1;
            LineItem winXTop2;
            LineItem winYTop1;
            LineItem winYTop2;
            LineItem winUTop1;
            LineItem winUTop2;
            LineItem winXTop1B;
            LineItem winXTop2B;
            LineItem winYTop1B;
            LineItem winYTop2B;
            LineItem winUTop1B;
            LineItem winUTop2B;

            // CheckDataSet(cal, 2, false) decides the colour of both Y-chart gradient lines:
            // LimeGreen when it returns true, Red otherwise. Both branches add the same two
            // curves, so only the colour differs.
            if (CheckDataSet(cal, 2, false)) {
                curveY1 = pY.AddCurve("Y -10%", lineData1,
                    Color.LimeGreen, SymbolType.None);
                curveY2 = pY.AddCurve("Y +10%", lineData2,
                    Color.LimeGreen, SymbolType.None);
            }
            else {
                curveY1 = pY.AddCurve("Y -10%", lineData1,
                    Color.Red, SymbolType.None);
                curveY2 = pY.AddCurve("Y +10%", lineData2,
                    Color.Red, SymbolType.None);
            }
            // Same pass/fail colouring for the X chart's gradient lines, driven by data set 1.
            if (CheckDataSet(cal, 1, false)) {
                curveX1 = pX.AddCurve("X -10%", lineData3, Color.LimeGreen, SymbolType.None);
                curveX2 = pX.AddCurve("X +10%", lineData4, Color.LimeGreen, SymbolType.None);
            }
            else {
                curveX1 = pX.AddCurve("X -10%", lineData3, Color.Red, SymbolType.None);
                curveX2 = pX.AddCurve("X +10%", lineData4, Color.Red, SymbolType.None);
            }
            // Fixed horizontal band for the 80% peak value: a lower line at 153 and an upper line
            // at 242. Both run from x = 0 to the length of top row 1, so they span the plotted
            // width whenever the rows are the same length.
            var minimumLine80Data = new PointPairList {
                {0, 153},
                {cal.GraphValuesTop[1].Length, 153}
            };
            var maximumLine80Data = new PointPairList {
                {0, 242},
                {cal.GraphValuesTop[1].Length, 242}
            };
            // Check80PercentOk on set 1's top 80% value colours the band on the X chart. The same
            // two PointPairLists are reused on all three charts, and only the colour is chosen per
            // chart.
            if (Check80PercentOk(cal.CalibrationPeaksList[1].TopPeak80Value)) {
                u80U = pX.AddCurve("80% Upper", maximumLine80Data, Color.LimeGreen,
                    SymbolType.None);
                u80L = pX.AddCurve("80% Lower", minimumLine80Data, Color.LimeGreen,
                    SymbolType.None);
            }
            else {
                u80U = pX.AddCurve("80% Upper", maximumLine80Data, Color.Red,
                    SymbolType.None);
                u80L = pX.AddCurve("80% Lower", minimumLine80Data, Color.Red,
                    SymbolType.None);
            }

            // Set 2's 80% value colours the band on the Y chart (pY).
            if (Check80PercentOk(cal.CalibrationPeaksList[2].TopPeak80Value)) {
                x80U = pY.AddCurve("80% Upper", maximumLine80Data, Color.LimeGreen,
                    SymbolType.None);
                x80L = pY.AddCurve("80% Lower", minimumLine80Data, Color.LimeGreen,
                    SymbolType.None);
            }
            else {
                x80U = pY.AddCurve("80% Upper", maximumLine80Data, Color.Red,
                    SymbolType.None);
                x80L = pY.AddCurve("80% Lower", minimumLine80Data, Color.Red,
                    SymbolType.None);
            }

            // Set 3's 80% value colours the band on the under-pole chart (pU).
            if (Check80PercentOk(cal.CalibrationPeaksList[3].TopPeak80Value)) {
                y80U = pU.AddCurve("80% Upper", maximumLine80Data, Color.LimeGreen,
                    SymbolType.None);
                y80L = pU.AddCurve("80% Lower", minimumLine80Data, Color.LimeGreen,
                    SymbolType.None);
            }
            else {
                y80U = pU.AddCurve("80% Upper", maximumLine80Data, Color.Red,
                    SymbolType.None);
                y80L = pU.AddCurve("80% Lower", minimumLine80Data, Color.Red,
                    SymbolType.None);
            }

            // Peak windows are vertical lines from y = 0 to 256, which is the full height set at
            // the end. Each pair sits half of windowSizing either side of a bottom peak's stored
            // position; shift is not added here. Example: windowSizing 20 and a bottom 20% peak at
            // 50 give lines at x = 40 and x = 60.
            var u20Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[1].BottomPeak20Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak20Position - (windowSizing / 2),
                    256
                }
            };

            // Upper edge of set 1's 20% window. All the Low/High pairs that follow repeat this
            // pattern for the 40, 60 and 80 peaks.
            var u20High = new PointPairList {
                {
                    cal.CalibrationPeaksList[1].BottomPeak20Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak20Position + (windowSizing / 2),
                    256
                }
            };

            var u40Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[1].BottomPeak40Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak40Position - (windowSizing / 2),
                    256
                }
            };

            var u40High = new PointPairList {
                {
                    cal.CalibrationPeaksList[1].BottomPeak40Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak40Position + (windowSizing / 2),
                    256
                }
            };

            var u60Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[1].BottomPeak60Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak60Position - (windowSizing / 2),
                    256
                }
            };

            var u60High = new PointPairList {
                {
                    cal.CalibrationPeaksList[1].BottomPeak60Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak60Position + (windowSizing / 2),
                    256
                }
            };

            var u80Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[1].BottomPeak80Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak80Position - (windowSizing / 2),
                    256
                }
            };

            var u80High = new PointPairList {
                {
                    cal.CalibrationPeaksList[1].BottomPeak80Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[1].BottomPeak80Position + (windowSizing / 2),
                    256
                }
            };

            // The same eight window lines for data set 2, later drawn on the Y chart.
            var x20Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[2].BottomPeak20Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak20Position - (windowSizing / 2),
                    256
                }
            };

            var x20High = new PointPairList {
                {
                    cal.CalibrationPeaksList[2].BottomPeak20Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak20Position + (windowSizing / 2),
                    256
                }
            };

            
            var x40Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[2].BottomPeak40Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak40Position - (windowSizing / 2),
                    256
                }
            };

            var x40High = new PointPairList {
                {
                    cal.CalibrationPeaksList[2].BottomPeak40Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak40Position + (windowSizing / 2),
                    256
                }
            };

            var x60Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[2].BottomPeak60Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak60Position - (windowSizing / 2),
                    256
                }
            };

            var x60High = new PointPairList {
                {
                    cal.CalibrationPeaksList[2].BottomPeak60Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak60Position + (windowSizing / 2),
                    256
                }
            };

            var x80Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[2].BottomPeak80Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak80Position - (windowSizing / 2),
                    256
                }
            };

            var x80High = new PointPairList {
                {
                    cal.CalibrationPeaksList[2].BottomPeak80Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[2].BottomPeak80Position + (windowSizing / 2),
                    256
                }
            };

            // The same eight window lines for data set 3, later drawn on the under-pole chart.
            var y20Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[3].BottomPeak20Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak20Position - (windowSizing / 2),
                    256
                }
            };

            var y20High = new PointPairList {
                {
                    cal.CalibrationPeaksList[3].BottomPeak20Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak20Position + (windowSizing / 2),
                    256
                }
            };

            var y40Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[3].BottomPeak40Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak40Position - (windowSizing / 2),
                    256
                }
            };

            var y40High = new PointPairList {
                {
                    cal.CalibrationPeaksList[3].BottomPeak40Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak40Position + (windowSizing / 2),
                    256
                }
            };

            var y60Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[3].BottomPeak60Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak60Position - (windowSizing / 2),
                    256
                }
            };

            var y60High = new PointPairList {
                {
                    cal.CalibrationPeaksList[3].BottomPeak60Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak60Position + (windowSizing / 2),
                    256
                }
            };

            var y80Low = new PointPairList {
                {
                    cal.CalibrationPeaksList[3].BottomPeak80Position - (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak80Position - (windowSizing / 2),
                    256
                }
            };

            var y80High = new PointPairList {
                {
                    cal.CalibrationPeaksList[3].BottomPeak80Position + (windowSizing / 2),
                    0
                },
                {
                    cal.CalibrationPeaksList[3].BottomPeak80Position + (windowSizing / 2),
                    256
                }
            };


            // Window colour compares peak values, not positions. The 20 Low line is green when the
            // 40% value is at least the 20% value minus half the window. Example: window 20, 20%
            // value 100 and 40% value 95: 95 >= 90 gives green.
            winXTop1 = pX.AddCurve("Win 20 Low", u20Low,
                cal.CalibrationPeaksList[1].TopPeak40Value >= (cal.CalibrationPeaksList[1].TopPeak20Value - (windowSizing / 2))
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            // A passing window has its legend entry hidden, so the legend lists only the red,
            // failing windows. The condition must stay identical to the colour test above, or a
            // green line could appear in the legend.
            if (cal.CalibrationPeaksList[1].TopPeak40Value >= (cal.CalibrationPeaksList[1].TopPeak20Value - (windowSizing / 2)))
                winXTop1.Label.IsVisible = false;
            // The High line needs the next peak's value to reach this peak's value plus half the
            // window. With the numbers above, 95 >= 110 fails, so this line is red and keeps its
            // legend entry.
            winXTop2 = pX.AddCurve("Win 20 High", u20High,
                cal.CalibrationPeaksList[1].TopPeak40Value >= cal.CalibrationPeaksList[1].TopPeak20Value + (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[1].TopPeak40Value >= cal.CalibrationPeaksList[1].TopPeak20Value + (windowSizing / 2))
                winXTop2.Label.IsVisible = false;
            // The 40 window compares the 60% value against the 40% value, and the 60 window
            // compares the 80% value against the 60% value. Each window therefore tests the step
            // up to the next peak.
            winYTop1 = pX.AddCurve("Win 40 Low", u40Low,
                cal.CalibrationPeaksList[1].TopPeak60Value >= cal.CalibrationPeaksList[1].TopPeak40Value - (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[1].TopPeak60Value >= cal.CalibrationPeaksList[1].TopPeak40Value - (windowSizing / 2))
                winYTop1.Label.IsVisible = false;
            winYTop2 = pX.AddCurve("Win 40 High", u40High,
                cal.CalibrationPeaksList[1].TopPeak60Value >= cal.CalibrationPeaksList[1].TopPeak40Value + (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[1].TopPeak60Value >= cal.CalibrationPeaksList[1].TopPeak40Value + (windowSizing / 2))
                winYTop2.Label.IsVisible = false;
            winUTop1 = pX.AddCurve("Win 60 Low", u60Low,
                cal.CalibrationPeaksList[1].TopPeak80Value >= cal.CalibrationPeaksList[1].TopPeak60Value - (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[1].TopPeak80Value >= cal.CalibrationPeaksList[1].TopPeak60Value - (windowSizing / 2))
                winUTop1.Label.IsVisible = false;
            winUTop2 = pX.AddCurve("Win 60 High", u60High,
                cal.CalibrationPeaksList[1].TopPeak80Value >= cal.CalibrationPeaksList[1].TopPeak60Value + (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[1].TopPeak80Value >= cal.CalibrationPeaksList[1].TopPeak60Value + (windowSizing / 2))
                winUTop2.Label.IsVisible = false;

            // The 80 window has no next peak, so its test is different: the 80% value plus or
            // minus half the window must be no greater than the length of TopFilteredScan[1].
            // Example: value 200, window 20 and length 256 give 190 <= 256 and 210 <= 256, so both
            // lines are green.
            winXTop1B = pX.AddCurve("Win 80 Low", u80Low,
                (cal.CalibrationPeaksList[1].TopPeak80Value - (windowSizing / 2)) <= cal.TopFilteredScan[1].Length
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if ((cal.CalibrationPeaksList[1].TopPeak80Value - (windowSizing / 2)) <= cal.TopFilteredScan[1].Length)
                winXTop1B.Label.IsVisible = false;
            winXTop2B = pX.AddCurve("Win 80 High", u80High,
                (cal.CalibrationPeaksList[1].TopPeak80Value + (windowSizing / 2)) <= cal.TopFilteredScan[1].Length
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if ((cal.CalibrationPeaksList[1].TopPeak80Value + (windowSizing / 2)) <= cal.TopFilteredScan[1].Length)
                winXTop2B.Label.IsVisible = false;

            // Data set 2's windows go on the Y chart with the same tests. Several LineItem
            // variables are reassigned below. That only changes which handle the local holds;
            // curves already added stay in the pane's CurveList.
            winYTop1B = pY.AddCurve("Win 20 Low", x20Low,
                cal.CalibrationPeaksList[2].TopPeak40Value >= cal.CalibrationPeaksList[2].TopPeak20Value - (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[2].TopPeak40Value >= cal.CalibrationPeaksList[2].TopPeak20Value - (windowSizing / 2))
                winYTop1B.Label.IsVisible = false;
            winYTop2B = pY.AddCurve("Win 20 High", x20High,
                cal.CalibrationPeaksList[2].TopPeak40Value >= cal.CalibrationPeaksList[2].TopPeak20Value + (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[2].TopPeak40Value >= cal.CalibrationPeaksList[2].TopPeak20Value + (windowSizing / 2))
                winYTop2B.Label.IsVisible = false;
            winUTop1B = pY.AddCurve("Win 40 Low", x40Low,
                cal.CalibrationPeaksList[2].TopPeak60Value >= cal.CalibrationPeaksList[2].TopPeak40Value - (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[2].TopPeak60Value >= cal.CalibrationPeaksList[2].TopPeak40Value - (windowSizing / 2))
                winUTop1B.Label.IsVisible = false;
            winUTop2B = pY.AddCurve("Win 40 High", x40High,
                cal.CalibrationPeaksList[2].TopPeak60Value >= cal.CalibrationPeaksList[2].TopPeak40Value + (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[2].TopPeak60Value >= cal.CalibrationPeaksList[2].TopPeak40Value + (windowSizing / 2))
                winUTop2B.Label.IsVisible = false;
            // The 60 window for set 2 reuses winYTop1/winYTop2. The handles from the earlier
            // X-chart curves are replaced, but those curves stay drawn.
            winYTop1 = pY.AddCurve("Win 60 Low", x60Low,
                cal.CalibrationPeaksList[2].TopPeak80Value >= cal.CalibrationPeaksList[2].TopPeak60Value - (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[2].TopPeak80Value >= cal.CalibrationPeaksList[2].TopPeak60Value - (windowSizing / 2))
                winYTop1.Label.IsVisible = false;
            winYTop2 = pY.AddCurve("Win 60 High", x60High,
                cal.CalibrationPeaksList[2].TopPeak80Value >= cal.CalibrationPeaksList[2].TopPeak60Value + (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[2].TopPeak80Value >= cal.CalibrationPeaksList[2].TopPeak60Value + (windowSizing / 2))
                winYTop2.Label.IsVisible = false;

            // Set 2's 80 window, measured against TopFilteredScan[2].
            winYTop1B = pY.AddCurve("Win 80 Low", x80Low,
                (cal.CalibrationPeaksList[2].TopPeak80Value - (windowSizing / 2)) <= cal.TopFilteredScan[2].Length
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if ((cal.CalibrationPeaksList[2].TopPeak80Value - (windowSizing / 2)) <= cal.TopFilteredScan[2].Length)
                winYTop1B.Label.IsVisible = false;
            winYTop2B = pY.AddCurve("Win 80 High", x80High,
                (cal.CalibrationPeaksList[2].TopPeak80Value + (windowSizing / 2)) <= cal.TopFilteredScan[2].Length
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if ((cal.CalibrationPeaksList[2].TopPeak80Value + (windowSizing / 2)) <= cal.TopFilteredScan[2].Length)
                winYTop2B.Label.IsVisible = false;

            // Data set 3's windows go on the under-pole chart and follow the same rules as sets 1
            // and 2.
            winUTop1 = pU.AddCurve("Win 20 Low", y20Low,
                cal.CalibrationPeaksList[3].TopPeak40Value >= cal.CalibrationPeaksList[3].TopPeak20Value - (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[3].TopPeak40Value >= cal.CalibrationPeaksList[3].TopPeak20Value - (windowSizing / 2))
                winUTop1.Label.IsVisible = false;
            winUTop2 = pU.AddCurve("Win 20 High", y20High,
                cal.CalibrationPeaksList[3].TopPeak40Value >= cal.CalibrationPeaksList[3].TopPeak20Value + (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[3].TopPeak40Value >= cal.CalibrationPeaksList[3].TopPeak20Value + (windowSizing / 2))
                winUTop2.Label.IsVisible = false;
            winUTop1 = pU.AddCurve("Win 40 Low", y40Low,
                cal.CalibrationPeaksList[3].TopPeak60Value >= cal.CalibrationPeaksList[3].TopPeak40Value - (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[3].TopPeak60Value >= cal.CalibrationPeaksList[3].TopPeak40Value - (windowSizing / 2))
                winUTop1.Label.IsVisible = false;
            winUTop2 = pU.AddCurve("Win 40 High", y40High,
                cal.CalibrationPeaksList[3].TopPeak60Value >= cal.CalibrationPeaksList[3].TopPeak40Value + (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[3].TopPeak60Value >= cal.CalibrationPeaksList[3].TopPeak40Value + (windowSizing / 2))
                winUTop2.Label.IsVisible = false;
            winUTop1 = pU.AddCurve("Win 60 Low", y60Low,
                cal.CalibrationPeaksList[3].TopPeak80Value >= cal.CalibrationPeaksList[3].TopPeak60Value - (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[3].TopPeak80Value >= cal.CalibrationPeaksList[3].TopPeak60Value - (windowSizing / 2))
                winUTop1.Label.IsVisible = false;
            winUTop2 = pU.AddCurve("Win 60 High", y60High,
                cal.CalibrationPeaksList[3].TopPeak80Value >= cal.CalibrationPeaksList[3].TopPeak60Value + (windowSizing / 2)
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if (cal.CalibrationPeaksList[3].TopPeak80Value >= cal.CalibrationPeaksList[3].TopPeak60Value + (windowSizing / 2))
                winUTop2.Label.IsVisible = false;

            // These two checks compare against TopFilteredScan[3] on the underpole chart.
            winUTop1B = pU.AddCurve("Win 80 Low", y80Low,
                (cal.CalibrationPeaksList[3].TopPeak80Value - (windowSizing / 2)) <= cal.TopFilteredScan[3].Length
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if ((cal.CalibrationPeaksList[3].TopPeak80Value - (windowSizing / 2)) <= cal.TopFilteredScan[3].Length)
                winUTop1B.Label.IsVisible = false;
            winUTop2B = pU.AddCurve("Win 80 High", y80High,
                (cal.CalibrationPeaksList[3].TopPeak80Value + (windowSizing / 2)) <= cal.TopFilteredScan[3].Length
                    ? Color.LimeGreen
                    : Color.Red, SymbolType.None);
            if ((cal.CalibrationPeaksList[3].TopPeak80Value + (windowSizing / 2)) <= cal.TopFilteredScan[3].Length)
                winUTop2B.Label.IsVisible = false;

            Point miniP1;
            Point miniP2;
            Point maxiP1;
            Point maxiP2;
            Point xTop;
            Point yTop;
            GetDataSetGradient(cal, 3, out miniP1, out miniP2, out maxiP1, out maxiP2, out xTop, out yTop);

            // Horizontal line at 30% of set 3's top 80% value, across the width of top row 3.
            // Example: an 80% value of 200 puts the line at 60.
            var minimumLine30Data = new PointPairList {
                {0, cal.CalibrationPeaksList[3].TopPeak80Value*0.3f},
                {cal.GraphValuesTop[3].Length, cal.CalibrationPeaksList[3].TopPeak80Value*0.3f}
            };

            LineItem u30;

            // The 30% line is green only when both the 40% and the 60% peaks reach it. With the
            // line at 60, values of 70 and 65 pass, while a 40% value of 55 would turn it red.
            if ((cal.CalibrationPeaksList[3].TopPeak40Value >= cal.CalibrationPeaksList[3].TopPeak80Value*0.3f) &&
                (cal.CalibrationPeaksList[3].TopPeak60Value >= cal.CalibrationPeaksList[3].TopPeak80Value*0.3f))
                u30 = pU.AddCurve("U 30%", minimumLine30Data, Color.LimeGreen, SymbolType.None);
            else
                u30 = pU.AddCurve("U 30%", minimumLine30Data, Color.Red, SymbolType.None);

            // The raw top rows are added after all reference lines. Each chart shows one row: row
            // 1 on X, row 2 on Y and row 3 on the under-pole chart. Legend text comes from the
            // project's string resources.
            var x20UDash = pX.AddCurve(Resources.PnlCalibrate_DrawGraph_X_Top_Row, p1Data, Color.DarkSeaGreen, SymbolType.None);
            var y20UDash = pY.AddCurve(Resources.PnlCalibrate_DrawGraph_Y_Top_Row, p2Data, Color.Green, SymbolType.None);
            var u20UDash = pU.AddCurve(Resources.PnlCalibrate_DrawGraph_U_Top_Row, p3Data, Color.Orange, SymbolType.None);

            // Set 1's top peak polyline is always drawn on the X chart. The Y and under-pole
            // polylines depend on the validity flags.
            var u20XDash = pX.AddCurve(Resources.PnlCalibrate_DrawGraph_X_Top_Peaks, u20D, Color.LightSeaGreen, SymbolType.None);
            // The unattached "temp" LineItem keeps the variable non-null, so the width setting
            // below can be guarded by the same flag without a null check. It is replaced only when
            // the real curve is added.
            var y20Ydash = new LineItem("temp");
            if (xCorrectD)
                y20Ydash = pY.AddCurve(Resources.PnlCalibrate_DrawGraph_Y_Top_Peaks, x20D, Color.Green, SymbolType.None);
            var x20Ydash = new LineItem("temp");
            if (xNo2D) x20Ydash = pU.AddCurve(Resources.PnlCalibrate_DrawGraph_U_Top_Peaks, xNo2DData, Color.Orange, SymbolType.None);

            // Bottom rows 1 and 2, already realigned, are drawn on the X and Y charts. The
            // under-pole chart gets no bottom row.
            var u20Xdash = pX.AddCurve(Resources.PnlCalibrate_DrawGraph_X_Bottom_Row, p1DataBottom, Color.LightSeaGreen, SymbolType.None);
            var y20YDash = pY.AddCurve(Resources.PnlCalibrate_DrawGraph_Y_Bottom_Row, p2DataBottom, Color.Tomato, SymbolType.None);

            // Set 1's bottom peak polyline is always added. Set 2's is added only when its bottom
            // peaks are valid.
            var u20XdaDash = pX.AddCurve(Resources.PnlCalibrate_DrawGraph_X_Bottom_Peaks, u20DBottom, Color.Blue, SymbolType.None);
            var y20YdaDash = new LineItem("temp");
            if (xCorrectDBottom)
                y20YdaDash = pY.AddCurve(Resources.PnlCalibrate_DrawGraph_Y_Bottom_Peaks, x20DBottom, Color.Tomato, SymbolType.None);

            x20UDash.Line.Width = 1;
            y20UDash.Line.Width = 1;
            u20UDash.Line.Width = 1;


            // Each width change on a placeholder is guarded by the same flag that added the real
            // curve. Changing that guard independently would style a curve that is not on any
            // chart.
            u20XDash.Line.Width = 2;
            if (xCorrectD)
                y20Ydash.Line.Width = 2;
            if (xNo2D)
                x20Ydash.Line.Width = 2;

            // The Y chart's bottom row is always added, but its width is set here only when set
            // 2's bottom peaks are valid; otherwise it keeps the LineItem default.
            u20Xdash.Line.Width = 1;
            if (xCorrectDBottom)
                y20YDash.Line.Width = 1;

            // Set 1's bottom peak polyline is always present, so its width is set without a check.
            u20XdaDash.Line.Width = 2;
            // y20YdaDash is still the unadded placeholder when set 2's bottom check failed.
            // Its width is only set when the curve was added.
            if (xCorrectDBottom)
                y20YdaDash.Line.Width = 2;


            // The gradient, 80% band and 30% lines are thickened. These handles were each assigned
            // exactly once, so every line added above is covered. The window lines are not
            // thickened here.
            curveY1.Line.Width = 5;

            curveY2.Line.Width = 5;

            curveX1.Line.Width = 5;

            curveX2.Line.Width = 5;

            u30.Line.Width = 5;

            u80U.Line.Width = 5;

            u80L.Line.Width = 5;

            x80U.Line.Width = 5;

            x80L.Line.Width = 5;

            y80U.Line.Width = 5;

            y80L.Line.Width = 5;

            // The horizontal range ends at the length of top row 0, which is the same count used
            // to build xAxis. All three charts therefore show the same sample range.
            graphYAxis.GraphPane.XAxis.Scale.Max = cal.GraphValuesTop[0].Length;
            // A vertical maximum of 256 matches the top of the window lines, so they span the full
            // plot height.
            graphYAxis.GraphPane.YAxis.Scale.Max = 256;

            graphXAxis.GraphPane.XAxis.Scale.Max = cal.GraphValuesTop[0].Length;
            graphXAxis.GraphPane.YAxis.Scale.Max = 256;

            graphUnderpole.GraphPane.XAxis.Scale.Max = cal.GraphValuesTop[0].Length;
            graphUnderpole.GraphPane.YAxis.Scale.Max = 256;

            // Zoom is turned off so a user cannot rescale away from the fixed 0 to 256 band the
            // pass/fail lines are drawn against.
            graphYAxis.IsEnableZoom = false;
            graphXAxis.IsEnableZoom = false;
            graphUnderpole.IsEnableZoom = false;

            // Invalidate marks each control dirty and Refresh forces an immediate repaint, so the
            // new curves appear before this method returns rather than on a later paint message.
            graphYAxis.Invalidate();
            graphYAxis.Refresh();
            graphXAxis.Invalidate();
            graphXAxis.Refresh();
            graphUnderpole.Invalidate();
            graphUnderpole.Refresh();
        }

        #endregion
    }
}
