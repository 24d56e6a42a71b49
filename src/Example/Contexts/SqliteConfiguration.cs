/*
 * EF6 code-based configuration that also serves as the default connection factory for the example
 * context.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace BelvaNo.Example.Contexts
{
    // Registers SQLite, which stands in for SQL Server here, and makes the default connections SQLite ones
    public class SqliteConfiguration : DbConfiguration, IDbConnectionFactory
    {
        public SqliteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // The provider services come from the EF6 factory but are registered under the plain
            // System.Data.SQLite name.
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetDefaultConnectionFactory(this);
            // A null initializer stops EF from creating or checking the database, so the table
            // comes only from ExampleContext.CreateSchema.
            SetDatabaseInitializer<ExampleContext>(null);
        }

        /// <summary>
        /// Ignores its argument and returns a new, unopened in-memory SQLite connection on each
        /// call.
        /// </summary>
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new SQLiteConnection("Data Source=:memory:");
        }
    }
}
