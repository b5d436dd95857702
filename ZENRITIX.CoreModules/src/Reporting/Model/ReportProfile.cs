/*
 * Represents one stored BScan as a report profile. When the layout has a render context,
 * construction renders the profile image and its two rulers once and keeps the streams; the first
 * stored note for the BScan is loaded either way. Later requests by name return only those cached
 * streams. The profile render also fills bscanInfo, and its time value sets the vertical ruler's
 * extent.
 */
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Esent;
using ZENRITIX.Framework;
using ZENRITIX.Framework.Reporting;
using Milabex.Core;
using Milabex.DSP.UT;
using SharpDX;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportProfile : BaseDataSource, IImageProvider
    {
        /// <summary>
        /// Rulers are 800 px long and 30 px thick; the vertical ruler is drawn 200 px long instead.
        /// </summary>
        private const int REPORT_RULER_LENGTH = 800;
        private const int REPORT_RULER_WIDTH = 30;
        /// <summary>
        /// Filled by RenderProfileToStream during GenerateImages and read again by GenerateImage.
        /// </summary>
        private BScanInfo bscanInfo;

        public ReportProfile(ZENRITIX.Data.EF.View view, ReportLayout reportLayout, ZENRITIX.Data.EF.BScan bscan)
                    : base("Profile", bscan.Id, ZENRITIX.Data.Model.ObjectType.BScan)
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
        /// Uses only the first note returned; with no notes, Notes stays null. The using block
        /// disposes the controller when it ends.
        /// </summary>
        private void LoadNotes()
        {
            using (ZENRITIX.Data.Controllers.NoteController cNoteController = new ZENRITIX.Data.Controllers.NoteController())
            {
                var note = cNoteController.ListNotes(BScan.Id, ZENRITIX.Data.Model.ObjectType.BScan);
                if (note.Count > 0)
                {
                    Notes = note[0].Body;
                }
            }
        }

        #region Data Store provided Properties

        #endregion Data Store provided Properties


        #region UI Provided Properties

        internal ZENRITIX.Data.EF.View View { get; private set; }

        internal ReportLayout Layout { get; private set; }

        internal ZENRITIX.Data.EF.BScan BScan { get; private set; }

        #endregion UI Provided Properties

        #region Generated Properties

        public MemoryStream ProfileImage { get; set; }

        public MemoryStream VerticalScaleImage { get; private set; }

        public MemoryStream HorizontalScaleImage { get; private set; }

        private void GenerateImages()
        {
            Layout.RenderContext.SetView(View);
            
            // The whole render runs synchronously on the UI thread. The ruler bounds depend on
            // bscanInfo, which the profile render fills first, so the order inside the block
            // matters.
            Application.Current.Dispatcher.Invoke(
                   DispatcherPriority.Normal, (System.Action)(() =>
                   {
                       ProfileImage = Layout.RenderContext.RenderProfileToStream(View, BScan, out bscanInfo);

                       Vector2 start = new Vector2((float)BScan.StartX, (float)BScan.StartY);
                       // The profile length is the straight-line distance from start to end; for
                       // example, (0, 0) to (3, 4) gives 5.
                       float length = (new Vector2((float)BScan.EndX, (float)BScan.EndY) - start).Length();

                       double lengthReporting = Layout.MeasurementUnit.ToSmallUnitFromMM(length);
                       // Width is the converted length times 1000 and height is the info time
                       // times 1000; for example, a converted length of 5 and a time of 0.02 give
                       // a 5000 x 20 rect.
                       Rect profileBounds = new Rect(0, 0, (lengthReporting) * 1000, bscanInfo.Time * 1000.0);

                       // An ad hoc unit with multiplier 1 and "ms" as its small unit name, used
                       // only for the vertical time axis.
                       var timeMeasure = new MeasurementUnit {SmallUnitMultiplier = 1.0,SmallUnitName = "ms"};

                       // The horizontal ruler is computed with the metric unit but labelled with
                       // the layout's small unit name.
                       HorizontalScaleImage = Layout.RenderContext.RenderRulerToStream(profileBounds,  
                                                                              new Size(REPORT_RULER_LENGTH, REPORT_RULER_WIDTH),
                                                                              Orientation.Horizontal, MeasurementUnit.Metric,
                                                                              Layout.MeasurementUnit.SmallUnitName);

                       VerticalScaleImage = Layout.RenderContext.RenderRulerToStream(profileBounds,
                                                                              new Size(REPORT_RULER_WIDTH, 200),
                                                                              Orientation.Vertical, timeMeasure,
                                                                              null, true);
                   }));
        }

        /// <summary>
        /// Returns a cached stream by name and ignores size. AssociatedImage maps to ProfileImage,
        /// and an unknown name returns null. The streams are null when the layout had no render
        /// context at construction.
        /// </summary>
        public MemoryStream GenerateImage(string imageName, Size size)
        {
            MemoryStream imageStream = null;

            Vector2 start = new Vector2((float)BScan.StartX, (float)BScan.StartY);
            float length = (new Vector2((float)BScan.EndX, (float)BScan.EndY) - start).Length();
            var lengthReport = Layout.MeasurementUnit.ToSmallUnitFromMM(length);

            var minHeightRep = Layout.MeasurementUnit.ToSmallUnitFromMM(bscanInfo.MinHeight);
            var maxHeightRep = Layout.MeasurementUnit.ToSmallUnitFromMM(bscanInfo.MaxHeight);

            Rect renderBounds = new Rect(0, minHeightRep * 1000, (lengthReport) * 1000, maxHeightRep* 1000);

            switch (imageName)
            {
                case "HorizontalScaleImage":
                    return HorizontalScaleImage;

                case "VerticalScaleImage":
                    return VerticalScaleImage;

                case "ProfileImage":
                case "AssociatedImage":
                   
                    return ProfileImage;

                default:
                    break;
            }

            return imageStream;
        }

        #endregion Generated Properties

        #region Reporting Model Properties

        [Obsolete("AssociatedImage is deprectated. Use ProfileImage instead", false)]
        public MemoryStream AssociatedImage
        {
            get { return ProfileImage; }
        }

        /// <summary>
        /// Always empty, so ProfileName is empty too.
        /// </summary>
        public string Name { get { return ""; } }

        public string ProfileName { get { return Name; } }

        public string Notes { get; private set; }
        #endregion Reporting Model Properties
    }
}
