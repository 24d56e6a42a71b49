/*
 * xUnit tests of the repository and unit of work against a SQLite file unique to each test-class
 * instance. The constructor seeds Head office, with Sales and Finance as its children, through a
 * throwaway context. It then opens the long-lived _context that the tests use. Dispose closes that
 * context and deletes the file. Saved reads through yet another context, so assertions see what
 * reached the file rather than objects _context holds.
 */
using System;
using System.Data.Entity.Validation;
using System.IO;
using System.Linq;
using BelvaNo.Example.Contexts;
using BelvaNo.Example.Entities;
using BelvaNo.Example.Repositories;
using BelvaNo.Example.Uow;
using DALTATOArchitectureBase.Domain.Repositories;
using DALTATOArchitectureBase.Domain.Uow;
using Xunit;

namespace BelvaNo.Tests
{
    public class RepositoryTests : IDisposable
    {
        /// <summary>
        /// A GUID file name in the temp folder keeps each test's data apart, since xUnit builds a
        /// new instance for every test.
        /// </summary>
        private readonly string _connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly ExampleContext _context;
        private readonly IRepositoryAdditional<OrganizationStructure, long> _repository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly long _headId;
        private readonly long _salesId;
        private readonly long _financeId;

        public RepositoryTests()
        {
            // Seeding happens in a separate context that is disposed before the tests run, so
            // _context starts with nothing loaded and sees only what is stored.
            using (var context = new ExampleContext(_connectionString))
            {
                context.CreateSchema();
                var repository = new OrganizationStructureRepository(context);
                // InsertAndGetId supplies the head's key at once, so the departments can point at
                // it before Commit.
                _headId = repository.InsertAndGetId(new OrganizationStructure { Name = "Head office" }).OrganizationStructureId;
                var sales = new OrganizationStructure { Name = "Sales", ParentId = _headId };
                var finance = new OrganizationStructure { Name = "Finance", ParentId = _headId };
                repository.Insert(new[] { sales, finance });
                new ExampleUnitOfWork(context).Commit();
                // The department keys are read only after Commit, once the database has assigned
                // them.
                _salesId = sales.OrganizationStructureId;
                _financeId = finance.OrganizationStructureId;
            }
            _context = new ExampleContext(_connectionString);
            _repository = new OrganizationStructureRepository(_context);
            _unitOfWork = new ExampleUnitOfWork(_context);
        }

        public void Dispose()
        {
            _context.Dispose();
            // Strips the Data Source= prefix to get back the file path.
            File.Delete(_connectionString.Substring("Data Source=".Length));
        }

        private OrganizationStructure Saved(long id)
        {
            using (var context = new ExampleContext(_connectionString))
            {
                return new OrganizationStructureRepository(context).GetById(id);
            }
        }

        [Fact]
        public void OpensOnTheConnectionStringWithLazyLoadingOff()
        {
            Assert.Equal(_connectionString, _repository.DbConnectionString);
            // Without an include, Parent stays null, which shows that navigation properties are
            // not lazily loaded.
            Assert.Null(_repository.GetAll().Single(o => o.Name == "Sales").Parent);
            Assert.Equal("Head office", _repository.GetAllIncluding(o => o.Parent).Single(o => o.Name == "Sales").Parent.Name);
        }

        [Fact]
        public void InsertsAndSaves()
        {
            Assert.Equal("Head office", Saved(_headId).Name);
            // The test expects the rows back in insertion order.
            Assert.Equal(new[] { "Head office", "Sales", "Finance" }, _repository.GetAllList().Select(o => o.Name));
        }

        [Fact]
        public void Reads()
        {
            Assert.Equal("Head office", _repository.Get(o => o.Name == "Finance", o => o.Parent).Single().Parent.Name);
            Assert.Equal(_financeId, _repository.Single(o => o.Name == "Finance").OrganizationStructureId);
            // FirstOrDefault yields null when no row matches.
            Assert.Null(_repository.FirstOrDefault(o => o.Name == "Legal"));
            Assert.Equal(2, _repository.GetAllList(o => o.ParentId == _headId).Count);
        }

        [Fact]
        public void CountsAndControls()
        {
            Assert.Equal(3, _repository.Count());
            Assert.Equal(1, _repository.Count(o => o.ParentId == null));
            Assert.True(_repository.Any());
            Assert.False(_repository.Any(o => o.Name == "Legal"));
            Assert.True(_repository.All(o => o.Name != ""));
        }

        [Fact]
        public void GetSqlReturnsTheMatchingRows()
        {
            // conditions holds a WHERE fragment whose {0} is filled from the trailing parameters,
            // here the head's key.
            var rows = _repository.GetSql("SELECT * FROM OrganizationStructure", "ParentId = {0}", _headId);

            Assert.Equal(new[] { "Sales", "Finance" }, rows.Select(o => o.Name));
        }

        [Fact]
        public void Updates()
        {
            // Both calls carry only the head's key and a Name. The second one wins, so
            // Headquarters is what is stored after the single Commit.
            _repository.Update(new OrganizationStructure { OrganizationStructureId = _headId, Name = "Main office" }, "Name");
            _repository.Update(new OrganizationStructure { OrganizationStructureId = _headId, Name = "Headquarters" });
            var departments = _repository.GetAll().Where(o => o.ParentId != null).ToList();
            departments.ForEach(o => o.Name += " department");
            // The departments were loaded through _context, and one Update call followed by one
            // Commit renames both of them.
            _repository.Update(departments);
            _unitOfWork.Commit();

            Assert.Equal("Headquarters", Saved(_headId).Name);
            Assert.Equal("Finance department", Saved(_financeId).Name);

            var head = _repository.GetById(_headId);
            head.Name = "Main office";
            // ParentId changes too, but naming only Name makes Update write just that property, so
            // the stored ParentId stays null.
            head.ParentId = _salesId;
            _repository.Update(head, "Name");
            _unitOfWork.Commit();

            Assert.Equal("Main office", Saved(_headId).Name);
            Assert.Null(Saved(_headId).ParentId);
        }

        [Fact]
        public void InsertOrUpdateUpdatesTheExistingKeyAndAddsTheNew()
        {
            // The first item has an existing key and is updated. The second has the default key 0
            // and is added.
            _repository.InsertOrUpdate(new[]
            {
                new OrganizationStructure { OrganizationStructureId = _headId, Name = "Headquarters" },
                new OrganizationStructure { Name = "Legal", ParentId = _headId }
            });
            _unitOfWork.Commit();

            Assert.Equal("Headquarters", Saved(_headId).Name);
            Assert.True(_repository.Any(o => o.Name == "Legal"));
        }

        [Fact]
        public void Deletes()
        {
            _repository.Delete(_repository.GetAll().Single(o => o.Name == "Finance"));
            _repository.Delete(_salesId);
            // Deleting a key with no matching row is accepted, by both Delete and the later
            // Commit, without an error.
            _repository.Delete(999L);
            // The predicate removes the root, so no rows are left after the one Commit.
            _repository.Delete(o => o.ParentId == null);
            _unitOfWork.Commit();

            Assert.False(_repository.Any());
        }

        [Fact]
        public void CommitRefusesAnEntityWithoutItsName()
        {
            _repository.Insert(new OrganizationStructure { ParentId = _headId });

            Assert.Throws<DbEntityValidationException>(() => _unitOfWork.Commit());
            // Count still reads three, so the failed Commit wrote nothing.
            Assert.Equal(3, _repository.Count());
        }
    }
}
