/*
 * Reads and writes Purchase rows in the scope's context. Writes only reach the database when
 * IPurchaseUnitOfWork saves, and the tests always save after calling them.
 */
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository.Base;
using Sellerix.Purchases.Global.Common.Enums;

namespace Sellerix.Purchases.DAL.Repository;

public interface IPurchaseRepository : IPurchasesRepository
{
    Purchase Create(long userId, short purchaseSystem, PurchaseStatusType status, string receipt, string transactionId, string response, string packageId, string packageInfo, float hardPrice, string price, int created);

    [Obsolete("Please use 'CreateOrUpdateAsync'")]
    Purchase CreateOrUpdate(long id, long? userId = null, short? purchaseSystem = null, PurchaseStatusType? status = null, string receipt = null, string transactionId = null, string response = null, string packageId = null, string packageInfo = null, float? hardPrice = null, string price = null, int? created = null);

    /// <summary>
    /// The tests expect a found id to change only the arguments that are not null. They expect an
    /// unknown id to add a purchase with just those fields, with its id then assigned by the
    /// database.
    /// </summary>
    Task<Purchase> CreateOrUpdateAsync(long id, long? userId = null, short? purchaseSystem = null, PurchaseStatusType? status = null, string receipt = null, string transactionId = null, string response = null, string packageId = null, string packageInfo = null, float? hardPrice = null, string price = null, int? created = null, CancellationToken? cancellationToken = null);

    /// <summary>
    /// Each argument that is not null adds an equality test, and all of them must hold. With no
    /// arguments every row returns; in the tests userId 1 with created 20 returns none.
    /// </summary>
    [Obsolete("Please move all query logic to partial Repository file")]
    IQueryable<Purchase> Query(long? id = null, long? userId = null, short? purchaseSystem = null, PurchaseStatusType? status = null, string receipt = null, string transactionId = null, string response = null, string packageId = null, string packageInfo = null, float? hardPrice = null, string price = null, int? created = null);

    IQueryable<Purchase> GetAsNoTracking();

    /// <summary>
    /// In the tests a non-empty transactionIdFilter is split at spaces, commas, semicolons, slashes
    /// and line breaks, matched without case, and overrides every other filter. An empty string or
    /// empty lists filter nothing, and both ranges include their ends.
    /// </summary>
    List<Purchase> GetListByParameters(string transactionIdFilter = null, long? userId = null, List<string> shopItemTypes = null, List<PurchaseSystemType> purchaseSystemTypes = null, List<PurchaseStatusType> purchaseStatusTypes = null, int? completedOnFrom = null, int? completedOnTo = null, long? idFrom = null, long? idTo = null);

    Purchase GetByTypeAndReceipt(PurchaseSystemType purchaseSystem, string receipt);
}
