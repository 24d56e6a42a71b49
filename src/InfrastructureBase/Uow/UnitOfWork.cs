/*
 * Commit writes everything staged in the injected context in one SaveChanges call and returns the
 * number of affected rows.
 */
using System;
using System.Data.Entity.Validation;
using DALTATOArchitectureBase.Domain.Uow;
using BelvaNo.Contexts;

namespace BelvaNo.Uow
{
    public abstract class UnitOfWork : IUnitOfWork
    {
        private readonly DbContextBase _context;
        
        protected UnitOfWork(DbContextBase context)
        {
            _context = context;
        }

        public int Commit()
        {
            try
            {
                // Both catch blocks rethrow, so callers get the exception types SaveChanges
                // raises.
                return _context.SaveChanges();
            }
            catch (DbEntityValidationException dbEx)
            {
                throw dbEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
