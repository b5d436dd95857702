// Replacement for Aspose.Words (not to be used: paid): a .docx document over DocumentFormat.OpenXml,
// its builder (images at merge fields) and a page walk. OpenXml does not lay pages out: page count,
// PDF, page images and printing go through LibreOffice headless (soffice) and pdftoppm where they are
// installed, else they say they cannot.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Unknown = 0,
        Docx = 20,
        Pdf = 40,
    }

    public class LoadOptions
    {
        public string BaseUri { get; set; }
    }

    /// <summary>The replacement needs no licence: setting one changes nothing.</summary>
    public class License
    {
        public void SetLicense(string licenseName)
        {
        }
    }

    public class Document : CompositeNode
    {
        private readonly MemoryStream package = new MemoryStream();
        private WordprocessingDocument word;
        private string layoutPdf;

        public Document(string fileName) : this(File.ReadAllBytes(fileName))
        {
        }

        public Document(Stream stream) : this(stream, null)
        {
        }

        /// <summary>Loads a .docx; any other content (the callers hand in HTML) is embedded as an HTML part that Word and LibreOffice import when they open the document.</summary>
        public Document(Stream stream, LoadOptions loadOptions) : this(ReadAll(stream))
        {
        }

        private Document(byte[] content) : base(null, null)
        {
            if (content.Length > 1 && content[0] == 'P' && content[1] == 'K')
            {
                package.Write(content, 0, content.Length);
                package.Position = 0;
                word = WordprocessingDocument.Open(package, true);
            }
            else
            {
                word = WordprocessingDocument.Create(package, WordprocessingDocumentType.Document);
                var main = word.AddMainDocumentPart();
                var chunk = main.AddAlternativeFormatImportPart(AlternativeFormatImportPartType.Html, "htmlChunk");
                using (var stream = new MemoryStream(content)) chunk.FeedData(stream);
                main.Document = new W.Document(new W.Body(new W.AltChunk { Id = "htmlChunk" }));
            }
            mailMerge = new Reporting.MailMerge(this);
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        internal override OpenXmlElement Element { get { return Body; } }

        internal W.Body Body { get { return word.MainDocumentPart.Document.Body; } }

        internal MainDocumentPart MainPart { get { return word.MainDocumentPart; } }

        private readonly Reporting.MailMerge mailMerge;

        public Reporting.MailMerge MailMerge { get { return mailMerge; } }

        /// <summary>Asks the program that opens the document to update its fields (w:updateFields).</summary>
        public void UpdateFields()
        {
            var settingsPart = MainPart.DocumentSettingsPart ?? MainPart.AddNewPart<DocumentSettingsPart>();
            if (settingsPart.Settings == null) settingsPart.Settings = new W.Settings();
            if (settingsPart.Settings.GetFirstChild<W.UpdateFieldsOnOpen>() == null)
                settingsPart.Settings.AppendChild(new W.UpdateFieldsOnOpen { Val = true });
        }

        /// <summary>Drops the page layout made so far; it is made again (by LibreOffice) when pages are asked for.</summary>
        public void UpdatePageLayout()
        {
            if (layoutPdf != null && File.Exists(layoutPdf)) File.Delete(layoutPdf);
            layoutPdf = null;
        }

        public void Save(string fileName)
        {
            Save(fileName, Path.GetExtension(fileName).Equals(".pdf", StringComparison.OrdinalIgnoreCase) ? SaveFormat.Pdf : SaveFormat.Docx);
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            using (var stream = File.Create(fileName)) Save(stream, saveFormat);
        }

        public void Save(Stream stream, SaveFormat saveFormat)
        {
            if (saveFormat == SaveFormat.Pdf)
            {
                using (var pdf = File.OpenRead(GetLayoutPdf())) pdf.CopyTo(stream);
                return;
            }
            var bytes = ToDocx();
            stream.Write(bytes, 0, bytes.Length);
        }

        private byte[] ToDocx()
        {
            word.Save();
            using (var copy = new MemoryStream())
            {
                using (var clone = word.Clone(copy)) { }
                return copy.ToArray();
            }
        }

        /// <summary>Number of pages, as LibreOffice lays the document out.</summary>
        public int PageCount
        {
            get
            {
                var text = Encoding.ASCII.GetString(File.ReadAllBytes(GetLayoutPdf()));
                return System.Text.RegularExpressions.Regex.Matches(text, @"/Type\s*/Page[^s]").Count;
            }
        }

        public Rendering.PageInfo GetPageInfo(int pageIndex)
        {
            return new Rendering.PageInfo(RenderPage(pageIndex, 72));
        }

        /// <summary>Draws a page (0-based) rendered by pdftoppm at the given scale.</summary>
        public System.Drawing.SizeF RenderToScale(int pageIndex, System.Drawing.Graphics graphics, float x, float y, float scale)
        {
            using (var image = System.Drawing.Image.FromFile(RenderPage(pageIndex, 72 * scale * graphics.DpiX / 72f)))
            {
                graphics.DrawImage(image, x, y, image.Width, image.Height);
                return new System.Drawing.SizeF(image.Width, image.Height);
            }
        }

        public void Print(System.Drawing.Printing.PrinterSettings printerSettings)
        {
            throw new NotSupportedException("The document replacement cannot print: save the document as .docx or .pdf and print that.");
        }

        private string RenderPage(int pageIndex, float dpi)
        {
            var prefix = Path.Combine(Path.GetTempPath(), "report_page_" + Guid.NewGuid().ToString("N"));
            Run("pdftoppm", string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "-png -r {0} -f {1} -l {1} -singlefile \"{2}\" \"{3}\"", dpi, pageIndex + 1, GetLayoutPdf(), prefix));
            return prefix + ".png";
        }

        /// <summary>Converts the document to PDF through LibreOffice headless, once per layout.</summary>
        private string GetLayoutPdf()
        {
            if (layoutPdf != null && File.Exists(layoutPdf)) return layoutPdf;
            var folder = Path.Combine(Path.GetTempPath(), "report_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var docx = Path.Combine(folder, "report.docx");
            File.WriteAllBytes(docx, ToDocx());
            Run("soffice", "--headless --convert-to pdf --outdir \"" + folder + "\" \"" + docx + "\"");
            layoutPdf = Path.Combine(folder, "report.pdf");
            if (!File.Exists(layoutPdf))
                throw new NotSupportedException("LibreOffice did not convert the document to PDF.");
            return layoutPdf;
        }

        private static void Run(string program, string arguments)
        {
            try
            {
                using (var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, CreateNoWindow = true }))
                {
                    process.WaitForExit();
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                throw new NotSupportedException("Page layout needs '" + program + "' (LibreOffice headless, poppler-utils), which is not installed.", ex);
            }
        }
    }

    public class DocumentBuilder
    {
        private readonly Document document;
        private OpenXmlElement cursor;

        public DocumentBuilder(Document document)
        {
            this.document = document;
        }

        public Document Document { get { return document; } }

        public Node CurrentNode { get { return Node.Wrap(document, cursor); } }

        public Paragraph CurrentParagraph
        {
            get
            {
                var paragraph = cursor as W.Paragraph ?? cursor?.Ancestors<W.Paragraph>().FirstOrDefault()
                    ?? document.Body.Elements<W.Paragraph>().LastOrDefault();
                return (Paragraph)Node.Wrap(document, paragraph);
            }
        }

        /// <summary>Moves to the merge field of that name (the one being merged, else the first in the document) and removes it; returns false when there is none.</summary>
        public bool MoveToMergeField(string fieldName)
        {
            var field = document.MailMerge.FindField(fieldName);
            if (field == null) return false;
            var marker = new W.Run();
            field.InsertBeforeSelf(marker);
            field.Remove();
            cursor = marker;
            return true;
        }

        /// <summary>Inserts the image inline at the cursor, sized in points (a size of 0 or less follows the image's aspect from the other side).</summary>
        public void InsertImage(System.Drawing.Image image, double width, double height)
        {
            if (width <= 0 && height <= 0) { width = image.Width * 72.0 / image.HorizontalResolution; height = image.Height * 72.0 / image.VerticalResolution; }
            else if (width <= 0) width = height * image.Width / image.Height;
            else if (height <= 0) height = width * image.Height / image.Width;

            var main = document.MainPart;
            var part = main.AddImagePart(ImagePartType.Png);
            using (var png = new MemoryStream())
            {
                image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                png.Position = 0;
                part.FeedData(png);
            }
            var relationshipId = main.GetIdOfPart(part);
            long cx = (long)(width * 12700), cy = (long)(height * 12700);
            uint id = (uint)(main.ImageParts.Count() + 1000);

            var drawing = new W.Drawing(
                new DW.Inline(
                    new DW.Extent { Cx = cx, Cy = cy },
                    new DW.DocProperties { Id = id, Name = "Picture " + id },
                    new A.Graphic(new A.GraphicData(
                        new PIC.Picture(
                            new PIC.NonVisualPictureProperties(
                                new PIC.NonVisualDrawingProperties { Id = 0U, Name = "image.png" },
                                new PIC.NonVisualPictureDrawingProperties()),
                            new PIC.BlipFill(new A.Blip { Embed = relationshipId }, new A.Stretch(new A.FillRectangle())),
                            new PIC.ShapeProperties(
                                new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = cx, Cy = cy }),
                                new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                    { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
                { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U });

            var run = new W.Run(drawing);
            if (cursor == null)
            {
                var paragraph = new W.Paragraph(run);
                document.Body.AppendChild(paragraph);
            }
            else if (cursor is W.Paragraph)
                cursor.AppendChild(run);
            else
                cursor.InsertAfterSelf(run);
            cursor = run;
        }
    }
}

namespace Aspose.Words.Rendering
{
    public class PageInfo
    {
        private readonly System.Drawing.Size sizeAt72Dpi;

        internal PageInfo(string pageImage)
        {
            using (var image = System.Drawing.Image.FromFile(pageImage)) sizeAt72Dpi = image.Size;
        }

        public System.Drawing.Size GetSizeInPixels(float scale, float dpi)
        {
            return new System.Drawing.Size((int)Math.Round(sizeAt72Dpi.Width * scale * dpi / 72f), (int)Math.Round(sizeAt72Dpi.Height * scale * dpi / 72f));
        }
    }
}

namespace Aspose.Words.Layout
{
    /// <summary>
    /// Page numbers of nodes without a layout engine: a node ends on the page after every explicit page
    /// break (w:br type="page", a paragraph's page-break-before) met up to its end in document order.
    /// </summary>
    public class LayoutCollector
    {
        private readonly Document document;

        public LayoutCollector(Document document)
        {
            this.document = document;
        }

        public int GetEndPageIndex(Node node)
        {
            int page = 1;
            foreach (var element in document.Body.Descendants())
            {
                if (IsPageBreak(element)) page++;
                if (ReferenceEquals(element, node.Element))
                {
                    page += node.Element.Descendants().Count(IsPageBreak);
                    return page;
                }
            }
            return page;
        }

        private static bool IsPageBreak(OpenXmlElement element)
        {
            var br = element as W.Break;
            if (br != null) return br.Type != null && br.Type.Value == W.BreakValues.Page;
            var before = element as W.PageBreakBefore;
            return before != null && (before.Val == null || before.Val.Value);
        }
    }
}
