/*
 * Declares two small private holder types for the calibration panel and a set of static
 * int-to-double helpers that return their argument unchanged. CalibrationMessage ties a step
 * message to an optional picture, a flag for whether the step runs a scan, and the ReceivedScan
 * callback that gets that scan's data. ZedList groups a point list with the label and colour for
 * one ZedGraph curve.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Floormap3D.Forms;
using Floormap3D.Properties;
using MilaBex.Devices.MFL;
using ZedGraph;

namespace Floormap3D.Panels
{
    public partial class PnlCalibrate : UserControl
    {
        #region - CalibrationMessage -
        /// <summary>
        /// One calibration step; the two constructors differ only in whether a Bitmap is supplied,
        /// and the first one leaves Image null.
        /// </summary>
        private class CalibrationMessage
        {
            /// <summary>
            /// When false, the step shows its message without running a scan, so DataCall is not
            /// needed for it.
            /// </summary>
            public bool DoScan;

            public string Message;

            public ReceivedScan DataCall;

            public Bitmap Image;

            public CalibrationMessage(string msg, bool doScan, ReceivedScan call)
            {
                Message = msg;
                DoScan = doScan;
                DataCall = call;
                Image = null;
            }

            public CalibrationMessage(string msg, Bitmap bitmap, bool doScan, ReceivedScan call)
            {
                Message = msg;
                DoScan = doScan;
                DataCall = call;
                Image = bitmap;
            }
        }
        #endregion

        #region - ZedList -
        /// <summary>
        /// Plain holder for one graph series; the constructor keeps the given PointPairList as it
        /// is, without making its own copy.
        /// </summary>
        private class ZedList
        {
            public PointPairList Points;

            public string Label;

            public Color Color;

            public ZedList(string label, PointPairList points, Color color)
            {
                Points = points;
                Label = label;
                Color = color;
            }
        }
        #endregion
        #region - Conversion methods

        /// <summary>
        /// Each helper below has the same signature and widens the int to double with no scaling,
        /// so cu(5) returns 5.0.
        /// </summary>
        private static double cu(int currentValue)
        {
            return currentValue;
        }

        private static double cv(int currentValue)
        {
            return currentValue;
        }

        private static double cw(int currentValue)
        {
            return currentValue;
        }

        private static double cx(int currentValue)
        {
            return currentValue;
        }

        private static double cy(int currentValue)
        {
            return currentValue;
        }

        private static double cz(int currentValue)
        {
            return currentValue;
        }

        private static double da(int currentValue)
        {
            return currentValue;
        }

        #endregion
    }
}
