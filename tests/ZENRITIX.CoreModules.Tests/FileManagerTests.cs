using System;
using System.IO;
using System.Linq;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.Tests;
using Xunit;

namespace ZENRITIX.CoreModules.Tests
{
    /// <summary>
    /// The data folder kept by FileManagerService (paths built with '\' need MONO_IOMAP=all, as CI sets).
    /// </summary>
    public class FileManagerTests : IDisposable
    {
        readonly TestDatabase database = new TestDatabase();

        public void Dispose() => database.Dispose();

        [Fact]
        public void Attachment_IsStoredInTheDataFolder_FoundAgainAndRemoved()
        {
            string source = Path.Combine(database.Folder, "photo.jpg");
            File.WriteAllText(source, "pixels");
            var files = new FileManagerService();

            var attachment = files.AddAttachment("photo.jpg", source, AttachmentType.PrimaryImage, 7, ObjectType.Scan);

            using (var controller = new AttachmentController())
                Assert.Equal("photo.jpg", controller.ListAttachments(7, ObjectType.Scan).Single().Name);
            string stored = files.GetAttachmentPath(attachment);
            Assert.StartsWith(files.AttachmentPath, stored);
            Assert.Equal("pixels", File.ReadAllText(stored));

            files.RemoveAttachment(attachment);
            Assert.False(File.Exists(stored));
        }

        [Fact]
        public void Document_IsExportedByItsFileIdToTheChosenPath()
        {
            string source = Path.Combine(database.Folder, "report.docx"), chosen = Path.Combine(database.Folder, "exported.docx");
            File.WriteAllText(source, "report");
            var files = new FileManagerService();

            string fileId = files.ImportDocument(source);
            File.Delete(source);

            Assert.Equal(chosen, files.CopyDocumentToPath(fileId, chosen));
            Assert.Equal("report", File.ReadAllText(chosen));
        }
    }
}
