/*
 * Places images into a mail-merged Word document. Aspose calls FieldMerging for ordinary fields,
 * and this handler leaves those alone. It calls ImageFieldMerging for image fields, which moves a
 * shared DocumentBuilder to the field, finds the table cell around it and inserts the image sized
 * from that cell. Fields in a fixed list of names, or whose names end in '*', are stretched to the
 * cell width and row height. Every other image keeps its aspect ratio and is scaled to fit inside
 * the cell.
 */
using Aspose.Words;
using Aspose.Words.Reporting;
using Aspose.Words.Tables;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using Size = System.Windows.Size;

namespace ZENRITIX.CoreModules.Reporting
{
    public class ImageMergeHandler : IFieldMergingCallback
    {
        /// <summary>
        /// Created on the first image merge and reused for later ones, so it stays bound to the
        /// document of that first call.
        /// </summary>
        private DocumentBuilder builder;

        /// <summary>
        /// Empty on purpose, so ordinary fields merge with the default behaviour.
        /// </summary>
        public void FieldMerging(FieldMergingArgs e)
        {
        }

        public void ImageFieldMerging(ImageFieldMergingArgs e)
        {
            // This handler inserts nothing when the field value is null.
            if (e.FieldValue != null)
            {
                if (builder == null)
                {
                    builder = new DocumentBuilder(e.Document);
                }
                Node currentNode = builder.CurrentNode;
                builder.MoveToMergeField(e.DocumentFieldName);
                // The enclosing cell supplies the size limits for the image, so a field outside a
                // table stops the merge with an exception that names the field.
                Cell ancestor = (Cell)builder.CurrentParagraph.GetAncestor(typeof(Cell));
                if (ancestor == null)
                {
                    throw new Exception("Images must be contained in a table cell '" + e.FieldName + "'");
                }
                double width = ancestor.CellFormat.Width;
                double height = ancestor.ParentRow.RowFormat.Height;

                using (Image image = Image.FromStream((MemoryStream)e.FieldValue))
                {

                // These names, and any name ending in '*', get the full cell box and may be
                // distorted.
                if (e.DocumentFieldName == "GradientImage")
                {
                    builder.InsertImage(image, width, height);
                    return;
                }
                if (e.DocumentFieldName == "AssociatedImage")
                {
                    builder.InsertImage(image, width, height);
                    return;
                }
                if (e.DocumentFieldName == "AScanImage")
                {
                    builder.InsertImage(image, width, height);
                    return;
                }
                if (e.DocumentFieldName == "BScanImage")
                {
                    builder.InsertImage(image, width, height);
                    return;
                }
                if (e.DocumentFieldName == "ProfileImage")
                {
                    builder.InsertImage(image, width, height);
                    return;
                }
                if (e.DocumentFieldName == "HorizontalScaleImage")
                {
                    builder.InsertImage(image, width, height);
                    return;
                }
                if (e.DocumentFieldName == "VerticalScaleImage")
                {
                    builder.InsertImage(image, width, height);
                    return;
                }
                if (e.DocumentFieldName.EndsWith("*"))
                {
                    builder.InsertImage(image, width, height);
                    return;
                }

                // Example: for a 200 x 100 cell and a 400 x 100 image, the width scale is 0.5 and
                // the height scale is 1, so the smaller scale of 0.5 gives 200 x 50.
                Size size = this.ScaleImageToFitCell(image, width, height);
                builder.InsertImage(image, size.Width, size.Height);
                }
            }
        }

        /// <summary>
        /// Uses the smaller of the two cell-to-image ratios, so the scaled image fits the cell on
        /// both axes without changing its shape.
        /// </summary>
        private Size ScaleImageToFitCell(Image image, double cellWidth, double cellHeight)
        {
            double widthScale = cellWidth / ((double)image.Width);
            double heightScale = cellHeight / ((double)image.Height);
            double scale = Math.Min(widthScale, heightScale);
            return new Size(((double)image.Width) * scale, ((double)image.Height) * scale);
        }
    }
}
