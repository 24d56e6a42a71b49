/*
 * Generic Entity Framework repository over one entity set of a shared DbContextBase. Reads query
 * the set or run raw SQL through the context. Insert, Update and Delete mostly stage changes in
 * the context's tracker, and nothing reaches the database until SaveChanges runs. InsertAndGetId
 * calls SaveChanges itself, and a unit of work's Commit can do so for the rest. AttachIfNot lets
 * Update and Delete take entities the context is not yet tracking.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using DALTATOArchitectureBase.Domain.Repositories;
using BelvaNo.Contexts;
using System.Data.SqlClient;

namespace BelvaNo.Repositories
{
    public abstract class Repository<TEntity, TK> : IRepositoryAdditional<TEntity, TK>
        where TEntity : class
    {
        #region Members

        /// <summary>
        /// If a unit of work is given this same context instance, its Commit saves the changes
        /// staged here.
        /// </summary>
        protected readonly DbContextBase Context;
        protected readonly DbSet<TEntity> Table;

        public string DbConnectionString => Context.Database.Connection.ConnectionString;

        #endregion

        #region Constructors

        protected Repository(DbContextBase context)
        {
            Context = context;
            // The set is resolved once, and every method below works on this instance.
            Table = Context.Set<TEntity>();
        }

        #endregion

        #region Read

        public IList<TEntity> GetByProc(string procName, Dictionary<string,object> parameters)
        {
            // Each dictionary key becomes a SqlParameter name, so the SQL's @Id needs a matching
            // key; the sequence is enumerated by ToArray below.
            var pm = parameters.Select(p => new SqlParameter(p.Key, p.Value));
            // A recursive CTE collects every descendant below @Id and stores their ids in a table
            // variable, then the matching OrganizationStructure rows are returned. The anchor
            // selects only children, so @Id's own row is excluded: with 1 parent of 2 and 2 parent
            // of 3, @Id = 1 returns rows 2 and 3.
            StringBuilder sbQuery = new StringBuilder("declare @tblorganizationLevels table(Id int);");
            sbQuery.AppendLine("with organizationLevels as");
            sbQuery.AppendLine("(select OrganizationStructureId from OrganizationStructure where ParentId = @Id");
            sbQuery.AppendLine("union all");
            sbQuery.AppendLine("select org2.OrganizationStructureId from OrganizationStructure org2, organizationLevels");
            sbQuery.AppendLine("where org2.ParentId = organizationLevels.OrganizationStructureId) ");
            // maxrecursion 0 lifts SQL Server's default limit of 100 recursion levels, so deep
            // trees don't abort the query.
            sbQuery.AppendLine("Insert into @tblorganizationLevels select *from organizationLevels option (maxrecursion 0);");
            sbQuery.AppendLine("select* from OrganizationStructure where OrganizationStructureId in (select * from @tblorganizationLevels)");

            // Database.SqlQuery maps columns to TEntity properties by name, and the results are
            // not tracked by the context.
            return Context.Database.SqlQuery<TEntity>(sbQuery.ToString(), pm.ToArray()).ToList();
        }

        public IList<TEntity> GetSql(string query, string conditions, params object[] parameters)
        {
            // Exactly one WHERE is appended before conditions, so query must not already contain
            // one. Parameters bind to placeholders inside conditions.
            return Context.Database.SqlQuery<TEntity>(query + " WHERE " + conditions, parameters).ToList();
        }


        public TEntity GetById(TK id)
        {
            // Find checks entities the context already tracks before querying, and returns null
            // when no row matches.
            return Table.Find(id);
        }

        public TEntity GetById(string id)
        {
            return Table.Find(id);
        }

        public TEntity Single(Expression<Func<TEntity, bool>> predicate)
        {
            // Throws when zero rows, or more than one row, match.
            return Table.Single(predicate);
        }

        public TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predicate)
        {
            return Table.FirstOrDefault(predicate);
        }

        public IList<TEntity> GetAllList()
        {
            return Table.ToList();
        }

        public IList<TEntity> GetAllList(Expression<Func<TEntity, bool>> predicate)
        {
            return Table.Where(predicate).ToList();
        }

        public IQueryable<TEntity> GetAll()
        {
            // Results are not tracked, so edits to them are saved only after they are passed to an
            // Update overload.
            return Table.AsNoTracking();
        }

        public IQueryable<TEntity> GetAllIncluding(params Expression<Func<TEntity, object>>[] propertySelectors)
        {
            // Starts from the untracked query, so included related entities are untracked too.
            IQueryable<TEntity> query = GetAll();
            foreach (var propertySelector in propertySelectors)
            {
                query = query.Include(propertySelector);
            }

            return query;
        }

        public IQueryable<TEntity> Get(Expression<Func<TEntity, bool>> predicate, params Expression<Func<TEntity, object>>[] propertySelectors)
        {
            // Unlike GetAllIncluding, this starts from the tracked set.
            var query = Table.Where(predicate);
            return propertySelectors.Aggregate(query, (current, propertySelector) => current.Include(propertySelector));
        }
        #endregion

        #region Create

        public TEntity Insert(TEntity entity)
        {
            return Table.Add(entity);
        }

        public void Insert(IEnumerable<TEntity> entities)
        {
            Table.AddRange(entities);
        }

        public void InsertOrUpdate(IEnumerable<TEntity> entities)
        {
            // Each entity is looked up by key, then added if absent or copied onto the existing
            // row.
            Table.AddOrUpdate(entities.ToArray());
        }

        public TEntity InsertAndGetId(TEntity entity)
        {
            entity = Insert(entity);
            // Saving fills in database-generated keys before returning, and also writes any other
            // changes pending in the context.
            Context.SaveChanges();
            return entity;
        }

        #endregion

        #region Update

        /// <summary>
        /// Update all entity field
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public TEntity Update(TEntity entity)
        {
            // AddOrUpdate looks the row up by key first, so this overload costs a database query.
            Table.AddOrUpdate(entity);
            return entity;
        }

        /// <summary>
        /// Update all entity'fields
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public IEnumerable<TEntity> Update(IEnumerable<TEntity> entities)
        {
            var entityArray = entities as TEntity[] ?? entities.ToArray();

            foreach (var item in entityArray)
            {
                // Setting Modified attaches a detached entity and flags every property, so all
                // columns are written on save.
                Context.Entry(item).State = EntityState.Modified;
            }

            return entityArray;
        }

        /// <summary>
        /// Update the field belongs to the entity
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="modifiedProperties">Updated properties of the entity</param>
        public virtual TEntity Update(TEntity entity, params string[] modifiedProperties)
        {
            // After attaching, the entry is Unchanged, so only the named properties are written;
            // an unknown name throws.
            AttachIfNot(entity);
            var entry = Context.Entry(entity);
            foreach (var prop in modifiedProperties)
            {
                entry.Property(prop).IsModified = true;
            }

            return entity;
        }

        #endregion

        #region Delete

        public void Delete(TEntity entity)
        {
            // Remove needs a tracked entity, hence the attach.
            AttachIfNot(entity);
            Table.Remove(entity);
        }

        public void Delete(TK id)
        {
            var entity = Table.Find(id);
            // An id with no row is ignored rather than raising.
            if (entity != null)
            {
                Delete(entity);
            }
        }

        public void Delete(Expression<Func<TEntity, bool>> predicate)
        {
            // Matching rows are loaded and tracked, then marked Deleted; the deletes run at save.
            Table.RemoveRange(Table.Where(predicate));
        }

        #endregion

        #region Count Records

        public int Count()
        {
            return Table.Count();
        }

        public int Count(Expression<Func<TEntity, bool>> predicate)
        {
            return Table.Where(predicate).Count();
        }

        #endregion

        #region Control

        public bool Any()
        {
            return Table.Any();
        }

        public bool Any(Expression<Func<TEntity, bool>> predicate)
        {
            return Table.Any(predicate);
        }

        public bool All(Expression<Func<TEntity, bool>> predicate)
        {
            return Table.All(predicate);
        }

        #endregion


        #region Protected Methods

        protected virtual void AttachIfNot(TEntity entity)
        {
            // Contains compares by reference, so another instance with an already tracked key
            // still reaches Attach, which throws.
            if (!Table.Local.Contains(entity))
            {
                Table.Attach(entity);
            }
        }

        #endregion

    }
}
