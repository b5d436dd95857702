using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.SqlServerCompact;
using System.Data.SQLite;
using System.Data.SqlServerCe;
using System.IO;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENRITIX.Data.Tests
{
    // The EF provider registration the Document Helper makes (ZenritixConfiguration).
    public class TestConfiguration : DbConfiguration
    {
        public TestConfiguration()
        {
            SetProviderServices("System.Data.SqlServerCe.4.0", SqlCeProviderServices.Instance);
        }
    }

    /// <summary>
    /// A new database made from the shipped schema script, opened as the program opens it and registered
    /// as the DbConnection service the controllers take.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        static TestDatabase()
        {
            DbConfiguration.SetConfiguration(new TestConfiguration());
        }

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "zenritix-" + Guid.NewGuid().ToString("N"));
        public string DatabasePath => Path.Combine(Folder, "ZENRITIXData.sdf");
        public FakeFileManager FileManager { get; } = new FakeFileManager();
        readonly SqlCeConnection connection;

        public TestDatabase()
        {
            Directory.CreateDirectory(Folder);
            Create(DatabasePath);
            connection = new SqlCeConnection("Data Source = " + DatabasePath);
            connection.Open();
            ServiceManager.AddService(typeof(DbConnection), connection, ServiceLifetime.Singleton);
            ServiceManager.AddService(typeof(IFileManagerService), FileManager, ServiceLifetime.Singleton);
        }

        /// <summary>Makes a database file from ZENRITIXData.sql, as the README's sqlite3 command does.</summary>
        public static void Create(string path)
        {
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZENRITIXData.sql"));
            using (var sqlite = new SQLiteConnection("Data Source=" + path))
            {
                sqlite.Open();
                using (var command = new SQLiteCommand(script, sqlite))
                    command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            connection.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
