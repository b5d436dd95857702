// Replacement for Aspose.Words (not to be used: paid): mail merge with regions over DocumentFormat.OpenXml.
// Merge fields (simple or complex MERGEFIELD, and with UseNonMergeFields fields such as { TableStart:X })
// are merged from IMailMergeDataSource; TableStart:X ... TableEnd:X regions are repeated per record
// (paragraphs, or table rows when both ends lie in one table), nested regions take the record's child
// source, Image:X fields go through IFieldMergingCallback.ImageFieldMerging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words.Reporting
{
    [Flags]
    public enum MailMergeCleanupOptions
    {
        None = 0,
        RemoveEmptyParagraphs = 1,
        RemoveUnusedRegions = 2,
        RemoveUnusedFields = 4,
    }

    public interface IMailMergeDataSource
    {
        string TableName { get; }
        bool MoveNext();
        bool GetValue(string fieldName, out object fieldValue);
        IMailMergeDataSource GetChildDataSource(string tableName);
    }

    public interface IMailMergeDataSourceRoot
    {
        IMailMergeDataSource GetDataSource(string tableName);
    }

    public interface IFieldMergingCallback
    {
        void FieldMerging(FieldMergingArgs args);
        void ImageFieldMerging(ImageFieldMergingArgs args);
    }

    public abstract class FieldMergingArgsBase
    {
        public Document Document { get; internal set; }
        public string TableName { get; internal set; }
        public int RecordIndex { get; internal set; }
        public string FieldName { get; internal set; }
        public string DocumentFieldName { get; internal set; }
        public object FieldValue { get; internal set; }
    }

    public class FieldMergingArgs : FieldMergingArgsBase
    {
        public string Text { get; set; }
    }

    public class ImageFieldMergingArgs : FieldMergingArgsBase
    {
        public Stream ImageStream { get; set; }
        public System.Drawing.Image Image { get; set; }
        public string ImageFileName { get; set; }
    }

    public class MailMerge
    {
        private const string TableStart = "TableStart:";
        private const string TableEnd = "TableEnd:";
        private const string ImagePrefix = "Image:";

        private readonly Document document;
        private readonly HashSet<OpenXmlElement> leftFields = new HashSet<OpenXmlElement>();
        private W.SimpleField currentField;

        internal MailMerge(Document document)
        {
            this.document = document;
        }

        public IFieldMergingCallback FieldMergingCallback { get; set; }

        public bool UseNonMergeFields { get; set; }

        public MailMergeCleanupOptions CleanupOptions { get; set; }

        /// <summary>Merges every region of the document with the source the root gives for its name.</summary>
        public void ExecuteWithRegions(IMailMergeDataSourceRoot dataSourceRoot)
        {
            Execute(name => dataSourceRoot.GetDataSource(name));
        }

        /// <summary>Merges the regions named like the source.</summary>
        public void ExecuteWithRegions(IMailMergeDataSource dataSource)
        {
            Execute(name => string.Equals(name, dataSource.TableName, StringComparison.OrdinalIgnoreCase) ? dataSource : null);
        }

        public string[] GetFieldNames()
        {
            NormalizeFields(document.Body);
            return MergeFields(new[] { (OpenXmlElement)document.Body }).Select(f => GetFieldName(f)).ToArray();
        }

        private void Execute(Func<string, IMailMergeDataSource> sources)
        {
            NormalizeFields(document.Body);
            leftFields.Clear();
            MergeRegions(document.Body.ChildElements.ToList(), sources);
        }

        /// <summary>The field being merged when its name matches, else the first merge field of that name in the document.</summary>
        internal W.SimpleField FindField(string fieldName)
        {
            string wanted = StripPrefix(fieldName);
            if (currentField != null && currentField.Parent != null && string.Equals(StripPrefix(GetFieldName(currentField)), wanted, StringComparison.OrdinalIgnoreCase))
                return currentField;
            return MergeFields(new[] { (OpenXmlElement)document.Body })
                .FirstOrDefault(f => string.Equals(StripPrefix(GetFieldName(f)), wanted, StringComparison.OrdinalIgnoreCase));
        }

        private static string StripPrefix(string name)
        {
            return name != null && name.StartsWith(ImagePrefix, StringComparison.OrdinalIgnoreCase) ? name.Substring(ImagePrefix.Length) : name;
        }

        // Regions inside the scope (a list of sibling blocks), outermost first; each is repeated from the source for its name.
        private void MergeRegions(List<OpenXmlElement> scope, Func<string, IMailMergeDataSource> sources)
        {
            while (true)
            {
                var start = MergeFields(scope).FirstOrDefault(f => !leftFields.Contains(f) && IsPrefixed(f, TableStart));
                if (start == null) return;
                string name = GetFieldName(start).Substring(TableStart.Length);
                var end = FindRegionEnd(scope, start, name);
                if (end == null)
                {
                    leftFields.Add(start);
                    continue;
                }

                var blocks = RegionBlocks(start, end);
                var source = sources(name);
                List<OpenXmlElement> inserted;
                if (source == null)
                {
                    if ((CleanupOptions & MailMergeCleanupOptions.RemoveUnusedRegions) == 0)
                    {
                        leftFields.Add(start);
                        leftFields.Add(end);
                        continue;
                    }
                    blocks.ForEach(b => b.Remove());
                    inserted = new List<OpenXmlElement>();
                }
                else
                {
                    inserted = MergeRegion(blocks, name, source);
                }

                int index = scope.IndexOf(blocks[0]);
                if (index >= 0)
                {
                    scope.RemoveRange(index, blocks.Count);
                    scope.InsertRange(index, inserted);
                }
            }
        }

        private List<OpenXmlElement> MergeRegion(List<OpenXmlElement> blocks, string name, IMailMergeDataSource source)
        {
            var template = blocks.Select(b => b.CloneNode(true)).ToList();
            var inserted = new List<OpenXmlElement>();
            int record = 0;

            while (source.MoveNext())
            {
                var copies = template.Select(b => b.CloneNode(true)).ToList();
                foreach (var copy in copies)
                    blocks[0].InsertBeforeSelf(copy);
                var fields = MergeFields(copies).ToList();
                fields.FirstOrDefault(f => IsRegionField(f, TableStart, name))?.Remove();
                fields.LastOrDefault(f => IsRegionField(f, TableEnd, name))?.Remove();

                var scope = new List<OpenXmlElement>(copies);
                MergeRegions(scope, child => source.GetChildDataSource(child));
                MergeFields(scope, source, name, record++);
                inserted.AddRange(scope);
            }

            blocks.ForEach(b => b.Remove());
            return inserted;
        }

        private void MergeFields(List<OpenXmlElement> scope, IMailMergeDataSource source, string tableName, int record)
        {
            foreach (var field in MergeFields(scope).ToList())
            {
                if (leftFields.Contains(field)) continue;
                string name = GetFieldName(field);
                if (IsPrefixed(field, TableStart) || IsPrefixed(field, TableEnd)) continue;

                bool image = name.StartsWith(ImagePrefix, StringComparison.OrdinalIgnoreCase);
                string fieldName = StripPrefix(name);
                object value;
                if (!source.GetValue(fieldName, out value))
                {
                    if ((CleanupOptions & MailMergeCleanupOptions.RemoveUnusedFields) != 0) field.Remove();
                    else leftFields.Add(field);
                    continue;
                }

                if (image)
                    MergeImage(field, fieldName, value, tableName, record);
                else
                    MergeText(field, fieldName, value, tableName, record);
            }
        }

        private void MergeText(W.SimpleField field, string fieldName, object value, string tableName, int record)
        {
            var args = new FieldMergingArgs { Document = document, TableName = tableName, RecordIndex = record, FieldName = fieldName, DocumentFieldName = fieldName, FieldValue = value };
            FieldMergingCallback?.FieldMerging(args);
            string text = args.Text ?? Convert.ToString(args.FieldValue) ?? string.Empty;

            var format = field.Descendants<W.RunProperties>().FirstOrDefault();
            var run = new W.Run();
            if (format != null) run.AppendChild(format.CloneNode(true));
            var lines = text.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) run.AppendChild(new W.Break());
                run.AppendChild(new W.Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }
            field.InsertBeforeSelf(run);
            field.Remove();
        }

        private void MergeImage(W.SimpleField field, string fieldName, object value, string tableName, int record)
        {
            var args = new ImageFieldMergingArgs { Document = document, TableName = tableName, RecordIndex = record, FieldName = fieldName, DocumentFieldName = fieldName, FieldValue = value };
            currentField = field;
            try
            {
                FieldMergingCallback?.ImageFieldMerging(args);
                System.Drawing.Image image = args.Image;
                if (image == null && args.ImageStream != null) image = System.Drawing.Image.FromStream(args.ImageStream);
                if (image == null && args.ImageFileName != null) image = System.Drawing.Image.FromFile(args.ImageFileName);
                if (image == null && FieldMergingCallback == null && value is Stream) image = System.Drawing.Image.FromStream((Stream)value);
                if (image != null && field.Parent != null)
                {
                    var builder = new DocumentBuilder(document);
                    builder.MoveToMergeField(fieldName);
                    builder.InsertImage(image, -1, -1);
                }
            }
            finally
            {
                currentField = null;
            }
            if (field.Parent != null) field.Remove();
        }

        private W.SimpleField FindRegionEnd(List<OpenXmlElement> scope, W.SimpleField start, string name)
        {
            int depth = 0;
            foreach (var field in MergeFields(scope).SkipWhile(f => f != start))
            {
                if (IsRegionField(field, TableStart, name)) depth++;
                else if (IsRegionField(field, TableEnd, name) && --depth == 0) return field;
            }
            return null;
        }

        // The sibling blocks the region spans: table rows when both ends lie in one table, else paragraphs (or a body's blocks).
        private static List<OpenXmlElement> RegionBlocks(OpenXmlElement start, OpenXmlElement end)
        {
            var endAncestors = new HashSet<OpenXmlElement>(end.Ancestors());
            endAncestors.Add(end);
            var common = start.Ancestors().First(a => endAncestors.Contains(a));

            if (!IsContainer(common))
            {
                while (!IsContainer(common.Parent)) common = common.Parent;
                return new List<OpenXmlElement> { common };
            }

            var first = ChildContaining(common, start);
            var last = ChildContaining(common, end);
            var blocks = new List<OpenXmlElement> { first };
            for (var block = first; block != last;)
            {
                block = block.NextSibling();
                blocks.Add(block);
            }
            return blocks;
        }

        private static OpenXmlElement ChildContaining(OpenXmlElement container, OpenXmlElement element)
        {
            while (element.Parent != container) element = element.Parent;
            return element;
        }

        private static bool IsContainer(OpenXmlElement element)
        {
            return element is W.Body || element is W.TableCell || element is W.Table || element is W.SdtContentBlock;
        }

        private bool IsRegionField(W.SimpleField field, string prefix, string name)
        {
            return string.Equals(GetFieldName(field), prefix + name, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsPrefixed(W.SimpleField field, string prefix)
        {
            string name = GetFieldName(field);
            return name != null && name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        private IEnumerable<W.SimpleField> MergeFields(IEnumerable<OpenXmlElement> scope)
        {
            foreach (var block in scope)
            {
                if (block.Parent == null) continue;
                if (block is W.SimpleField && GetFieldName((W.SimpleField)block) != null) yield return (W.SimpleField)block;
                foreach (var field in block.Descendants<W.SimpleField>())
                    if (GetFieldName(field) != null) yield return field;
            }
        }

        /// <summary>The merge field's name ("Name", "TableStart:X", "Image:X"), or null when the field is no merge field.</summary>
        private string GetFieldName(W.SimpleField field)
        {
            return ParseFieldName(field.Instruction?.Value);
        }

        private string ParseFieldName(string instruction)
        {
            if (string.IsNullOrWhiteSpace(instruction)) return null;
            var code = instruction.Trim();
            int space = code.IndexOfAny(new[] { ' ', '\t' });
            string type = space < 0 ? code : code.Substring(0, space);
            if (type.Equals("MERGEFIELD", StringComparison.OrdinalIgnoreCase))
            {
                if (space < 0) return null;
                var rest = code.Substring(space).TrimStart();
                if (rest.StartsWith("\""))
                {
                    int close = rest.IndexOf('"', 1);
                    return close > 0 ? rest.Substring(1, close - 1) : rest.Substring(1);
                }
                int stop = rest.IndexOfAny(new[] { ' ', '\t' });
                return stop < 0 ? rest : rest.Substring(0, stop);
            }
            if (UseNonMergeFields && type.Contains(":")) return type;
            return null;
        }

        // Complex merge fields (fldChar begin / instrText / separate / end runs in one paragraph) become w:fldSimple.
        private void NormalizeFields(OpenXmlElement root)
        {
            foreach (var paragraph in root.Descendants<W.Paragraph>().ToList())
            {
                var runs = paragraph.ChildElements.ToList();
                for (int i = 0; i < runs.Count; i++)
                {
                    var begin = runs[i].GetFirstChild<W.FieldChar>();
                    if (!(runs[i] is W.Run) || begin == null || begin.FieldCharType?.Value != W.FieldCharValues.Begin) continue;

                    var instruction = new System.Text.StringBuilder();
                    W.RunProperties format = ((W.Run)runs[i]).RunProperties;
                    bool inResult = false, nested = false;
                    int j;
                    for (j = i + 1; j < runs.Count; j++)
                    {
                        var fieldChar = runs[j].GetFirstChild<W.FieldChar>();
                        if (fieldChar != null && fieldChar.FieldCharType?.Value == W.FieldCharValues.Begin) { nested = true; break; }
                        if (fieldChar != null && fieldChar.FieldCharType?.Value == W.FieldCharValues.Separate) { inResult = true; continue; }
                        if (fieldChar != null && fieldChar.FieldCharType?.Value == W.FieldCharValues.End) break;
                        if (inResult && format == null) format = (runs[j] as W.Run)?.RunProperties;
                        foreach (var text in runs[j].Elements<W.FieldCode>()) instruction.Append(text.Text);
                    }
                    if (nested || j >= runs.Count || ParseFieldName(instruction.ToString()) == null) continue;

                    var field = new W.SimpleField { Instruction = instruction.ToString() };
                    var shown = new W.Run();
                    if (format != null) shown.AppendChild(format.CloneNode(true));
                    shown.AppendChild(new W.Text("«" + ParseFieldName(instruction.ToString()) + "»"));
                    field.AppendChild(shown);
                    runs[i].InsertBeforeSelf(field);
                    for (int k = i; k <= j; k++) runs[k].Remove();
                    i = j;
                }
            }
        }
    }
}
