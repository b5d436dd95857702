using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Aspose.Words;
using Aspose.Words.Reporting;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using ZENRITIX.CoreModules.Reporting;
using ZENRITIX.CoreModules.Reporting.Model;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.Tests;
using Xunit;

namespace ZENRITIX.CoreModules.Tests
{
    /// <summary>
    /// Report generation as NewReportRenderer runs it: the context built for an inspection, a template
    /// opened with ImageMergeHandler and the clean-up options BuildReportTemplate sets, merged with regions.
    /// Layout, plate and scan images are rendered on the GPU: a table of picture items stands for them,
    /// merged first (without clean-up, which would drop the regions the root fills).
    /// </summary>
    public class ReportMergeTests : IDisposable
    {
        readonly TestDatabase database = new TestDatabase();

        public void Dispose() => database.Dispose();

        /// <summary>An item of a report table with an image, as the plate and scan items give theirs.</summary>
        public class PictureItem : IImageProvider
        {
            public string Caption { get; set; }

            public MemoryStream GenerateImage(string name, System.Windows.Size size)
            {
                var stream = new MemoryStream();
                using (var bitmap = new Bitmap((int)size.Width, (int)size.Height))
                    bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                return stream;
            }
        }

        ReportContext BuildContext(out Inspection inspection, params string[] inspectionTag)
        {
            Location asset;
            using (var locations = new LocationController())
            {
                asset = new Location { Name = "Tank 7", Type = (int)ObjectType.Asset, ParentId = locations.GetRootLocation().Id };
                locations.AddLocation(asset);
            }
            using (var inspections = new InspectionController())
            {
                inspection = new Inspection { Name = "Floor survey", LocationId = asset.Id, StartDate = new DateTime(2024, 5, 1) };
                inspections.AddInspection(inspection);
            }
            if (inspectionTag.Length == 2)
                using (var tags = new TagController())
                    tags.AddTag(inspection, inspectionTag[0], inspectionTag[1], TagGroup.User, TagDataType.String);
            return ReportContextBuilder.BuildContext(new Dictionary<int, List<SelectedReportItemState>>(), inspection, asset);
        }

        static Document OpenTemplate(string path)
        {
            var document = new Document(path);
            document.MailMerge.FieldMergingCallback = new ImageMergeHandler();
            document.MailMerge.UseNonMergeFields = true;
            return document;
        }

        static W.Body SavedBody(Document document, out WordprocessingDocument word)
        {
            var output = new MemoryStream();
            document.Save(output, SaveFormat.Docx);
            output.Position = 0;
            word = WordprocessingDocument.Open(output, false);
            return word.MainDocumentPart.Document.Body;
        }

        [Fact]
        public void ShippedTemplate_MergesAnInspection()
        {
            Inspection inspection;
            var context = BuildContext(out inspection, "Operator", "J. Smith");
            var header = new ReportHeader { AssetName = context.Inspection.Asset.Name, InspectionName = context.Inspection.Name };
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "Inspection report.docx");

            var document = OpenTemplate(template);
            document.MailMerge.CleanupOptions = MailMergeCleanupOptions.RemoveUnusedRegions;
            document.MailMerge.ExecuteWithRegions(new ReportDataSource(header, context));

            WordprocessingDocument word;
            var body = SavedBody(document, out word);
            using (word)
            {
                string text = string.Concat(body.Descendants<W.Text>().Select(t => t.Text));
                Assert.Contains("Inspection report: Tank 7 - Floor survey", text);
                Assert.Contains("Inspection: Floor survey", text);
                Assert.Contains("Operator: J. Smith", text);
                Assert.Contains("Asset: Tank 7", text);
                Assert.DoesNotContain("Layout:", text);
                Assert.Empty(body.Descendants<W.SimpleField>());
            }
        }

        [Fact]
        public void InspectionReport_MergesRegionsImagesAndDropsUnusedRegions()
        {
            Inspection inspection;
            var context = BuildContext(out inspection);
            context.Headers.AddItem(new ReportHeader { AssetName = "Second header", InspectionName = inspection.Name });
            var header = new ReportHeader { AssetName = context.Inspection.Asset.Name, InspectionName = context.Inspection.Name };

            var pictures = new ItemList<PictureItem>("Pictures");
            pictures.AddItem(new PictureItem { Caption = "first" });
            pictures.AddItem(new PictureItem { Caption = "second" });

            string template = Path.Combine(database.Folder, "template.docx");
            WriteTemplate(template);

            var document = OpenTemplate(template);
            document.MailMerge.ExecuteWithRegions(pictures);
            document.MailMerge.CleanupOptions = MailMergeCleanupOptions.RemoveUnusedRegions;
            document.MailMerge.ExecuteWithRegions(new ReportDataSource(header, context));

            WordprocessingDocument word;
            var body = SavedBody(document, out word);
            using (word)
            {
                string text = string.Concat(body.Descendants<W.Text>().Select(t => t.Text));
                Assert.Contains("Asset Tank 7", text);
                Assert.Contains("Inspection Floor survey " + inspection.StartDate.Value.ToShortDateString(), text);
                Assert.Contains("Header Tank 7", text);
                Assert.Contains("Header Second header", text);
                Assert.Contains("Picture first", text);
                Assert.Contains("Picture second", text);
                Assert.DoesNotContain("Unknown", text);
                Assert.Empty(body.Descendants<W.SimpleField>());
                Assert.Equal(2, body.Descendants<W.Drawing>().Count());
                Assert.Equal(2, word.MainDocumentPart.ImageParts.Count());
            }
        }

        // A template in the form the report templates take: TableStart/TableEnd regions around merge fields,
        // images in table cells.
        static void WriteTemplate(string path)
        {
            using (var word = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                var main = word.AddMainDocumentPart();
                main.Document = new W.Document(new W.Body(
                    Paragraph(Field("TableStart:Headers"), Text("Asset "), Field("AssetName"), Field("TableEnd:Headers")),
                    Paragraph(Field("TableStart:Reports")),
                    Paragraph(Field("TableStart:Inspection"), Text("Inspection "), Field("Name"), Text(" "), Field("StartDate"), Field("TableEnd:Inspection")),
                    Paragraph(Field("TableStart:Headers"), Text("Header "), Field("AssetName"), Field("TableEnd:Headers")),
                    Paragraph(Field("TableStart:Unknown"), Text("Unknown "), Field("Name"), Field("TableEnd:Unknown")),
                    Paragraph(Field("TableEnd:Reports")),
                    new W.Table(
                        new W.TableRow(
                            new W.TableRowProperties(new W.TableRowHeight { Val = 1440 }),
                            new W.TableCell(
                                new W.TableCellProperties(new W.TableCellWidth { Width = "2880", Type = W.TableWidthUnitValues.Dxa }),
                                Paragraph(Field("TableStart:Pictures"), Text("Picture "), Field("Caption"))),
                            new W.TableCell(
                                new W.TableCellProperties(new W.TableCellWidth { Width = "2880", Type = W.TableWidthUnitValues.Dxa }),
                                Paragraph(Field("Image:PictureImage[40,30]"), Field("TableEnd:Pictures")))))));
            }
        }

        static W.Paragraph Paragraph(params OpenXmlElement[] content) => new W.Paragraph(content);

        static W.Run Text(string text) => new W.Run(new W.Text(text) { Space = SpaceProcessingModeValues.Preserve });

        static W.SimpleField Field(string name) =>
            new W.SimpleField(new W.Run(new W.Text("«" + name + "»"))) { Instruction = " MERGEFIELD " + name + " " };
    }
}
