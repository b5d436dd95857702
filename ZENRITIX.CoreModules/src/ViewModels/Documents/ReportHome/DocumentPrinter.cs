/*
 * Prints documents through the Windows shell. Each document is copied to a temporary file and,
 * when its file type registers a Printto verb, started with that verb and the printer name as
 * argument. The temporary copy is removed after the printing process exits, or at once when the
 * verb is missing. Any exception stops the remaining documents and is reported as a warning.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Data.EF;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Documents.ReportHome
{
    public class DocumentPrinter
    {
        public static void PrintDocuments(IEnumerable<ManagedDocument> documents, string printerName)
        {
            try
            {
                var fileManager = ServiceManager.GetService<IFileManagerService>();

                foreach (var document in documents)
                {
                    var info = new ProcessStartInfo(fileManager.CopyDocumentToTemp(document.FileId, document.Name));

                    // Verbs lists the shell verbs registered for the temp file's extension, and
                    // the match ignores case.
                    if (info != null && info.Verbs.Contains("Printto", StringComparer.OrdinalIgnoreCase))
                    {
                        info.Verb = "Printto";
                        // Quotes are stripped from the name before it is wrapped in quotes, and a
                        // null name gives an empty quoted argument.
                        info.Arguments = "\"" + (printerName ?? string.Empty).Replace("\"", string.Empty) + "\"";
                        info.CreateNoWindow = true;
                        info.WindowStyle = ProcessWindowStyle.Hidden;

                        // Process.Start can return null when no new process is started, and then
                        // the temp copy is not removed here.
                        var winword = Process.Start(info);

                        if (winword != null)
                        {
                            winword.EnableRaisingEvents = true;
                            winword.Exited += (sender, e) =>
                            {
                                try
                                {
                                    // Once the process exits, the handler waits 2000 ms, removes
                                    // the temp copy while ignoring any failure, and disposes the
                                    // process.
                                    Thread.Sleep(2000);
                                    fileManager.RemoveTempDocument(document.FileId);
                                }
                                catch (Exception)
                                {
                                }
                                winword.Dispose();
                            };
                        }
                    }
                    else
                    {
                        fileManager.RemoveTempDocument(document.FileId);
                    }
                }
            }
            catch (Exception ex)
            {
                var windowManager = ServiceManager.GetService<IWindowManagerService>();

                windowManager.ShowWarning("An error occured while printing documents.\r\n" + ex.Message);
            }
        }
    }
}
