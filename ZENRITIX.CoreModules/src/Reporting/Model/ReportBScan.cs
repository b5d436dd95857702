/*
 * Prepares one B-scan for a report. When a render context exists, the constructor renders the
 * B-scan image and two rulers, and it always loads the first note attached to the B-scan. The
 * horizontal ruler spans the length of the scan line and the vertical ruler spans the scan's time,
 * labelled "ms". Image requests only return the streams rendered at construction.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Framework;
using SharpDX;
using Milabex.Core;
using Milabex.DSP.UT;
using Application = System.Windows.Application;
using View = ZENRITIX.Data.EF.View;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportBScan : BaseDataSource, IImageProvider
    {
        private const int REPORT_RULER_LENGTH = 800;
        private const int REPORT_RULER_WIDTH = 30;

        private BScanInfo bscanInfo;

        internal View View { get; private set; }
        internal ReportLayout Layout { get; private set; }
        internal Data.EF.BScan BScan { get; private set; }

        public MemoryStream BScanImage { get; private set; }
        public MemoryStream VerticalScaleImage { get; private set; }
        public MemoryStream HorizontalScaleImage { get; private set; }

        public ReportBScan(View view, ReportLayout reportLayout, Data.EF.BScan bscan)
            : base("BScan", bscan.Id, Data.Model.ObjectType.BScan)
        {
            View = view;
            Layout = reportLayout;
            BScan = bscan;

            if (Layout.RenderContext != null)
            {
                GenerateImages();
            }

            LoadNotes();
        }

        /// <summary>
        /// Only the first note returned is used; when there are no notes, Notes stays null.
        /// </summary>
        private void LoadNotes()
        {
            using (NoteController nc = new NoteController())
            {
                var notes = nc.ListNotes(BScan.Id, Data.Model.ObjectType.BScan);

                if (notes.Count > 0)
                {
                    Notes = notes[0].Body;
                }
            }
        }

        private void GenerateImages()
        {
            Layout.RenderContext.SetView(View);

            // Runs synchronously on the UI thread, so bscanInfo and the streams are set before the
            // constructor continues.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                BScanImage = Layout.RenderContext.RenderBScanToStream(View, BScan, out bscanInfo);

                Vector2 start = new Vector2((float)BScan.StartX, (float)BScan.StartY);
                // The length is the straight-line distance from start to end: from (0, 0) to (30,
                // 40) it is 50 mm. It is then converted to the small unit and multiplied by 1000
                // to give the ruler width.
                float length = (new Vector2((float)BScan.EndX, (float)BScan.EndY) - start).Length();
                double w = Layout.MeasurementUnit.ToSmallUnitFromMM(length, 0);
                // The ruler height is the scan's Time multiplied by 1000.
                var rulerBounds = new System.Windows.Rect(0, 0, w * 1000, bscanInfo.Time * 1000);

                var measureVbU = new MeasurementUnit() { SmallUnitMultiplier = 1, SmallUnitName = "ms" };

                // The horizontal ruler is drawn with the metric unit but labelled with the
                // layout's small unit name.
                HorizontalScaleImage = Layout.RenderContext.RenderRulerToStream(rulerBounds, new System.Windows.Size(REPORT_RULER_LENGTH, REPORT_RULER_WIDTH), Orientation.Horizontal, MeasurementUnit.Metric, Layout.MeasurementUnit.SmallUnitName, false, false);
                VerticalScaleImage = Layout.RenderContext.RenderRulerToStream(rulerBounds, new System.Windows.Size(REPORT_RULER_WIDTH, REPORT_RULER_LENGTH / 2), Orientation.Vertical, measureVbU, null, true, true);
            }));
        }

        /// <summary>
        /// Ignores size and returns the pre-rendered streams. AssociatedImage maps to BScanImage,
        /// and any other name gives null.
        /// </summary>
        public MemoryStream GenerateImage(string imageName, System.Windows.Size size)
        {
            MemoryStream ms = null;

            Vector2 start = new Vector2((float)BScan.StartX, (float)BScan.StartY);
            float length = (new Vector2((float)BScan.EndX, (float)BScan.EndY) - start).Length();
            double w = Layout.MeasurementUnit.ToSmallUnitFromMM(length, 0);
            var rulerBounds = new System.Windows.Rect(0, 0, w * 1000, bscanInfo.Time * 1000);

            var measureVbU = new MeasurementUnit();
            measureVbU.SmallUnitMultiplier = 1;
            measureVbU.SmallUnitName = "ms";

            switch (imageName)
            {
                case "HorizontalScaleImage":
                    {
                        return HorizontalScaleImage;
                    }
                case "VerticalScaleImage":
                    {
                        return VerticalScaleImage;
                    }
                case "BScanImage":
                case "AssociatedImage": // Deprecated naming.
                    return BScanImage;
            }

            return ms;
        }

        [System.Obsolete("AssociatedImage is deprectated. Use BScanImage instead")]
        public MemoryStream AssociatedImage { get { return BScanImage; } }

        /// <summary>
        /// Always empty, so BScanName is always empty too.
        /// </summary>
        public string Name { get { return ""; } }

        public string BScanName { get { return Name; } }

        public string Notes { get; private set; }
    }
}
