/*
 * Adds to IEFDbContext two Entity Framework sets, SubsriptionPurchase and Purchase rows, that
 * callers query and change through this context.
 */
using Microsoft.EntityFrameworkCore;
using Sellerix.DAL.Repositories.Core.DbHelper;
using Sellerix.Purchases.DAL.Models;

namespace Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers
{
    // Context Declaration
    public interface INpgsqlEFContext : IEFDbContext
    {
        DbSet<SubsriptionPurchase> SubsriptionPurchases { get; set; }
        DbSet<Purchase> Purchases { get; set; }
    }
}
