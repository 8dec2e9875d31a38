/*
 * Specializes the generic repository library for NpgsqlEFContext; one constructor takes no
 * arguments, the other hands a supplied context to the base.
 */
using Sellerix.DAL.Repositories;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;

namespace Sellerix.Purchases.DAL.Repository.NpgsqlEF.Repositories
{
    public class RepositoryLibrary : RepositoryLibrary<NpgsqlEFContext>
    {
        public RepositoryLibrary ()
        {
        }

        public RepositoryLibrary (NpgsqlEFContext context) : base (context)
        {
        }
    }
}
