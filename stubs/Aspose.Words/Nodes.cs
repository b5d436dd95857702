// Replacement for Aspose.Words (not to be used: paid): the node model the callers walk
// (paragraphs, tables, rows, cells), as thin views over the DocumentFormat.OpenXml elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public static class ControlChar
    {
        public const string PageBreak = "\f";
        public const string ParagraphBreak = "\r";
        public const string Tab = "\t";
        public const char PageBreakChar = '\f';
    }

    public class Node
    {
        private readonly Document document;
        private readonly OpenXmlElement element;

        internal Node(Document document, OpenXmlElement element)
        {
            this.document = document;
            this.element = element;
        }

        public Document Document { get { return document ?? this as Document; } }

        internal virtual OpenXmlElement Element { get { return element; } }

        internal static Node Wrap(Document document, OpenXmlElement element)
        {
            if (element == null) return null;
            if (element is W.Paragraph) return new Paragraph(document, element);
            if (element is W.TableCell) return new Tables.Cell(document, element);
            if (element is W.TableRow) return new Tables.Row(document, element);
            if (element is W.Table) return new Tables.Table(document, element);
            if (element is W.Body) return new Body(document, element);
            if (element.HasChildren && !(element is W.Run)) return new CompositeNode(document, element);
            return new Node(document, element);
        }

        public CompositeNode ParentNode
        {
            get { return Wrap(Document, Element.Parent) as CompositeNode; }
        }

        public Node PreviousSibling
        {
            get { return Wrap(Document, Element.PreviousSibling()); }
        }

        public Node NextSibling
        {
            get { return Wrap(Document, Element.NextSibling()); }
        }

        public void Remove()
        {
            Element.Remove();
        }

        public CompositeNode GetAncestor(Type ancestorType)
        {
            for (var parent = Element.Parent; parent != null; parent = parent.Parent)
            {
                var node = Wrap(Document, parent);
                if (ancestorType.IsInstanceOfType(node))
                    return (CompositeNode)node;
            }
            return null;
        }

        /// <summary>The text of the node: runs' text, tabs, page breaks as ControlChar.PageBreak and a paragraph break after each paragraph.</summary>
        public virtual string GetText()
        {
            var text = new StringBuilder();
            AppendText(Element, text);
            return text.ToString();
        }

        private static void AppendText(OpenXmlElement element, StringBuilder text)
        {
            if (element is W.Text) { text.Append(((W.Text)element).Text); return; }
            if (element is W.TabChar) { text.Append(ControlChar.Tab); return; }
            if (element is W.Break)
            {
                var type = ((W.Break)element).Type;
                text.Append(type != null && type.Value == W.BreakValues.Page ? ControlChar.PageBreak : "\v");
                return;
            }
            foreach (var child in element.ChildElements)
                AppendText(child, text);
            if (element is W.Paragraph) text.Append(ControlChar.ParagraphBreak);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Node;
            return other != null && ReferenceEquals(other.Element, Element);
        }

        public override int GetHashCode()
        {
            return Element.GetHashCode();
        }
    }

    public class CompositeNode : Node
    {
        internal CompositeNode(Document document, OpenXmlElement element) : base(document, element) { }

        /// <summary>The child nodes, taken when asked (removing a child while walking them is safe).</summary>
        public NodeCollection ChildNodes
        {
            get { return new NodeCollection(Element.ChildElements.Select(e => Wrap(Document, e)).ToList()); }
        }

        public Node FirstChild { get { return Wrap(Document, Element.FirstChild); } }

        public Node LastChild { get { return Wrap(Document, Element.LastChild); } }
    }

    public class NodeCollection : IEnumerable<Node>
    {
        private readonly List<Node> nodes;

        internal NodeCollection(List<Node> nodes)
        {
            this.nodes = nodes;
        }

        public int Count { get { return nodes.Count; } }

        public Node this[int index] { get { return nodes[index]; } }

        public IEnumerator<Node> GetEnumerator() { return nodes.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return nodes.GetEnumerator(); }
    }

    public class Body : CompositeNode
    {
        internal Body(Document document, OpenXmlElement element) : base(document, element) { }
    }

    public class Paragraph : CompositeNode
    {
        internal Paragraph(Document document, OpenXmlElement element) : base(document, element) { }
    }
}

namespace Aspose.Words.Tables
{
    public class Table : CompositeNode
    {
        internal Table(Document document, OpenXmlElement element) : base(document, element) { }
    }

    public class Row : CompositeNode
    {
        internal Row(Document document, OpenXmlElement element) : base(document, element) { }

        public RowFormat RowFormat { get { return new RowFormat((W.TableRow)Element); } }

        public Table ParentTable { get { return (Table)GetAncestor(typeof(Table)); } }
    }

    public class RowFormat
    {
        private readonly W.TableRow row;

        internal RowFormat(W.TableRow row)
        {
            this.row = row;
        }

        /// <summary>The row height in points (w:trHeight, twips); 0 when the row sizes to its content.</summary>
        public double Height
        {
            get
            {
                var height = row.TableRowProperties?.GetFirstChild<W.TableRowHeight>();
                return height?.Val != null ? height.Val.Value / 20.0 : 0;
            }
        }
    }

    public class Cell : CompositeNode
    {
        internal Cell(Document document, OpenXmlElement element) : base(document, element) { }

        public CellFormat CellFormat { get { return new CellFormat((W.TableCell)Element); } }

        public Row ParentRow { get { return (Row)GetAncestor(typeof(Row)); } }
    }

    public class CellFormat
    {
        private readonly W.TableCell cell;

        internal CellFormat(W.TableCell cell)
        {
            this.cell = cell;
        }

        /// <summary>The cell width in points: w:tcW in twips, else the table grid column it starts at.</summary>
        public double Width
        {
            get
            {
                var width = cell.TableCellProperties?.TableCellWidth;
                if (width?.Width != null && (width.Type == null || width.Type.Value == W.TableWidthUnitValues.Dxa))
                {
                    double twips;
                    if (double.TryParse(width.Width.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out twips))
                        return twips / 20.0;
                }
                var table = cell.Ancestors<W.Table>().FirstOrDefault();
                var columns = table?.GetFirstChild<W.TableGrid>()?.Elements<W.GridColumn>().ToList();
                int index = cell.ElementsBefore().OfType<W.TableCell>().Count();
                if (columns != null && index < columns.Count && columns[index].Width != null)
                    return double.Parse(columns[index].Width.Value, System.Globalization.CultureInfo.InvariantCulture) / 20.0;
                return 0;
            }
        }
    }
}

namespace Aspose.Words.Lists
{
    public enum ListTemplate
    {
        BulletDefault,
        NumberDefault,
    }
}
