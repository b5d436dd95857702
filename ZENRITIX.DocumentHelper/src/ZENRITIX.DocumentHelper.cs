/*
 * Runs as a single-instance console process that watches a temp folder of checked-out documents
 * and copies changed files back into a document folder. Main clears the temp folder, opens the SQL
 * Server Compact connection and registers it as the shared DbConnection service, then starts a
 * FileSystemWatcher whose handler queues 'folder/file' keys under queueLock. A loop that runs
 * about once per second moves that queue into writeList, and ProcessWriteList copies each file to
 * docPath when DocumentController approves it, queuing it again on I/O errors. About once an hour
 * the loop deletes files that have not been accessed for more than seven days.
 */
using ZENRITIX.Data.Controllers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.SqlServerCompact;
using System.Data.SqlServerCe;
using System.IO;

namespace ZENRITIX.DocumentHelper
{
    static class Program
    {
        /// <summary>
        /// Counted in main-loop passes of about one second each, so 3600 passes puts roughly an
        /// hour between stale-file sweeps.
        /// </summary>
        private const int CLEANUP_CHECK_DURATION = 3600;
        /// <summary>
        /// Age in days, measured from last access time, after which RemoveUnusedFiles deletes a
        /// file.
        /// </summary>
        private const int FILE_REMOVAL_DURATION = 7;
        
        static FileSystemWatcher fileSystemWatcher;
        /// <summary>
        /// Shared between watcher callbacks, which run on other threads, and the main loop, so it
        /// is only touched inside queueLock.
        /// </summary>
        static Queue<string> writeQueue;
        static List<string> writeList;

        static string tempPath;
        static string docPath;
        static int cleanupCounter;

        static string connectionString;
        static SqlCeConnection zenritixConnection;
        static DbConfiguration zenritixConfiguration;

        [STAThread]
        static void Main(params string[] args)
        {

            bool createdNew;
            // Only the process that creates this named mutex goes on; later launches exit at once.
            var singleMutex = new System.Threading.Mutex(true, "ZENRITIX.DocumentHelper", out createdNew);
            if (!createdNew)
            {
                // Another instance has created the mutex. Bail out of this one.
                return;
            }

            Console.WriteLine("----------------------------------------------------------------------");
            Console.WriteLine("ZENRITIX Document Helper");
            Console.WriteLine("----------------------------------------------------------------------");

            writeQueue = new Queue<string>();
            writeList = new List<string>();

            // Arguments are read in order: temp folder, document folder, then the database file
            // path used as the data source.
            tempPath = args[0];
            docPath = args[1];
            connectionString = @"Data Source = "+args[2];
            // The provider configuration is set before the connection is opened and before any
            // DocumentController is created.
            DbConfiguration.SetConfiguration(new ZenritixConfiguration());
            zenritixConnection = new SqlCeConnection(connectionString);
            zenritixConnection.Open();
            Milabex.WPF.Services.ServiceManager.AddService(typeof(System.Data.Common.DbConnection), zenritixConnection, Milabex.WPF.Services.ServiceLifetime.Singleton);

            // Startup wipes everything under the temp folder but keeps the folder itself, because
            // the watcher is attached to it next.
            RemoveTempFiles(tempPath, false);

            fileSystemWatcher = new FileSystemWatcher(tempPath);
            fileSystemWatcher.EnableRaisingEvents = true;
            fileSystemWatcher.IncludeSubdirectories = true;
            fileSystemWatcher.Changed += fileSystemWatcher_ReceivedEvent;
            fileSystemWatcher.Created += fileSystemWatcher_ReceivedEvent;
            fileSystemWatcher.Renamed += fileSystemWatcher_ReceivedEvent;
            fileSystemWatcher.Deleted += fileSystemWatcher_ReceivedEvent;

            while (true)
            {
                writeList.Clear();

                lock (queueLock)
                {
                    //Copy queue to list so we can release lock asap.
                    while (writeQueue.Count > 0)
                    {
                        writeList.Add(writeQueue.Dequeue());
                    }
                }

                if (writeList.Count > 0) ProcessWriteList();

                cleanupCounter++;
                // Because the test is greater-than, a sweep runs on the 3601st pass, and then the
                // counter starts again from zero.
                if (cleanupCounter > CLEANUP_CHECK_DURATION)
                {
                    RemoveUnusedFiles(tempPath);
                    cleanupCounter = 0;
                }

                System.Threading.Thread.Sleep(1000);
                // Keeps the mutex referenced for the life of the loop, so garbage collection
                // cannot release it and let a second instance start.
                GC.KeepAlive(singleMutex);
            }
        }

        static void RemoveUnusedFiles(String path)
        {
            Console.WriteLine("Removing unused files for '" + path + "'.");

            // Only files exactly one folder level below the root are checked.
            var directories = Directory.GetDirectories(path);
            foreach (var d in directories)
            {
                var files = Directory.GetFiles(d);
                foreach (var f in files)
                {
                    try
                    {
                        var lastAccessed = File.GetLastAccessTime(f);
                        var lastAccessedSpan = DateTime.Now - lastAccessed;
                        Console.WriteLine(String.Format("Checking'{0}' : Last Access = {1}", f, lastAccessed));
                        if (lastAccessedSpan.TotalDays > FILE_REMOVAL_DURATION)
                        {
                            Console.WriteLine("Removing file...");
                            File.Delete(f);
                            // A non-recursive delete succeeds only when the folder is already
                            // empty; otherwise the exception is logged and the loop moves on.
                            Directory.Delete(d);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
        }

        static void RemoveTempFiles(String path, bool removeSelf)
        {
            Console.WriteLine("Removing temporary files for '" + path + "'.");
            var files = Directory.GetFiles(path);
            foreach (var f in files)
            {
                try
                {
                    File.Delete(f);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }

            var dirs = Directory.GetDirectories(path);
            // Subfolders are emptied first and then removed, by recursing with removeSelf set to
            // true.
            foreach (var d in dirs) RemoveTempFiles(d, true);
            if (removeSelf)
            {
                try
                {
                    Directory.Delete(path);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }
        static void ProcessWriteList()
        {
            foreach (var p in writeList)
            {
                Console.WriteLine("Write detected : " + p);
                // Keys arrive as 'folder/file'; for example, 'A1/report.docx' copies
                // tempPath/A1/report.docx over the file docPath/A1.
                var pArr = p.Split('/');
                var sourcePath = Path.Combine(tempPath, pArr[0], pArr[1]);
                var targetPath = Path.Combine(docPath, pArr[0]);
                try
                {
                    if (File.Exists(sourcePath))
                    {
                        using (DocumentController dc = new DocumentController())
                        {
                            if (dc.CheckDocument(pArr[0], pArr[1]))
                            {
                                Console.WriteLine("Copying file back to ZENRITIX...");
                                
                                File.Copy(sourcePath, targetPath, true);
                            }
                        }
                    }
                }
                catch (IOException e)
                {
                    Console.WriteLine(e.Message);
                    // I/O failures, such as a file still held open, put the key back for another
                    // try on the next pass; other errors drop it.
                    QueueWrite(p);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        static void fileSystemWatcher_ReceivedEvent(object sender, FileSystemEventArgs e)
        {
            var fileName = Path.GetFileName(e.FullPath);
            // Only the last directory name is kept, so each event is keyed by its immediate parent
            // folder plus the file name.
            var dirSpl = Path.GetDirectoryName(e.FullPath).Split(Path.DirectorySeparatorChar);
            var path = dirSpl[dirSpl.Length - 1] + "/" + fileName;

            Console.WriteLine("FSW: " + path + " -> " + e.ChangeType);
            // Created and Deleted events are only logged; a rename is queued under its new path.
            if (e.ChangeType == WatcherChangeTypes.Changed || e.ChangeType == WatcherChangeTypes.Renamed)
            {
                QueueWrite(path);
            }
        }

        /// <summary>Queues a document for writing back, once.</summary>
        static void QueueWrite(string path)
        {
            lock (queueLock)
            {
                // Skips a key that is already waiting, so repeated change events for one file lead
                // to a single copy per pass.
                if (!writeQueue.Contains(path))
                {
                    writeQueue.Enqueue(path);
                }
            }
        }

        static object queueLock = new object();
    }

}
