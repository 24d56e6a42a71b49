/*
 * Generic data-access contract for one entity type TEntity keyed by TK, covering lookups, LINQ
 * queries, raw SQL, writes and counts. In the example and tests, Insert, Update and Delete only
 * stage changes that a separate IUnitOfWork.Commit writes. InsertAndGetId hands back a key that
 * can be used before that Commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DALTATOArchitectureBase.Domain.Repositories
{
    public interface IRepositoryAdditional<TEntity, TK>
        where TEntity : class
    {
        string DbConnectionString { get; }

        IList<TEntity> GetByProc(string procName, Dictionary<string, object> parameters);

        /// <summary>
        /// The tests pass a SELECT in query, a WHERE fragment such as "ParentId = {0}" in
        /// conditions, and the placeholder values in parameters.
        /// </summary>
        IList<TEntity> GetSql(string query, string conditions, params object[] parameters);

        TEntity GetById(TK id);

        TEntity GetById(string id);

        TEntity Single(Expression<Func<TEntity, bool>> predicate);

        TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predicate);

        IList<TEntity> GetAllList();

        IList<TEntity> GetAllList(Expression<Func<TEntity, bool>> predicate);

        IQueryable<TEntity> GetAll();

        IQueryable<TEntity> GetAllIncluding(params Expression<Func<TEntity, object>>[] propertySelectors);

        IQueryable<TEntity> Get(Expression<Func<TEntity, bool>> predicate, params Expression<Func<TEntity, object>>[] propertySelectors);

        TEntity Insert(TEntity entity);

        void Insert(IEnumerable<TEntity> entities);

        void InsertOrUpdate(IEnumerable<TEntity> entities);

        TEntity InsertAndGetId(TEntity entity);

        TEntity Update(TEntity entity);

        IEnumerable<TEntity> Update(IEnumerable<TEntity> entities);

        /// <summary>
        /// The tests show that only the named properties are written; other changed values, even on
        /// an entity the context already tracks, stay as stored.
        /// </summary>
        TEntity Update(TEntity entity, params string[] modifiedProperties);

        void Delete(TEntity entity);

        void Delete(TK id);

        void Delete(Expression<Func<TEntity, bool>> predicate);

        int Count();

        int Count(Expression<Func<TEntity, bool>> predicate);

        bool Any();

        bool Any(Expression<Func<TEntity, bool>> predicate);

        bool All(Expression<Func<TEntity, bool>> predicate);
    }
}
