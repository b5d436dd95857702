/*
 * Drives report generation for one inspection and its asset. GenerateReport clears the image cache
 * and shows the report wizard, which is given this renderer. If the wizard finishes with a
 * document, it opens that document in a report view. BuildReport runs on a worker thread: it
 * builds the data context and header, loads the named template, runs a region mail merge and then
 * removes page-break paragraphs that end on a page of their own. Progress and errors are published
 * as progress message events, and each run ends with '!!'. The class also reads gradient settings
 * and computes scan bounds from the LayoutRenderers map.
 */
using Aspose.Words;
using Aspose.Words.Layout;
using Aspose.Words.Reporting;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Reporting.Model;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.CoreModules.ViewModels.Documents;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.Data.EF;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZENRITIX.CoreModules.Reporting
{
    public class NewReportRenderer
    {
        private Inspection inspection = null;
        private Location asset = null;

        /// <summary>
        /// Keyed by layout id. This class only reads it, in GetScanBounds, so entries must be added
        /// through LayoutRenderers before that call.
        /// </summary>
        private Dictionary<int, LayoutHomeViewModel> layoutRenderers = new Dictionary<int, LayoutHomeViewModel>();
        public Dictionary<int, LayoutHomeViewModel> LayoutRenderers
        {
            get { return layoutRenderers; }
        }

        public NewReportRenderer(ZENRITIX.Data.EF.Inspection inspection, ZENRITIX.Data.EF.Location asset)
        {
            this.inspection = inspection;
            this.asset = asset;
        }

        public void GenerateReport()
        {
            ReportImageCache.Clear();
            MouseUtils.SetBusyState();
            GenerateReportWizardDialogViewModel view_model = new GenerateReportWizardDialogViewModel(this, asset, inspection);
            ServiceManager.GetService<IWindowManagerService>().ShowWizard("Generate Report", @"\Views\Images\Toolbar\folder_go.png", view_model);

            // The result is read right after ShowWizard returns. A report view opens only when the
            // wizard reports completion and holds a document.
            if (view_model.ReportGenerationComplete && view_model.GeneratedReport != null)
            {
                var view_model2 = new ReportHomeViewModel(inspection);
                view_model2.ReportDocument = view_model.GeneratedReport;
                ServiceManager.GetService<IWindowManagerService>().AddDocument(view_model2);
            }
        }

        public async Task<Document> BuildReport(Dictionary<int, List<SelectedReportItemState>> selectedItems, String templateName)
        {
            // Captured by the worker lambda and read after the await. It stays null if any step
            // throws.
            var document = (Document)null;
            await Task.Run(() =>
            {
                String startLogMessage = String.Format("Report generation started @ {0}", DateTime.Now.ToString());
                this.WriteProgress(startLogMessage, ProgressMessageType.Information);

                try
                {
                    var reportContext = BuildReportContext(selectedItems);
                    var reportHeader = BuildReportHeader(reportContext);
                    document = BuildReportTemplate(templateName);

                    this.WriteProgress("Running merge");

                    // The merge runs before layout is built, because both the field values and the
                    // inserted images change where pages break.
                    document.MailMerge.ExecuteWithRegions(new ReportDataSource(reportHeader, reportContext));
                    document.UpdateFields();
                    // LayoutCollector needs a current page layout, so layout is built here before
                    // the blank-page pass.
                    document.UpdatePageLayout();

                    var collector = new LayoutCollector(document);
                    this.RemoveBlankPages(document, collector);

                    // Removing paragraphs moves content between pages, so layout and fields such
                    // as page numbers are refreshed again.
                    document.UpdatePageLayout();
                    document.UpdateFields();

                    String stopLogMessage = String.Format("Report generation completed @ {0}", DateTime.Now.ToString());
                    this.WriteProgress(stopLogMessage, ProgressMessageType.Information);
                    this.WriteProgress("!!");
                }
                catch (Exception e)
                {
                    this.WriteProgress("An error ocurred during report generation", ProgressMessageType.Error);
                    this.WriteProgress(e.Message, ProgressMessageType.Error);
                    this.WriteProgress("!!");
                    document = null;
                }
            });

            return document;
        }

        /// <summary>
        /// Walks the node tree depth first. Each child list is copied first, so a paragraph can be
        /// removed while its siblings are still being visited. All page indexes come from the one
        /// collector built before the pass and are not recomputed after a removal.
        /// </summary>
        private void RemoveBlankPages(Node node, LayoutCollector layoutCollector)
        {
            Node parent = node;
            if (parent is CompositeNode)
            {
                foreach (Node child in (parent as CompositeNode).ChildNodes.Cast<Node>().ToList())
                {
                    this.RemoveBlankPages(child, layoutCollector);
                }
            }
            if (parent is Aspose.Words.Paragraph)
            {
                Paragraph paragraph = parent as Paragraph;
                // Only paragraphs whose text holds a page break character are checked.
                if (paragraph.GetText().Contains(ControlChar.PageBreak))
                {
                    int endPageIndex = layoutCollector.GetEndPageIndex(paragraph);
                    Node node2 = paragraph.PreviousSibling;
                    Node node3 = paragraph.NextSibling;
                    int pageBreakParagraphIndex = (node2 == null) ? -1 : layoutCollector.GetEndPageIndex(node2);
                    int pageBreakParagraphIndex2 = (node3 == null) ? -1 : layoutCollector.GetEndPageIndex(node3);
                    // The paragraph is removed when its end page differs from the end pages of
                    // both neighbours, and a missing neighbour counts as -1. Example: a paragraph
                    // ending on page 5, between neighbours ending on pages 4 and 6, is removed. If
                    // either neighbour also ends on page 5, it is kept.
                    if ((endPageIndex != pageBreakParagraphIndex) && (endPageIndex != pageBreakParagraphIndex2))
                    {
                        node.Remove();
                    }
                }
            }
        }

        private ReportHeader BuildReportHeader(ReportContext reportContext)
        {
            var reportHeader = new ReportHeader();
            reportHeader.AssetName = reportContext.Inspection.Asset.Name;
            reportHeader.InspectionName = reportContext.Inspection.Name;
            return reportHeader;
        }

        private Document BuildReportTemplate(String templateName)
        {
            this.WriteProgress(String.Format("Building template '{0}'", templateName));
            var document = new Document(Path.Combine(ServiceManager.GetService<IFileManagerService>().ReportTemplatesPath, templateName));
            // A new handler for each template, so its DocumentBuilder is bound to this document
            // and not to an earlier one.
            document.MailMerge.FieldMergingCallback = new ImageMergeHandler();
            // Besides MERGEFIELD fields, the merge also fills some other field types and {{name}}
            // tags.
            document.MailMerge.UseNonMergeFields = true;
            // Regions that receive no data are dropped from the output, so they do not appear
            // empty.
            document.MailMerge.CleanupOptions = MailMergeCleanupOptions.RemoveUnusedRegions;
            return document;
        }

        private void WriteProgress(String message)
        {
            this.WriteProgress(message, ProgressMessageType.Information);
        }

        private void WriteProgress(String message, ProgressMessageType progressMessageType)
        {
            // Publishes through the event aggregator. When called from BuildReport, this runs on
            // the worker thread.
            ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>().Publish(new ProgressMessageEventArgs(message, progressMessageType));
        }

        private ReportContext BuildReportContext(Dictionary<int, List<SelectedReportItemState>> selectedItems)
        {
            this.WriteProgress("Building report context");
            return ReportContextBuilder.BuildContext(selectedItems, this.inspection, this.asset);
        }

        public ZENRITIX.Core.Controls.GradientData GetLayoutGradientData(int layoutID, String layer)
        {
            ZENRITIX.Core.Controls.GradientData gradient = null;

            using (var controller = new ZENRITIX.Data.Controllers.ConfigurationController())
            {
                // The setting key includes the layer name and is scoped to this layout id and the
                // Layout object type.
                var xml = controller.GetGlobalSettingValueOrDefault<String>(String.Format("Layout Gradient Layer {0}", layer), layoutID, (int)ZENRITIX.Data.Model.ObjectType.Layout, null);
                // An empty or whitespace setting falls back to the default gradient, so this
                // method returns a gradient for any layout that has no saved setting.
                if (!String.IsNullOrWhiteSpace(xml))
                {
                    gradient = ZENRITIX.Core.Controls.GradientData.FromXml(xml);
                }
                else
                {
                    gradient = ZENRITIX.Core.Controls.GradientData.FromDefault();
                }
            }

            return gradient;
        }

        public ZENRITIX.Core.Controls.GradientData GetScanLayoutGradientData(int scanId, String layer)
        {
            ZENRITIX.Core.Controls.GradientData gradient = null;

            using (var controller = new ZENRITIX.Data.Controllers.ConfigurationController())
            {
                // Same lookup as for layouts, but scoped to the scan id and the Scan object type.
                var xml = controller.GetGlobalSettingValueOrDefault<String>(String.Format("Scan Gradient Layer {0}", layer), scanId, (int)ZENRITIX.Data.Model.ObjectType.Scan, null);
                if (!String.IsNullOrWhiteSpace(xml))
                {
                    gradient = ZENRITIX.Core.Controls.GradientData.FromXml(xml);
                }
                else
                {
                    gradient = ZENRITIX.Core.Controls.GradientData.FromDefault();
                }
            }

            return gradient;
        }

        public Rect GetScanBounds(int layoutId)
        {
            // The Dictionary indexer throws KeyNotFoundException if the layout id has not been
            // added to the map.
            var scan_manager = this.layoutRenderers[layoutId].LayoutManager.Renderer.ScanManager;
            var min_x = Double.MaxValue; var min_y = Double.MaxValue;
            var max_x = Double.MinValue; var max_y = Double.MinValue;

            // Builds the union of every scan's world bounds from running minimums and maximums.
            foreach (var scan_layout_info in scan_manager.ListScans())
            {
                var rect = scan_layout_info.WorldBounds;
                var l = rect.Left;
                var r = rect.Right;
                var t = rect.Top;
                var b = rect.Bottom;
                if (l < min_x) min_x = l;
                if (r > max_x) max_x = r;
                if (t < min_y) min_y = t;
                if (b > max_y) max_y = b;
            }
            
            // The top edge is moved up by one unit. Example: scans bounded by (0,0)-(10,5) and
            // (5,2)-(20,8) give the rectangle (0,-1)-(20,8).
            return new Rect(new Point(min_x, min_y - 1), new Point(max_x, max_y));
        }

        public MemoryStream RenderAreaToStream(Rect area, ZENRITIX.Core.Controls.GradientData gradient, int layoutId, ZENRITIX.Data.EF.ScanLayer layer, int imageWidth, int imageHeight)
        {
            return null;
        }

        public MemoryStream RenderAreaToStreamWireframe(Rect area, ZENRITIX.Core.Controls.GradientData gradient, int layoutId, ZENRITIX.Data.EF.ScanLayer layer, int imageWidth, int imageHeight)
        {
            return null;
        }

        public MemoryStream RenderScanToStream(ZENRITIX.Core.Controls.GradientData gradient, int layoutId, int scanId, ZENRITIX.Data.EF.ScanLayer layer, int imageWidth, int imageHeight)
        {
            return null;
        }
    } // END CLASS
}
