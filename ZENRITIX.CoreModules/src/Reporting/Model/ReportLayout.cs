/*
 * Holds one layout for a report: the stored layout record, its inspection and the render context,
 * plus named item lists of views, areas, scans and plates, which start empty. Plates, views,
 * profiles and markers keep a reference to this object and read the render context, measurement
 * unit and inspection through it. Every object built on the same layout therefore shares one
 * render context.
 */
using ZENRITIX.Framework;
using ZENRITIX.Framework.Reporting;
using Milabex.Core;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportLayout : BaseDataSource
    {
        public ReportLayout(ReportInspection reportInspection, ZENRITIX.Data.EF.Layout layout, ReportRenderContext renderContext)
            : base("Layout", layout.Id, ZENRITIX.Data.Model.ObjectType.Layout)
        {
            Inspection = reportInspection;
            Layout = layout;
            RenderContext = renderContext;
        }

        #region Data Store provided Properties

        public ItemList<ReportView> Layers { get; } = new ItemList<ReportView>("Layers");

        public ItemList<ReportLayerList<ReportArea>> Areas { get; } = new ItemList<ReportLayerList<ReportArea>>("Areas");

        public ItemList<ReportLayerList<ReportScan>> Scans { get; } = new ItemList<ReportLayerList<ReportScan>>("Scans");

        public ItemList<ReportLayerList<ReportPlate>> Plates { get; } = new ItemList<ReportLayerList<ReportPlate>>("Plates");

        internal ZENRITIX.Data.EF.Layout Layout { get; private set; }

        #endregion Data Store provided Properties

        #region UI Provided Properties

        internal ReportRenderContext RenderContext { get; private set; }

        /// <summary>
        /// Set after construction. Plates read it while analysing in their constructor, and
        /// profiles read it while rendering in theirs, so it has to be set before those objects are
        /// created with a render context.
        /// </summary>
        public MeasurementUnit MeasurementUnit { get; set; }

        public ReportInspection Inspection { get; private set; }

        #endregion UI Provided Properties

        #region Reporting Model Properties

        public string Name { get { return Layout.Name; } }

        /// <summary>
        /// Returns the same list instance as Layers, under the reporting name.
        /// </summary>
        public ItemList<ReportView> Views { get { return Layers; } }

        #endregion Reporting Model Properties
    }
}
