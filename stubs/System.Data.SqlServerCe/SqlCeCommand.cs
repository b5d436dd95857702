// Replacement for SQL Server Compact's SqlCeCommand (System.Data.SqlServerCe, not served): a SQLite command
// that takes a SqlCeConnection and SqlCeTransaction and runs on the SQLite objects inside them.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;

        public SqlCeCommand() : this(new SQLiteCommand())
        {
        }

        public SqlCeCommand(DbCommand storeCommand)
        {
            StoreCommand = storeCommand;
        }

        /// <summary>The SQLite command that does the work.</summary>
        public DbCommand StoreCommand { get; }

        public override string CommandText { get { return StoreCommand.CommandText; } set { StoreCommand.CommandText = value; } }
        public override int CommandTimeout { get { return StoreCommand.CommandTimeout; } set { StoreCommand.CommandTimeout = value; } }
        public override CommandType CommandType { get { return StoreCommand.CommandType; } set { StoreCommand.CommandType = value; } }
        public override bool DesignTimeVisible { get { return StoreCommand.DesignTimeVisible; } set { StoreCommand.DesignTimeVisible = value; } }
        public override UpdateRowSource UpdatedRowSource { get { return StoreCommand.UpdatedRowSource; } set { StoreCommand.UpdatedRowSource = value; } }
        protected override DbParameterCollection DbParameterCollection => StoreCommand.Parameters;

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set
            {
                connection = (SqlCeConnection)value;
                StoreCommand.Connection = connection?.StoreConnection;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set
            {
                transaction = (SqlCeTransaction)value;
                StoreCommand.Transaction = transaction?.StoreTransaction;
            }
        }

        public override void Cancel() => StoreCommand.Cancel();
        public override int ExecuteNonQuery() => StoreCommand.ExecuteNonQuery();
        public override object ExecuteScalar() => StoreCommand.ExecuteScalar();
        public override void Prepare() => StoreCommand.Prepare();
        protected override DbParameter CreateDbParameter() => StoreCommand.CreateParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => StoreCommand.ExecuteReader(behavior);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                StoreCommand.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection connection;

        internal SqlCeTransaction(SqlCeConnection connection, DbTransaction storeTransaction)
        {
            this.connection = connection;
            StoreTransaction = storeTransaction;
        }

        /// <summary>The SQLite transaction that does the work.</summary>
        public DbTransaction StoreTransaction { get; }

        public override IsolationLevel IsolationLevel => StoreTransaction.IsolationLevel;
        protected override DbConnection DbConnection => connection;
        public override void Commit() => StoreTransaction.Commit();
        public override void Rollback() => StoreTransaction.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                StoreTransaction.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() => new SqlCeConnection();
        public override DbCommand CreateCommand() => new SqlCeCommand();
        public override DbParameter CreateParameter() => new SQLiteParameter();
    }
}
