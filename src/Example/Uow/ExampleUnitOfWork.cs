/*
 * UnitOfWork over the given context, with all of its behavior coming from the base.
 */
using BelvaNo.Contexts;
using BelvaNo.Uow;

namespace BelvaNo.Example.Uow
{
    public class ExampleUnitOfWork : UnitOfWork
    {
        public ExampleUnitOfWork(DbContextBase context) : base(context)
        {
        }
    }
}
