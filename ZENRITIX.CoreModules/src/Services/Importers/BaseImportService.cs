/*
 * Base class for importers that turn source files into scans. It supplies capability defaults for
 * derived importers to override and orders incoming file paths. It writes each scan layer's
 * texture data, per mip level, to compressed files or CSV dumps in the inspection's scans folder,
 * whose path comes from the file manager resolved once in the constructor. Progress reaches the UI
 * only as events published on the event aggregator, either as text messages or as a fractional
 * per-file value. FileFilter, DeviceDescription, ImportFiles and ImportFolder throw
 * NotImplementedException here, so a concrete importer must override them before they are used.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Services;
using ZENRITIX.Core.Events;
using NLog;
using SharpDX.Toolkit.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Services.Importers
{
    public abstract class BaseImportService : IImportService, INotifyPropertyChanged
    {
        private const int MIPLEVELCOUNT = 3;

        /// <summary>
        /// Maximum segment length to be imported.
        /// </summary>
        public const int MAX_SEGMENT_LENGTH = 8192;

        #region fields
        /// <summary>
        /// Resolved once in the constructor; each write helper below uses it to build its output
        /// path from the scan's inspection id.
        /// </summary>
        private IFileManagerService fileManager;
        #endregion

        #region properties
        public virtual string RequireModule { get; } = "";
        public abstract int DeviceId { get; }
        #endregion

        public BaseImportService()
        {
            // Get the core services
            fileManager = ServiceManager.GetService<IFileManagerService>();

        }

        /// <summary>
        /// Ceiling division: whole segments plus one more for any remainder. For example, a
        /// dataLength of 10000 with a bufferSize of 8192 gives 1 with remainder 1808, so 2
        /// segments, while exactly 16384 gives 2 with no extra. A dataLength of zero yields zero
        /// segments, and a bufferSize of zero throws DivideByZeroException.
        /// </summary>
        protected int CalculateSegmentCount(int dataLength, int bufferSize)
        {
            // Calculate the no. of segments to split this signal into
            int segmentCount = dataLength / bufferSize;
            if ((dataLength % bufferSize) > 0) segmentCount++;

            return segmentCount;
        }

        protected void WriteProgressMessage(string message)
        {
            WriteProgressMessage(message, ProgressMessageType.Information);
        }

        /// <summary>
        /// Looks up the event aggregator on every call rather than caching it; the one-argument
        /// overload above tags messages as Information.
        /// </summary>
        protected void WriteProgressMessage(string message, ProgressMessageType messageType)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>().Publish(new ProgressMessageEventArgs(message, messageType));
        }

        /// <summary>
        /// Publishes a fraction for the current file, where 1.0 means complete, as CopyWithProgress
        /// does after each chunk.
        /// </summary>
        protected void SetFileProgress(double progress)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<FileProgressEvent>().Publish(new FileProgressEventArgs(progress));

        }
        private List<ImportResult> importResults = new List<ImportResult>();


        /// <summary>
        /// The setter discards any value, so the getter reports false unless a derived class
        /// overrides the property.
        /// </summary>
        public virtual bool DisableAutoTile { get { return false; } set { } }

        #region Import service capabilities

        public virtual bool AllowManualTiling { get { return true; } }

        /// <summary>
        /// Determines whether the user is allowed to select folders or not
        /// </summary>
        public virtual bool AllowFolders { get { return true; } }

        public virtual bool AllowMultiple { get { return true; } }

        public virtual bool AllowCustomOrigin { get { return true; }}

        #endregion

        /// <summary>
        /// Create default views. Override when needed
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="scanGroups"></param>
        public virtual List<ZENRITIX.Data.EF.View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups)
        {
            return null;
        }

        /// <summary>
        /// Reading this or DeviceDescription throws unless a derived importer overrides it.
        /// </summary>
        public virtual string FileFilter
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public virtual string DeviceDescription
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public virtual void ImportFiles(Inspection inspection, Layout layout, ImportOptions baseOptions, ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
        {
            throw new NotImplementedException();
        }

        public virtual void ImportFolder(Inspection inspection, Layout layout, ImportOptions baseOptions, ICustomImportOptions customOptions, string folder, ImportResult result)
        {
            throw new NotImplementedException();
        }

        protected string GetNameFromPath(string filePath)
        {
              return Path.GetFileNameWithoutExtension(filePath);
        }

        /// <summary>
        /// Builds the name from the scans path, file id, gate name and mip level. The gate name
        /// "Image" is replaced by an empty string, so such a layer at mip 2 becomes
        /// "&lt;fileId&gt;__2.zenritix". The Texture2D parameter selects ZipWriter's Texture2D
        /// overload.
        /// </summary>
        protected void WriteTextureToFile(GraphicsDevice graphicsDevice, Scan scan, ScanLayer scanLayer, int mipLevel, Texture2D texture)
        {
            ZipWriter zipWriter = new ZipWriter(graphicsDevice);

            string gateName = scanLayer.GateName;

            if (gateName == "Image")
            {
                gateName = "";
            }

            // Write out to intermediary compressed file
            string filePath = string.Format("{0}\\{1}_{2}_{3}.zenritix", fileManager.GetScansPath(scan.InspectionId), scan.FileId.ToString(), gateName, mipLevel);
            zipWriter.Write(texture, filePath);

        }

        /// <summary>
        /// Uses the same naming as WriteTextureToFile; the Texture2DBase parameter routes render
        /// targets to ZipWriter's Texture2DBase overload, which writes the same header and float
        /// payload.
        /// </summary>
        protected void WriteRenderTargetToFile(GraphicsDevice graphicsDevice, Scan scan, ScanLayer scanLayer, int mipLevel, Texture2DBase texture)
        {
            ZipWriter zipWriter = new ZipWriter(graphicsDevice);

            string gateName = scanLayer.GateName;

            if (gateName == "Image")
            {
                gateName = "";
            }

            // Write out to intermediary compressed file
            string filePath = string.Format("{0}\\{1}_{2}_{3}.zenritix", fileManager.GetScansPath(scan.InspectionId), scan.FileId.ToString(), gateName, mipLevel);
            zipWriter.Write(texture, filePath);

        }

        /// <summary>
        /// Walks the array row by row, indexing data[y * dataWidth + x], and writes a comma after
        /// every value, including the last one in each row. data must hold at least dataWidth *
        /// dataHeight values or the index goes out of range.
        /// </summary>
        protected void WriteToFloatCSVFile(Scan scan, float[] data, int dataWidth, int dataHeight, int scanLayer)
        {
            string filePath = string.Format("{0}\\{1}_{2}_FLOAT.csv", fileManager.GetScansPath(scan.InspectionId), scan.FileId.ToString(), scanLayer);
            
            // Write to disk
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                for (int y = 0; y < dataHeight; y++)
                {
                    for (int x = 0; x < dataWidth; x++)
                    {
                        writer.Write(data[y * dataWidth + x]);
                        writer.Write(",");
                    }
                    writer.WriteLine();
                }
            }
        }

        /// <summary>
        /// Treats the byte array as packed 4-byte floats read in order by BinaryReader, so data
        /// needs at least dataWidth * dataHeight * 4 bytes or ReadSingle throws
        /// EndOfStreamException. The comma is skipped only once the stream is fully consumed, so
        /// when the sizes match exactly, only the last value in the file lacks one.
        /// </summary>
        protected void WriteToCSVFile(Scan scan, byte[] data, int dataWidth, int dataHeight, int scanLayer)
        {
            string filePath = string.Format("{0}\\{1}_{2}.csv", fileManager.GetScansPath(scan.InspectionId), scan.FileId.ToString(), scanLayer);
            MemoryStream stream = new MemoryStream(data);
            // Write to disk
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    for (int y = 0; y < dataHeight; y++)
                    {
                        for (int x = 0; x < dataWidth; x++)
                        {
                            writer.Write(reader.ReadSingle());
                            if (reader.BaseStream.Position != reader.BaseStream.Length)
                            {
                                writer.Write(",");
                            }
                        }
                        writer.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Wraps each path in a FileInfo and may return a new sorted list. SortByCreationDate is
        /// checked first and orders by LastWriteTime; SortByFileName applies only when that flag is
        /// off. SortDescending reverses whichever sort is chosen, and with neither flag set the
        /// input order is kept.
        /// </summary>
        protected virtual List<FileInfo> GetSortedFiles(string[] filePaths, ImportOptions options)
        {
            List<FileInfo> result = new List<FileInfo>();
            foreach (var filePath in filePaths)
            {
                result.Add(new FileInfo(filePath));
            }

            // Sort the list if the user asked us to
            if (options.SortByCreationDate)
            {
                if (options.SortDescending)
                {
                    return result.OrderByDescending(o => o.LastWriteTime).ToList();
                }
                else
                {
                    return result.OrderBy(o => o.LastWriteTime).ToList();
                }
            }
            else if (options.SortByFileName)
            {
                if (options.SortDescending)
                {
                    return result.OrderByDescending(o => o.Name).ToList();
                }
                else
                {
                    return result.OrderBy(o => o.Name).ToList();
                }
            }

            return result;
        }

        public virtual UserControl GetConfigurationStage(ImportDataWizardDialogViewModel importDataWizardDialogViewModel)
        {
           return null;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        /// <summary>
        /// Copies in 16384-byte chunks until Read returns zero. After each chunk it publishes the
        /// bytes copied so far divided by the source length, so a 40000-byte file reports about
        /// 0.41, 0.82 and 1.0. The destination is flushed once, after the loop.
        /// </summary>
        protected void CopyWithProgress(FileStream source, FileStream dest)
        {

            byte[] buffer = new byte[16384];
            long bytesReadTotal = 0;
            int bytesRead = 0;
            do
            {
                bytesRead = source.Read(buffer, 0, buffer.Length);
                if (bytesRead > 0)
                {
                    dest.Write(buffer, 0, bytesRead);
                    bytesReadTotal += bytesRead;
                    double progress = (double)bytesReadTotal / (double)source.Length;
                    SetFileProgress(progress);
                }
            } while (bytesRead > 0);
            dest.Flush();
        }
    }
}
