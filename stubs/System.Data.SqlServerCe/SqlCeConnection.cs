// Replacement for SQL Server Compact's SqlCeConnection (System.Data.SqlServerCe, not served, Windows only).
// The database file named by "Data Source" is opened with SQLite; commands and transactions are SQLite's,
// wrapped so that a command handed this connection runs on the SQLite connection inside it.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        public SqlCeConnection() : this(null)
        {
        }

        public SqlCeConnection(string connectionString)
        {
            StoreConnection = new SQLiteConnection();
            ConnectionString = connectionString;
        }

        /// <summary>The SQLite connection that does the work.</summary>
        public SQLiteConnection StoreConnection { get; }

        private string connectionString;

        // SQL Server Compact opens only an existing database file and keeps its foreign keys: so does SQLite here.
        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value;
                StoreConnection.ConnectionString = value == null ? null : value + ";FailIfMissing=True;Foreign Keys=True";
            }
        }

        public override string Database => StoreConnection.Database;
        public override string DataSource => StoreConnection.DataSource;
        public override string ServerVersion => StoreConnection.ServerVersion;
        public override ConnectionState State => StoreConnection.State;

        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;

        public override void Open() => StoreConnection.Open();
        public override void Close() => StoreConnection.Close();
        public override void ChangeDatabase(string databaseName) => StoreConnection.ChangeDatabase(databaseName);

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(this, StoreConnection.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                StoreConnection.Dispose();
            base.Dispose(disposing);
        }
    }
}
