// Replacement for the EF6 SQL Server Compact provider (EntityFramework.SqlServerCompact, not served).
// EF's queries and updates are written as SQLite SQL by System.Data.SQLite.EF6; the commands it makes are
// wrapped in SqlCeCommand so they run on the SqlCeConnection's SQLite connection. The provider also answers
// EF's questions about SqlCeConnection (its factory and its provider name), so registering it is enough.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Data.SqlServerCe;

namespace System.Data.Entity.SqlServerCompact
{
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        public const string ProviderInvariantName = "System.Data.SqlServerCe.4.0";

        public static SqlCeProviderServices Instance { get; } = new SqlCeProviderServices();

        private readonly DbProviderServices store = (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));

        private SqlCeProviderServices()
        {
            AddDependencyResolver(new SingletonDependencyResolver<DbProviderFactory>(SqlCeProviderFactory.Instance, ProviderInvariantName));
            AddDependencyResolver(new SingletonDependencyResolver<IProviderInvariantName>(new InvariantName(), SqlCeProviderFactory.Instance));
            AddDependencyResolver(new SingletonDependencyResolver<IDbProviderFactoryResolver>(new FactoryResolver()));
        }

        private static DbConnection Store(DbConnection connection)
        {
            var ce = connection as SqlCeConnection;
            return ce != null ? ce.StoreConnection : connection;
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return store.GetProviderManifestToken(Store(connection));
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return store.GetProviderManifest(manifestToken);
        }

        // SQL Server Compact keeps a database in one file: it exists when the file does.
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return connection.State == ConnectionState.Open
                || IO.File.Exists(new SQLiteConnectionStringBuilder(Store(connection).ConnectionString).DataSource ?? string.Empty);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return new CommandDefinition(store.CreateCommandDefinition(providerManifest, commandTree));
        }

        private sealed class CommandDefinition : DbCommandDefinition
        {
            private readonly DbCommandDefinition storeDefinition;

            public CommandDefinition(DbCommandDefinition storeDefinition)
            {
                this.storeDefinition = storeDefinition;
            }

            public override DbCommand CreateCommand()
            {
                return new SqlCeCommand(storeDefinition.CreateCommand());
            }
        }

        private sealed class InvariantName : IProviderInvariantName
        {
            public string Name => ProviderInvariantName;
        }

        private sealed class FactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                if (connection is SqlCeConnection)
                    return SqlCeProviderFactory.Instance;
                return DbProviderFactories.GetFactory(connection);
            }
        }
    }
}
