using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Xunit;

namespace ZENRITIX.Data.Tests
{
    public class DocumentHelperTests : IDisposable
    {
        readonly TestDatabase database = new TestDatabase();

        public void Dispose() => database.Dispose();

        // Runs the Document Helper as the README starts it: mono ZENRITIX.DocumentHelper.exe <temp> <docs> <db>.
        [Fact]
        public void DocumentHelper_WritesEditedTempCopyBack_AndLeavesOtherFilesAlone()
        {
            using (var controller = new DocumentController())
                controller.AddDocument(new ManagedDocument { ParentId = 1, ParentType = 100, Name = "report.txt", FileId = "f1" });
            string temp = Path.Combine(database.Folder, "Temp"), docs = Path.Combine(database.Folder, "Documents");
            Directory.CreateDirectory(temp);
            Directory.CreateDirectory(docs);

            var output = new StringBuilder();
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZENRITIX.DocumentHelper.exe");
            var start = new ProcessStartInfo("mono", $"\"{exe}\" \"{temp}\" \"{docs}\" \"{database.DatabasePath}\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var helper = Process.Start(start))
            {
                helper.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                helper.BeginOutputReadLine();
                try
                {
                    Assert.True(WaitFor(() => { lock (output) return output.ToString().Contains("Removing temporary files"); }), "the helper did not start");
                    Thread.Sleep(1000);
                    Directory.CreateDirectory(Path.Combine(temp, "f1"));
                    Directory.CreateDirectory(Path.Combine(temp, "f2"));
                    // The copies opened for editing (FileManagerService.CopyDocumentToTemp), then the edits.
                    File.WriteAllText(Path.Combine(temp, "f1", "report.txt"), "stored");
                    File.WriteAllText(Path.Combine(temp, "f2", "notes.txt"), "stored");
                    Thread.Sleep(1500);
                    File.WriteAllText(Path.Combine(temp, "f1", "report.txt"), "edited");
                    File.WriteAllText(Path.Combine(temp, "f2", "notes.txt"), "not a document");

                    var stored = Path.Combine(docs, "f1");
                    Assert.True(WaitFor(() => File.Exists(stored) && File.ReadAllText(stored) == "edited"), output.ToString());
                    Thread.Sleep(1500);
                    Assert.Equal(new[] { stored }, Directory.GetFiles(docs));
                }
                finally
                {
                    helper.Kill();
                }
            }
        }

        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }
    }
}
