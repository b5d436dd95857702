/*
 * Declares how the application locates and manages files: fixed folders exposed as path
 * properties, per-inspection scan and A-scan paths, layer image paths per mip level, attachment
 * storage, document import with temp copies, and lookup of scripts and report templates.
 * ScanController.RemoveScan calls RemoveScanFiles before it marks a scan for deletion.
 */
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using System;
using ZENRITIX.Data.Model;
using Milabex.WPF.Services;

namespace ZENRITIX.Core.Services
{
    public interface IFileManagerService
    {
        Attachment AddAttachment(string name, string sourcePath, AttachmentType attachmentType, int parentId, ObjectType ObjectType);
        void RemoveAttachment(Attachment attachment);
        string PrefabsPath { get; }
        string PackagesPath { get; }
        string AssemblyPath { get; }
        string GradientsPath { get; }
        string ReportTemplatesPath { get; }
        string ReportsPath { get; }
        string LicensePath { get; }
        string ManualPath { get; }
        string AttachmentPath { get; }
        string DocumentPath { get; }
        string PresetsPath { get; }
        string TempPath { get; }
        string DatabasePath { get; }
        string CalibrationPath { get; }
        string GetScansPath(int inspectionId);
        string GetAScanPath(Scan scan);
        string GetAScanPath(int inspectionId, string ascanId);
        string GetAScansPath(int inspectionId);
        void RemoveScanFiles(Scan scan);
        void RemoveFile(string folder, string filename);
        /// <summary>
        /// A layer image is found either from its ScanLayer or from a scan plus gate name, the same
        /// name ScanController matches against ScanLayer.GateName.
        /// </summary>
        string GetScanPath(int inspectionId, ScanLayer scanLayer, int mipLevel);
        string GetScanPath(Scan scan, String gateName, int mipLevel);
        string GetAttachmentPath(Attachment attachment);
        /// <summary>
        /// The document methods refer to a stored document by a string file id.
        /// </summary>
        string ImportDocument(string sourcePath);
        string CopyDocumentToTemp(string documentFileId, string filename);
        string CopyDocumentToPath(string documentFileId, string path);
        void CopyDocumentFromTemp(string documentFileId, string tempPath);
        void RemoveTempDocument(string documentFileId);
        void RemoveDocument(string documentFileId);
        string GetDocumentPath(ManagedDocument document);
        string GetScriptPath(ScriptType type, string name);
        void CreateInspectionDataFolder(Inspection inspection);
        string[] ListReportTemplates();
    }
}
