/*
 * Shows an Aspose.Words report one page at a time as a WPF bitmap, and lets the user page through
 * it, save it as DOCX or PDF, and print it. Assigning ReportDocument renders the page at
 * currentPage at once, and the page commands move currentPage, render again and raise PageNum.
 * currentPage is a zero-based index, while PageNum is the one-based number the view binds to. The
 * constructor subscribes to document activation and closing events. Activation installs a toolbar
 * bound to this view model, and closing removes both subscriptions.
 */
using Aspose.Words;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.CoreModules.ViewModels.Documents.ReportHome;
using ZENRITIX.CoreModules.Views.Documents;
using ZENRITIX.Data.EF;
using Microsoft.Win32;
using Milabex.WPF.Core;
using Milabex.WPF.Services;

using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace ZENRITIX.CoreModules.ViewModels.Documents
{
    public class ReportHomeViewModel : DocumentItemViewModel
    {
        /// <summary>
        /// Pixels per inch for the on-screen page bitmap, used both for sizing the page and for the
        /// bitmap's resolution.
        /// </summary>
        private const int ScreenResolution = 96;

        private const int PrintResolution = 300;
        /// <summary>
        /// Zoom factor passed to Aspose for both measuring and drawing a page, so the drawing fills
        /// the bitmap exactly.
        /// </summary>
        private const float PrintScale = 1.0f;

        private int currentPage;
        private ReportHomeViewToolbar toolbar;

        private Inspection inspection;
        private BitmapSource pageImageSource;
        /// <summary>
        /// Raises PageImageSource only when a different bitmap object is assigned, so the view
        /// redraws once per rendered page.
        /// </summary>
        public BitmapSource PageImageSource
        {
            get { return pageImageSource; }
            set
            {
                if (pageImageSource != value)
                {
                    pageImageSource = value;
                    RaisePropertyChanged("PageImageSource");
                }
            }
        }
        private Document reportDocument;

        /// <summary>
        /// A non-null document is rendered straight away at the existing currentPage, which is not
        /// reset here; assigning null renders nothing.
        /// </summary>
        public Document ReportDocument
        {
            get { return reportDocument; }
            set
            {
                reportDocument = value;
                if (reportDocument != null)
                {
                    this.RenderCurrentPage();
                }
            }
        }

        /// <summary>
        /// The inspection is kept so that printing can offer the inspection's other printable
        /// documents.
        /// </summary>
        public ReportHomeViewModel(Inspection inspection)
        {
            this.inspection = inspection;
            this.Title = this.inspection.Name;
            this.SubscribeEvents();
        }

        #region Events

        private void SubscribeEvents()
        {
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            eventAggregator.GetEvent<DocumentItemActivatedEvent>().Subscribe(OnDocumentItemActivated);
            eventAggregator.GetEvent<DocumentItemClosingEvent>().Subscribe(OnDocumentItemClosing);
        }

        private void UnsubscribeEvents()
        {
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            eventAggregator.GetEvent<DocumentItemActivatedEvent>().Unsubscribe(OnDocumentItemActivated);
            eventAggregator.GetEvent<DocumentItemClosingEvent>().Unsubscribe(OnDocumentItemClosing);
        }

        /// <summary>
        /// The aggregator sends these events for every document, so only this view model's own
        /// closing drops its handlers, and the aggregator stops calling back into it.
        /// </summary>
        private void OnDocumentItemClosing(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                this.UnsubscribeEvents();
            }
        }

        /// <summary>
        /// A fresh toolbar is built on each activation, and its DataContext is this view model so
        /// its buttons and page box bind here.
        /// </summary>
        private void OnDocumentItemActivated(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                var toolbar = new ReportHomeViewToolbar();
                toolbar.DataContext = this;
                ServiceManager.GetService<IWindowManagerService>().SetToolbars(toolbar);
            }
        }

        #endregion

        #region Commands

        public ICommand PrevPageCommand { get; private set; }
        /// <summary>
        /// Does nothing on the first page; otherwise steps back one page, renders it and raises
        /// PageNum so the page number box follows.
        /// </summary>
        private void DoPrevPage(object param)
        {
            if (currentPage > 0)
            {
                MouseUtils.SetBusyState();
                currentPage--;
                this.RenderCurrentPage();
                this.RaisePropertyChanged("PageNum");
            }

        }

        public ICommand NextPageCommand { get; private set; }
        /// <summary>
        /// The last valid index is PageCount - 1; with 5 pages, index 4 is the last one, so a
        /// further next does nothing.
        /// </summary>
        private void DoNextPage(object param)
        {
            if (currentPage < this.ReportDocument.PageCount - 1)
            {
                MouseUtils.SetBusyState();
                currentPage++;
                this.RenderCurrentPage();
                this.RaisePropertyChanged("PageNum");
            }

        }

        public ICommand SaveDocumentCommand { get; private set; }
        /// <summary>
        /// FilterIndex is one-based, so 1 is the DOCX entry and 2 the PDF entry of the filter
        /// string, and that choice picks the save format whatever the typed name says.
        /// </summary>
        private void DoSaveDocument(object param)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "MSWord Document (*.docx)|*.docx|PDF document (*.pdf)|*.pdf";

            dialog.AddExtension = true;
            dialog.DefaultExt = "docx";
            dialog.ValidateNames = true;


            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                // Upper-cased so that names such as "Report.PDF" count as already having the
                // extension.
                var extension = System.IO.Path.GetExtension(dialog.FileName).ToUpper();
                var index = dialog.FilterIndex;
                string fileName = dialog.FileName;
                // The chosen format's extension is added when it is missing; choosing PDF and
                // typing "report.docx" gives ".DOCX", which differs from ".PDF", so the file
                // becomes "report.docx.pdf".
                switch (index)
                {
                    case 1:
                        if (extension != ".DOCX")
                        {
                            fileName += ".docx";
                        }
                        break;
                    case 2:
                        if (extension != ".PDF")
                        {
                            fileName += ".pdf";
                        }
                        break;
                }
                MouseUtils.SetBusyState();
                // File.Create overwrites any existing file of that name, and the using block
                // closes the stream once Aspose has written it.
                using (var os = File.Create(fileName))
                {
                    switch (index)
                    {
                        case 1:
                            this.ReportDocument.Save(os, SaveFormat.Docx);
                            break;
                        case 2:
                            //Convert the document into PDF format
                            this.ReportDocument.Save(os, SaveFormat.Pdf);
                            break;
                    }
                }
            }
        }

        public ICommand PrintDocumentCommand { get; private set; }
        /// <summary>
        /// The print dialog offers pages 1 to PageCount, and the chosen range and printer go to
        /// Aspose through PrinterSettings. After OK, the inspection's documents are gathered; when
        /// there is at least one printable document, the user picks from them, then the report and
        /// the picked documents go to the same printer. When the inspection has no printable
        /// documents, neither the report nor any other document is printed.
        /// </summary>
        private void DoPrintDocument(object param)
        {

            System.Windows.Forms.PrintDialog pd = new System.Windows.Forms.PrintDialog();

            pd.AllowSomePages = true;
            pd.PrinterSettings.MinimumPage = 1;
            pd.PrinterSettings.MaximumPage = this.ReportDocument.PageCount;
            pd.PrinterSettings.FromPage = 1;
            pd.PrinterSettings.ToPage = this.ReportDocument.PageCount;

            if (pd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SelectDocumentsDialogViewModel dialogViewModel = new SelectDocumentsDialogViewModel(this.inspection);
                if (dialogViewModel.PrintableDocuments.Count > 0)
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowDialog("Select Documents for Print", @"Views\Images\Toolbar\printer.png", dialogViewModel);
                    ReportDocument.Print(pd.PrinterSettings);

                    DocumentPrinter.PrintDocuments(dialogViewModel.SelectedDocuments, pd.PrinterSettings.PrinterName);
                }
            }
            return;
        }

        #endregion

        #region More commands
        /// <summary>
        /// Read straight from the document each time, so ReportDocument must be set before this is
        /// bound.
        /// </summary>
        public int PageCount
        {
            get { return this.reportDocument.PageCount; }
        }

        /// <summary>
        /// One-based view of currentPage. Setting 3 on a 5-page report sets currentPage to 2 and
        /// renders it; setting 0 or 6 changes nothing but still raises PageNum, so a bound text box
        /// shows the current number again.
        /// </summary>
        public int PageNum
        {
            get { return currentPage + 1; }
            set
            {
                if (value - 1 >= 0 && value - 1 < this.reportDocument.PageCount)
                {
                    if (currentPage != value - 1)
                    {
                        currentPage = value - 1;
                        this.RenderCurrentPage();
                        this.RaisePropertyChanged("PageNum");
                    }
                }
                else
                {
                    this.RaisePropertyChanged("PageNum");
                }
            }
        }
        #endregion More commands

        #region Private methods

        /// <summary>
        /// Measures the page in pixels at 96 DPI and scale 1.0, so a page of 8.27 by 11.69 inches
        /// becomes a bitmap of about 794 by 1123 pixels. Aspose draws onto that GDI+ bitmap, which
        /// is then turned into a WPF BitmapSource for PageImageSource.
        /// </summary>
        private void RenderCurrentPage()
        {
            System.Drawing.Size pageSize = this.ReportDocument.GetPageInfo(currentPage).GetSizeInPixels(PrintScale, ScreenResolution);

            Bitmap bitmap = new Bitmap(pageSize.Width, pageSize.Height);
            bitmap.SetResolution(ScreenResolution, ScreenResolution);

            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                // A new GDI+ bitmap starts transparent, so it is filled white first and the page
                // shows on a white sheet.
                graphics.Clear(System.Drawing.Color.White);
                this.ReportDocument.RenderToScale(currentPage, graphics, 0, 0, PrintScale);
            }

            // GetHbitmap makes a separate GDI bitmap handle that the garbage collector does not
            // free, hence the finally block that deletes it even if the conversion throws.
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                this.PageImageSource = Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromWidthAndHeight(bitmap.Width, bitmap.Height));
            }
            finally
            {
                DeleteObject(hBitmap);
            }

            // The GDI+ bitmap is only needed until the WPF copy exists, so it is disposed once
            // conversion is done.
            bitmap.Dispose();
        }

        /// <summary>
        /// Windows GDI call that frees the handle made by GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        #endregion private methods
    }
}
