/*
 * Stores and looks up Purchase rows through an Entity Framework Core context, building on a
 * generic base repository keyed by a long id. New rows go through the base Add, while the
 * create-or-update methods fetch or create a row by id and then hand every field to the entity's
 * Update. All lookups start from QueryInternal, which adds one equality filter per supplied
 * argument, and GetListByParameters and GetByTypeAndReceipt layer their own filters on top of it.
 * ByPk gives the base class its primary-key predicate.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Sellerix.DAL.Repositories.Core.BaseRepositories;
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;
using Sellerix.Purchases.Global.Common.Enums;

namespace Sellerix.Purchases.DAL.Repository.NpgsqlEF.Repositories;

public class PurchaseRepository : BaseRepository<Purchase, long>, IPurchaseRepository
{
    public PurchaseRepository(NpgsqlEFContext dbContext) : base(dbContext) { }

    /// <summary>
    /// Builds a fully populated Purchase and returns whatever the base Add returns for it.
    /// </summary>
    public Purchase Create(long userId, short purchaseSystem, PurchaseStatusType status, string receipt, string transactionId, string response, string packageId, string packageInfo, float hardPrice, string price, int created) =>
        Add(new Purchase(userId, purchaseSystem, status, receipt, transactionId, response, packageId, packageInfo, hardPrice, price, created));

    // Default purchase
    protected override Purchase CreateDefault(long id)
    {
        // Returns a parameterless Purchase registered through Add; the id argument is not passed
        // into the new entity here.
        return Add(new Purchase());
    }

    [Obsolete("Please use 'CreateOrUpdateAsync'")]
    public Purchase CreateOrUpdate(
        long id,
        long? userId = null,
        short? purchaseSystem = null,
        PurchaseStatusType? status = null,
        string receipt = null,
        string transactionId = null,
        string response = null,
        string packageId = null,
        string packageInfo = null,
        float? hardPrice = null,
        string price = null,
        int? created = null) // Auto-generated method
    {
        var data = FindOrCreate(id);
        // Every argument, nulls included, is forwarded to Update, so how an omitted field is
        // treated is decided by Purchase.Update, not by this method.
        data.Update(userId, purchaseSystem, status, receipt, transactionId, response, packageId, packageInfo, hardPrice, price, created);
        return data;
    }

    public async Task<Purchase> CreateOrUpdateAsync(
        long id,
        long? userId = null,
        short? purchaseSystem = null,
        PurchaseStatusType? status = null,
        string receipt = null,
        string transactionId = null,
        string response = null,
        string packageId = null,
        string packageInfo = null,
        float? hardPrice = null,
        string price = null,
        int? created = null,
        CancellationToken? cancellationToken = null) // Auto-generated method
    {
        // The nullable token is passed straight through to the base lookup; awaiting it first
        // means Update always runs on a found or newly created row.
        var data = await FindOrCreateAsync(id, cancellationToken);
        data.Update(userId, purchaseSystem, status, receipt, transactionId, response, packageId, packageInfo, hardPrice, price, created);
        return data;
    }

    /*
     * If you want to change default behavior for purchase query - just move this inner method inside of partial class 'PurchaseRepository'
     * In auto-generated logic this method has 'private' access modifier because user have to do this on purpose!
     */

    private IQueryable<Purchase> QueryInternal(
        long? id = null,
        long? userId = null,
        short? purchaseSystem = null,
        PurchaseStatusType? status = null,
        string receipt = null,
        string transactionId = null,
        string response = null,
        string packageId = null,
        string packageInfo = null,
        float? hardPrice = null,
        string price = null,
        int? created = null
        ) // Auto-generated method
    {
        // Nothing runs against the database here; each Where below only extends the expression
        // tree until the caller enumerates it.
        var result = DbSet.AsQueryable(); // Simple implementation for selecting from table

        // Filters combine with AND, and a null argument adds no filter at all; for example id 5
        // and userId 7 yields rows matching both.
        if (id.HasValue) result = result.Where(entry => entry.Id == id.Value);
        if (userId.HasValue) result = result.Where(entry => entry.UserId == userId.Value);
        if (purchaseSystem.HasValue) result = result.Where(entry => entry.PurchaseSystem == purchaseSystem.Value);
        if (status.HasValue) result = result.Where(entry => entry.Status == status.Value);
        // Only null skips a string filter, so an empty string still filters for rows whose value
        // equals the empty string.
        if (receipt != null) result = result.Where(entry => entry.Receipt == receipt);
        if (transactionId != null) result = result.Where(entry => entry.TransactionId == transactionId);
        if (response != null) result = result.Where(entry => entry.Response == response);
        if (packageId != null) result = result.Where(entry => entry.PackageId == packageId);
        if (packageInfo != null) result = result.Where(entry => entry.PackageInfo == packageInfo);
        // Compares floats for exact equality.
        if (hardPrice.HasValue) result = result.Where(entry => entry.HardPrice == hardPrice.Value);
        if (price != null) result = result.Where(entry => entry.Price == price);
        if (created.HasValue) result = result.Where(entry => entry.Created == created.Value);

        return result;
    }

    /*
     * Please move all query logic to partial Repository file
     * In auto-generated logic this method has at 'public' access modifier
     */

    [Obsolete("Please move all query logic to partial Repository file")]
    public IQueryable<Purchase> Query(
        long? id = null,
        long? userId = null,
        short? purchaseSystem = null,
        PurchaseStatusType? status = null,
        string receipt = null,
        string transactionId = null,
        string response = null,
        string packageId = null,
        string packageInfo = null,
        float? hardPrice = null,
        string price = null,
        int? created = null) => QueryInternal(id, userId, purchaseSystem, status, receipt, transactionId, response, packageId, packageInfo, hardPrice, price, created);

    // Purchase base overrides

    protected override Expression<Func<Purchase, bool>> ByPk(long id) => x =>
        x.Id == id;

    // Purchase additional methods

    public IQueryable<Purchase> GetAsNoTracking() => this.AsNoTracking();
    
    /// <summary>
    /// Returns a materialised list rather than a query, so every filter is applied in the database
    /// before the results come back.
    /// </summary>
    public List<Purchase> GetListByParameters(string transactionIdFilter = null, long? userId = null, List<string>? shopItemTypes = null, List<PurchaseSystemType>? purchaseSystemTypes = null, List<PurchaseStatusType>? purchaseStatusTypes = null, int? completedOnFrom = null, int? completedOnTo = null, long? idFrom = null, long? idTo = null)
    {
        var result = QueryInternal();
        // When a transaction filter is present the method returns from inside this block, and
        // every other parameter is ignored.
        if (!string.IsNullOrEmpty(transactionIdFilter))
        {
            var separators = new[] { ' ', ',', '/', ';', '\n', '\r' };
            // For example "AB1, cd2;\nEf3" trims and splits into ab1, cd2 and ef3, with empty
            // pieces from repeated separators dropped.
            var transactionIds = transactionIdFilter
                .Trim(separators)
                .Split(separators, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.ToLower().Trim(separators))
                .ToList();
            
            // Lowering both sides makes the match case-insensitive; the in-memory list is sent as
            // a set of values for the database to test against.
            return result.Where(x => transactionIds.Contains(x.TransactionId.ToLower())).ToList();
        }
        if (userId.HasValue)
            result = result.Where(x => x.UserId == userId.Value);
        // An empty list is treated like null and adds no filter.
        if (shopItemTypes is { Count: > 0 })
            result = result.Where(x => shopItemTypes.Contains(x.PackageId));
        if (purchaseSystemTypes is { Count: > 0 })
        {
            // Enum values are cast to short because PurchaseSystem is stored as a short.
            var systems = purchaseSystemTypes.Select(x => (short)x);
            result = result.Where(x => systems.Contains(x.PurchaseSystem));
        }
        if (purchaseStatusTypes is { Count: > 0 })
            result = result.Where(x => purchaseStatusTypes.Contains(x.Status));
        // Both Created bounds are inclusive, so from 100 to 200 keeps rows with Created equal to
        // 100 or 200.
        if (completedOnFrom.HasValue)
            result = result.Where(x => x.Created >= completedOnFrom.Value);
        if (completedOnTo.HasValue)
            result = result.Where(x => x.Created <= completedOnTo.Value);
        // The id range is inclusive at both ends, like the Created range.
        if (idFrom.HasValue)
            result = result.Where(x => x.Id >= idFrom.Value);
        if (idTo.HasValue)
            result = result.Where(x => x.Id <= idTo.Value);
        
        return result.ToList();
    }

    /// <summary>
    /// Matches on both system and receipt; with several matches and no ordering, the row returned
    /// is not fixed by this code, and null comes back when none match.
    /// </summary>
    public Purchase? GetByTypeAndReceipt(PurchaseSystemType purchaseSystem, string receipt) =>
        QueryInternal(purchaseSystem: (short)purchaseSystem, receipt: receipt).FirstOrDefault();
}
