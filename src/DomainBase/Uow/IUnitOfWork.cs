/*
 * Saves staged repository changes; the example prints the count Commit returns as the number
 * saved.
 */
namespace DALTATOArchitectureBase.Domain.Uow
{
    public interface IUnitOfWork
    {
        int Commit();
    }
}
