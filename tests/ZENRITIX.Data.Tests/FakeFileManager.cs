using System;
using System.Collections.Generic;
using ZENRITIX.Core.Services;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;

namespace ZENRITIX.Data.Tests
{
    // Test double for 015's FileManagerService: records what the controllers ask it to remove.
    public class FakeFileManager : IFileManagerService
    {
        public List<int> RemovedScans { get; } = new List<int>();
        public List<string> RemovedDocuments { get; } = new List<string>();

        public void RemoveScanFiles(Scan scan) => RemovedScans.Add(scan.Id);
        public void RemoveDocument(string documentFileId) => RemovedDocuments.Add(documentFileId);
        public void RemoveAttachment(Attachment attachment) { }

        public Attachment AddAttachment(string name, string sourcePath, AttachmentType attachmentType, int parentId, ObjectType ObjectType) => throw new NotSupportedException();
        public string PrefabsPath => throw new NotSupportedException();
        public string PackagesPath => throw new NotSupportedException();
        public string AssemblyPath => throw new NotSupportedException();
        public string GradientsPath => throw new NotSupportedException();
        public string ReportTemplatesPath => throw new NotSupportedException();
        public string ReportsPath => throw new NotSupportedException();
        public string LicensePath => throw new NotSupportedException();
        public string ManualPath => throw new NotSupportedException();
        public string AttachmentPath => throw new NotSupportedException();
        public string DocumentPath => throw new NotSupportedException();
        public string PresetsPath { get; set; }
        public string TempPath => throw new NotSupportedException();
        public string DatabasePath => throw new NotSupportedException();
        public string CalibrationPath => throw new NotSupportedException();
        public string GetScansPath(int inspectionId) => throw new NotSupportedException();
        public string GetAScanPath(Scan scan) => throw new NotSupportedException();
        public string GetAScanPath(int inspectionId, string ascanId) => throw new NotSupportedException();
        public string GetAScansPath(int inspectionId) => throw new NotSupportedException();
        public void RemoveFile(string folder, string filename) => throw new NotSupportedException();
        public string GetScanPath(int inspectionId, ScanLayer scanLayer, int mipLevel) => throw new NotSupportedException();
        public string GetScanPath(Scan scan, String gateName, int mipLevel) => throw new NotSupportedException();
        public string GetAttachmentPath(Attachment attachment) => throw new NotSupportedException();
        public string ImportDocument(string sourcePath) => throw new NotSupportedException();
        public string CopyDocumentToTemp(string documentFileId, string filename) => throw new NotSupportedException();
        public string CopyDocumentToPath(string documentFileId, string path) => throw new NotSupportedException();
        public void CopyDocumentFromTemp(string documentFileId, string tempPath) => throw new NotSupportedException();
        public void RemoveTempDocument(string documentFileId) => throw new NotSupportedException();
        public string GetDocumentPath(ManagedDocument document) => throw new NotSupportedException();
        public string GetScriptPath(ScriptType type, string name) => throw new NotSupportedException();
        public void CreateInspectionDataFolder(Inspection inspection) => throw new NotSupportedException();
        public string[] ListReportTemplates() => throw new NotSupportedException();
    }
}
