/*
 * Builds a fixed set of data folder and file paths under one root directory, creates most of those
 * folders at construction, and maps inspections, scans, attachments and documents to files inside
 * them. The root comes from the first DataRootLocation application setting, or from a folder under
 * the shared Common Documents location when none is set. Scan and A-scan folder lookups go through
 * per-inspection caches, so the first answer for an inspection id is reused for the life of the
 * instance. Attachments and imported documents are stored under new GUID file names. Documents can
 * be copied out to a per-document temp folder and copied back over the stored file.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Services
{
    public class FileManagerService : IFileManagerService
    {
        /// <summary>
        /// Root of every other path in this class; it and the derived paths below are assigned only
        /// in the constructor.
        /// </summary>
        string rootDataFolder;
        string reportsFolder;
        string attachmentsFolder;
        string scansFolder;
        string ascansPath;
        string gradientsFolder;
        string templatesFolder;
        string documentsFolder;
        string licensePath;
        string manualPath;
        string quickStartPath;
        string tempFolder;
        string databasePath;
        string presetsFolder;
        string calibrationFolder;
        string scriptFolder;
        string assemblyFolder;
        string packagesFolder;
        string prefabsFolder;

        /// <summary>
        /// Maps an inspection id to the folder GetScansPath chose for it, including the fallback to
        /// the base Scans folder, so Directory.Exists is checked once per id.
        /// </summary>
        Dictionary<int, string> cachedScanPaths = new Dictionary<int, string>();
        /// <summary>
        /// Same caching as cachedScanPaths, used by GetAScansPath for the AScans folder.
        /// </summary>
        Dictionary<int, string> cachedAScanPaths = new Dictionary<int, string>();

        public FileManagerService()
        {
            // Ensure data folder exists
            string[] rootDataFolderValues = System.Configuration.ConfigurationSettings.AppSettings.GetValues("DataRootLocation");
            // A missing key gives null and an empty array is also treated as unset; when several
            // values are configured only the first one is used.
            if (rootDataFolderValues == null || rootDataFolderValues.Length == 0)
            {
                rootDataFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "ExampleVendor", "ZENRITIXReporting");
            }
            else
            {
                rootDataFolder = rootDataFolderValues[0];
            }

            // Every folder and file path is derived from the chosen root, so changing the
            // DataRootLocation setting moves all data together.
            attachmentsFolder = Path.Combine(rootDataFolder, "Attachments");
            scansFolder = Path.Combine(rootDataFolder, "Scans");
            gradientsFolder = Path.Combine(rootDataFolder, "Gradients");
            reportsFolder = Path.Combine(rootDataFolder, "Reports");
            templatesFolder = Path.Combine(rootDataFolder, "Templates");
            presetsFolder = Path.Combine(rootDataFolder, "Presets");
            licensePath = Path.Combine(rootDataFolder, "License.xml");
            ascansPath = Path.Combine(rootDataFolder, "AScans");
            manualPath = Path.Combine(rootDataFolder, "ZENRITIX Reporting - Operating Manual.pdf");
            documentsFolder = Path.Combine(rootDataFolder, "Documents");
            tempFolder = Path.Combine(rootDataFolder, "Temp");
            calibrationFolder = Path.Combine(rootDataFolder, "Calibration");
            scriptFolder = Path.Combine(rootDataFolder, "Scripts");
            assemblyFolder = Path.Combine(rootDataFolder, "Assemblies");
            packagesFolder = Path.Combine(rootDataFolder, "Packages");
            prefabsFolder = Path.Combine(rootDataFolder, "Prefabs");

            databasePath = Path.Combine(rootDataFolder, "ZENRITIXData.sdf");

            // CreateDirectory also builds missing parent folders, so each of these calls succeeds
            // even for a fresh root, and an existing folder is left untouched.
            EnsurePathExists(rootDataFolder);
            EnsurePathExists(attachmentsFolder);
            EnsurePathExists(scansFolder);
            EnsurePathExists(templatesFolder);
            EnsurePathExists(presetsFolder);
            EnsurePathExists(reportsFolder);
            EnsurePathExists(ascansPath);
            EnsurePathExists(documentsFolder);
            EnsurePathExists(tempFolder);
            EnsurePathExists(calibrationFolder);
            EnsurePathExists(assemblyFolder);
            EnsurePathExists(packagesFolder);
            EnsurePathExists(prefabsFolder);
        }

        /// <summary>
        /// Scripts live in one subfolder per script type, e.g. Layout with name a.cs gives
        /// &lt;root&gt;\Scripts\Layout\a.cs; an unlisted type makes GetScriptTypeFolder throw
        /// before any path is built.
        /// </summary>
        public string GetScriptPath(ScriptType scriptType, string scriptName)
        {
            return Path.Combine(scriptFolder, GetScriptTypeFolder(scriptType), scriptName);
        }

        public string GetScriptTypeFolder(ScriptType scriptType)
        {
            // Only Layout and InspectionArea map to folder names; any other ScriptType value
            // throws a plain Exception.
            switch (scriptType)
            {
                case ScriptType.Layout:
                    return "Layout";
                case ScriptType.InspectionArea:
                    return "InspectionArea";
                default:
                    throw new Exception("Invalid script type");
            }
        }

        public string AssemblyPath { get { return assemblyFolder; } }
        public string CalibrationPath { get { return calibrationFolder; } }
        public string TempPath { get { return tempFolder; } }
        public string AttachmentPath { get { return attachmentsFolder; } }
        public string DocumentPath { get { return documentsFolder; } }
        public string ManualPath { get { return manualPath; } }
        public string LicensePath { get { return licensePath; } } 
        public string ReportsPath { get { return reportsFolder; } }
        public string ReportTemplatesPath { get { return templatesFolder; } }
        public string PresetsPath { get { return presetsFolder; } }
        public string GradientsPath { get { return gradientsFolder; } }
        public string BaseScansPath { get { return scansFolder; } }
        public string BaseAScansPath { get { return ascansPath; } }
        public string PackagesPath { get { return packagesFolder; } }
        public string PrefabsPath { get { return prefabsFolder; } }
        public string DocumentsPath { get { return documentsFolder; } }
        public string DatabasePath { get { return databasePath; } }

        /// <summary>
        /// Returns the inspection's own subfolder of Scans when it exists on disk, otherwise the
        /// shared Scans folder. Either answer is cached, so if the subfolder is created later, for
        /// example by CreateInspectionDataFolder, this instance keeps returning the shared folder
        /// for that id.
        /// </summary>
        public string GetScansPath(int inspectionId)
        {            
            if (cachedScanPaths.ContainsKey(inspectionId))
            {
                return cachedScanPaths[inspectionId];
            }

            string newPath = Path.Combine(scansFolder, inspectionId.ToString());
            if (Directory.Exists(newPath))
            {
                cachedScanPaths.Add(inspectionId, newPath);
                return newPath;
            }

            cachedScanPaths.Add(inspectionId, BaseScansPath);
            return BaseScansPath;
        }

        /// <summary>
        /// Builds &lt;folder&gt;\&lt;ScanFileId&gt;_&lt;gate&gt;_&lt;mip&gt;.zenritix, where a gate
        /// named Image maps to an empty name: inspection 12, file id abc, gate Image, mip 2 gives
        /// ...\Scans\12\abc__2.zenritix when the inspection folder exists and
        /// ...\Scans\abc__2.zenritix otherwise.
        /// </summary>
        public string GetScanPath(int inspectionId, ScanLayer scanLayer, int mipLevel)
        {
            string gateName = scanLayer.GateName;
            if (gateName == "Image")
            {
                gateName = "";
            }
            var inspectionPath = GetScansPath(inspectionId);
            // The file id leads the name, which is what lets RemoveScanFiles find every gate and
            // mip variant with a prefix pattern.
            return string.Format("{0}\\{1}_{2}_{3}.zenritix", inspectionPath, scanLayer.ScanFileId, gateName, mipLevel);
        }

        /// <summary>
        /// Same naming rule as the ScanLayer overload, using the Scan's FileId and InspectionId in
        /// place of the layer's values.
        /// </summary>
        public string GetScanPath(Scan scan, string gateName, int mipLevel)
        {
            if (gateName == "Image")
            {
                gateName = "";
            }
            var inspectionPath = GetScansPath(scan.InspectionId);
            return string.Format("{0}\\{1}_{2}_{3}.zenritix", inspectionPath, scan.FileId, gateName, mipLevel);
        }

        /// <summary>
        /// Same lookup and caching rule as GetScansPath, under the AScans folder.
        /// </summary>
        public string GetAScansPath(int inspectionId)
        {
            if (cachedAScanPaths.ContainsKey(inspectionId))
            {
                return cachedAScanPaths[inspectionId];
            }

            string newPath = Path.Combine(ascansPath, inspectionId.ToString());
            if (Directory.Exists(newPath))
            {
                cachedAScanPaths.Add(inspectionId, newPath);
                return newPath;
            }

            cachedAScanPaths.Add(inspectionId, BaseAScansPath);
            return BaseAScansPath;
        }

        /// <summary>
        /// The scan's AScanId is used directly as the file name inside the inspection's A-scan
        /// folder.
        /// </summary>
        public string GetAScanPath(Scan scan)
        {
            return Path.Combine(GetAScansPath(scan.InspectionId), scan.AScanId);
        }

        public string GetAScanPath(int inspectionId, string ascanId)
        {
            return Path.Combine(GetAScansPath(inspectionId), ascanId);
        }

        private void EnsurePathExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Records the attachment through the controller first, then copies the source file to a
        /// new GUID name in the attachments folder. The stored Path is the full path under the
        /// current root; GetAttachmentPath later keeps only its file name. Caption starts equal to
        /// the name and Version at 1.
        /// </summary>
        public Attachment AddAttachment(string name, string sourcePath, AttachmentType attachmentType, int parentId, ObjectType ObjectType)
        {
            using (AttachmentController tekGrade = new AttachmentController())
            {
                Attachment attachment = new Attachment
                {
                    Name = name,
                    Caption = name,
                    Path = attachmentsFolder + "\\" + GenerateFilename(),
                    Type = (int)attachmentType,
                    Version = 1,
                    Date = DateTime.Now,
                    ParentId = parentId,
                    ObjectType = (int?)ObjectType,
                };

                tekGrade.AddAttachment(attachment);

                // File.Copy without overwrite throws if the destination exists or the source is
                // missing; the fresh GUID name is what keeps the destination new.
                CopyFile(sourcePath, attachment.Path);

                return attachment;
            }
        }

        /// <summary>
        /// Deletes only the file on disk; the attachment record is left to the caller. A missing
        /// file is ignored.
        /// </summary>
        public void RemoveAttachment(Attachment attachment)
        {
            string path = GetAttachmentPath(attachment);

            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Deletes every file in the inspection's scans folder whose name starts with the scan's
        /// FileId, which covers all gate and mip variants named by GetScanPath, then the A-scan
        /// file and its _DATA companion when an AScanId is set.
        /// </summary>
        public void RemoveScanFiles(Scan scan)
        {
            string scansPath = GetScansPath(scan.InspectionId);
            // Directory.GetFiles throws if the resolved folder is missing; the base Scans folder
            // it falls back to is created in the constructor.
            var files = Directory.GetFiles(scansPath, string.Format("{0}*.*", scan.FileId));
            foreach (var file in files)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }

            string ascansPath = GetAScansPath(scan.InspectionId);
            // Skipping a blank AScanId keeps Path.Combine from yielding the A-scan folder itself
            // as the file to delete.
            if (!string.IsNullOrWhiteSpace(scan.AScanId))
            {
                RemoveFile(ascansPath, scan.AScanId);
                RemoveFile(ascansPath, scan.AScanId + "_DATA");
            }
        }

        /// <summary>
        /// Deletes the file if present and swallows any error, so a locked or protected file stays
        /// in place and the caller is not told.
        /// </summary>
        public void RemoveFile(string folder, string filename)
        {
            var path = Path.Combine(folder, filename);
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception) { }
        }

        private string GenerateFilename()
        {
            return Guid.NewGuid().ToString();
        }

        private void CopyFile(string sourcePath, string destinationPath)
        {
            File.Copy(sourcePath, destinationPath);
        }

        /// <summary>
        /// Keeps only the text after the last backslash and rebinds it to the current attachments
        /// folder, so a path stored under another root still resolves: D:\Old\Attachments\f1
        /// becomes &lt;attachments&gt;\f1. A path with no backslash gives index -1 + 1 = 0, so the
        /// whole string is used as the name.
        /// </summary>
        public string GetAttachmentPath(Attachment attachment)
        {
            string fileName = attachment.Path.Substring(attachment.Path.LastIndexOf("\\") + 1);
            return Path.Combine(attachmentsFolder, fileName);
        }

        /// <summary>
        /// Copies the source into the documents folder under a new GUID name with no extension and
        /// returns that GUID, which serves as the document's file id for the other document methods
        /// here.
        /// </summary>
        public string ImportDocument(string sourcePath)
        {
            var guid = Guid.NewGuid().ToString();

            string destinationPath = Path.Combine(documentsFolder, guid);
            File.Copy(sourcePath, destinationPath);

            return guid;
        }

        public void RemoveDocument(string documentFileId)
        {
            string path = Path.Combine(documentsFolder, documentFileId);

            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Copies the stored document to Temp\&lt;fileId&gt;\&lt;filename&gt;, overwriting an
        /// earlier copy, and returns that path. Copy errors are swallowed, so the returned path may
        /// hold an older copy or no file at all.
        /// </summary>
        public string CopyDocumentToTemp(string documentFileId, string filename)
        {
            string folder = Path.Combine(tempFolder, documentFileId);
            EnsurePathExists(folder);

            string sourceDocument = Path.Combine(documentsFolder, documentFileId);
            string destination = Path.Combine(folder, filename);

            try
            {
                File.Copy(sourceDocument, destination, true);
            }
            catch (Exception) { }
            return destination;
        }

        /// <summary>
        /// Copies the stored document to destPath with overwrite and returns destPath; unlike
        /// CopyDocumentToTemp, copy failures propagate to the caller.
        /// </summary>
        public string CopyDocumentToPath(string documentFileId, string destPath)
        {
            string folder = Path.Combine(tempFolder, documentFileId);
            EnsurePathExists(folder);

            string sourceDocument = Path.Combine(documentsFolder, documentFileId);
           
            File.Copy(sourceDocument, destPath, true);

            return destPath;
        }

        /// <summary>
        /// Writes an edited copy back over the stored document, so its file id stays the same.
        /// </summary>
        public void CopyDocumentFromTemp(string documentFileId, string tempPath)
        {
            string destination = Path.Combine(documentsFolder, documentFileId);
            File.Copy(tempPath, destination, true);
        }

        /// <summary>
        /// Removes the document's whole temp folder with its contents; Directory.Delete throws if
        /// the folder does not exist.
        /// </summary>
        public void RemoveTempDocument(string documentFileId)
        {
            Directory.Delete(Path.Combine(tempFolder, documentFileId),true);
        }

        public string GetDocumentPath(ManagedDocument document)
        {
            return Path.Combine(documentsFolder, document.FileId);
        }

        /// <summary>
        /// Creates the per-inspection Scans and AScans subfolders that GetScansPath and
        /// GetAScansPath look for; ids this instance has already cached keep their earlier answer.
        /// </summary>
        public void CreateInspectionDataFolder(Inspection inspection)
        {
            Directory.CreateDirectory(Path.Combine(scansFolder, inspection.Id.ToString()));
            Directory.CreateDirectory(Path.Combine(ascansPath, inspection.Id.ToString()));
        }

        /// <summary>
        /// Returns the full paths of files directly in the templates folder, without searching
        /// subfolders.
        /// </summary>
        public string[] ListReportTemplates()
        {            
            return Directory.GetFiles(ReportTemplatesPath);
        }
    }
}
