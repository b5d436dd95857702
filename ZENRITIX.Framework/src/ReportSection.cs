using Aspose.Words;
using System.IO;

namespace ZENRITIX.Framework
{
    public class ReportSection
    {
        /// <summary>
        /// The document
        /// </summary>
        private Document document;

        /// <summary>
        /// Creates from html.
        /// </summary>
        /// <param name="html">The HTML.</param>
        /// <returns>The report section.</returns>
        public static ReportSection CreateFromHTML(string html)
        {
            ReportSection section = new ReportSection();

            MemoryStream stream = new MemoryStream();
            using (StreamWriter sw = new StreamWriter(stream))
            {
                sw.Write(html);
                LoadOptions lo = new LoadOptions() { BaseUri = @"C:\_TEMP\" };

                sw.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                section.document = new Document(stream, lo);
            }

            return section;
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <value>The document.</value>
        public Document Document { get { return this.document; } }

        /// <summary>
        /// Saves the report to the path specified.
        /// </summary>
        /// <param name="path">The path to save to.</param>
        public void Save(string path)
        {
            this.document.Save(path);
        }
    }
}
