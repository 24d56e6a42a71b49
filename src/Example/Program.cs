/*
 * Console walkthrough of the repository and unit of work, both sharing one ExampleContext. It
 * seeds a head unit with two departments and reads them back several ways. It then updates,
 * upserts and deletes, and finally shows a validation failure. Repository writes are only staged;
 * each Commit persists them, and its result is printed.
 */
using System;
using System.Data.Entity.Validation;
using System.Linq;
using BelvaNo.Example.Contexts;
using BelvaNo.Example.Entities;
using BelvaNo.Example.Repositories;
using BelvaNo.Example.Uow;
using DALTATOArchitectureBase.Domain.Repositories;
using DALTATOArchitectureBase.Domain.Uow;

namespace BelvaNo.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The first argument is the database file and defaults to example.db. Stored rows are
            // kept, so each rerun adds another head office and its departments.
            var context = new ExampleContext("Data Source=" + (args.Length > 0 ? args[0] : "example.db"));
            context.CreateSchema();
            IRepositoryAdditional<OrganizationStructure, long> repository = new OrganizationStructureRepository(context);
            IUnitOfWork unitOfWork = new ExampleUnitOfWork(context);
            Console.WriteLine("Opened: " + repository.DbConnectionString);

            // The new key is read before any Commit, so InsertAndGetId returns a key the
            // departments can reference at once.
            var head = repository.InsertAndGetId(new OrganizationStructure { Name = "Head office" });
            Console.WriteLine("InsertAndGetId: " + head.OrganizationStructureId);
            repository.Insert(new[] { "Sales", "Finance" }.Select(name => new OrganizationStructure { Name = name, ParentId = head.OrganizationStructureId }));
            Console.WriteLine("Insert, Commit: " + unitOfWork.Commit() + " saved");

            // ToList ends the database query before Select builds the strings in memory. Parent is
            // filled only because GetAllIncluding loads it.
            Console.WriteLine("GetAllIncluding: " + string.Join(", ", repository.GetAllIncluding(o => o.Parent)
                .Where(o => o.ParentId != null).ToList().Select(o => o.Name + " < " + o.Parent.Name)));
            Console.WriteLine("Count: " + repository.Count() + ", Any: " + repository.Any());
            Console.WriteLine("GetSql: " + string.Join(", ", repository.GetSql("SELECT * FROM OrganizationStructure", "ParentId IS NULL").Select(o => o.Name)));

            // A fresh object carrying the head's key replaces that row's stored values.
            repository.Update(new OrganizationStructure { OrganizationStructureId = head.OrganizationStructureId, Name = "Headquarters" });
            Console.WriteLine("Update, Commit: " + unitOfWork.Commit() + " saved");
            repository.InsertOrUpdate(new[] { new OrganizationStructure { Name = "Legal", ParentId = head.OrganizationStructureId } });
            Console.WriteLine("InsertOrUpdate, Commit: " + unitOfWork.Commit() + " saved");
            repository.Delete(o => o.Name == "Sales");
            Console.WriteLine("Delete, Commit: " + unitOfWork.Commit() + " deleted; now " + string.Join(", ", repository.GetAll().Select(o => o.Name)));

            // Name is required, so this Commit throws, and the first validation message of the
            // first failing entity is printed.
            repository.Insert(new OrganizationStructure { ParentId = head.OrganizationStructureId });
            try
            {
                unitOfWork.Commit();
            }
            catch (DbEntityValidationException ex)
            {
                Console.WriteLine("Commit without Name: " + ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage);
            }
        }
    }
}
