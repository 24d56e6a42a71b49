/*
 * EF6 context over the self-referencing OrganizationStructure table. SqliteConfiguration disables
 * the database initializer, so callers must run CreateSchema before any query.
 */
using System.Data.Entity;
using BelvaNo.Contexts;
using BelvaNo.Example.Entities;

namespace BelvaNo.Example.Contexts
{
    public class ExampleContext : DbContextBase
    {
        /// <summary>
        /// IF NOT EXISTS lets CreateSchema run again on an existing file without losing its rows.
        /// </summary>
        public const string Schema = "CREATE TABLE IF NOT EXISTS OrganizationStructure " +
            "(OrganizationStructureId INTEGER PRIMARY KEY, ParentId INTEGER REFERENCES OrganizationStructure, Name TEXT NOT NULL)";

        public ExampleContext(string connectionString) : base(connectionString)
        {
        }

        public DbSet<OrganizationStructure> OrganizationStructures { get; set; }

        public void CreateSchema()
        {
            Database.ExecuteSqlCommand(Schema);
        }
    }
}
