/*
 * Binds the generic Repository base to OrganizationStructure with long keys and adds nothing of
 * its own.
 */
using BelvaNo.Contexts;
using BelvaNo.Example.Entities;
using BelvaNo.Repositories;

namespace BelvaNo.Example.Repositories
{
    public class OrganizationStructureRepository : Repository<OrganizationStructure, long>
    {
        public OrganizationStructureRepository(DbContextBase context) : base(context)
        {
        }
    }
}
