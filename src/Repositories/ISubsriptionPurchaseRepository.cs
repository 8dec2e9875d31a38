/*
 * Reads and writes the rows that tie a user to a purchase. Each method addresses a row by the pair
 * of user id and purchase id, which is its primary key.
 */
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository.Base;

namespace Sellerix.Purchases.DAL.Repository;

public interface ISubsriptionPurchaseRepository : IPurchasesRepository
{
    SubsriptionPurchase Create(long userId, long purchaseId, int expiredAt, Purchase purchase = null);

    [Obsolete("Please use 'CreateOrUpdateAsync'")]
    SubsriptionPurchase CreateOrUpdate(long userId, long purchaseId, int? expiredAt = null, Purchase purchase = null);

    Task<SubsriptionPurchase> CreateOrUpdateAsync(long userId, long purchaseId, int? expiredAt = null, Purchase purchase = null, CancellationToken? cancellationToken = null);

    [Obsolete("Please move all query logic to partial Repository file")]
    IQueryable<SubsriptionPurchase> Query(long? userId = null, long? purchaseId = null, int? expiredAt = null);
}
