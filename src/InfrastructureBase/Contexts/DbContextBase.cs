/*
 * Base for this code's Entity Framework contexts; the connection-string constructor turns off lazy
 * loading and automatic change detection, then points the connection at that string.
 */
using System.Data.Entity;

namespace BelvaNo.Contexts
{
    public abstract class DbContextBase : DbContext
    {
        #region Constructor

        protected DbContextBase()
        {
        }

        protected DbContextBase(string connectionString)
        {
            Configuration.LazyLoadingEnabled = false;
            Configuration.AutoDetectChangesEnabled = false;
            Database.Connection.ConnectionString = connectionString;
        }

        #endregion

    }
}
