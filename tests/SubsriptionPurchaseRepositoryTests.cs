/*
 * Tests the subscription-purchase repository against a database, in both of its tests seeding real
 * purchases first and giving each subscription row a user id, a seeded purchase id and an expiry.
 * Each step opens its own scope and calls Save before leaving it, so reads in a later scope see
 * what was written. Rows reads back through a chosen Query call and reduces the result to sorted
 * tuples that the assertions compare.
 */
using Microsoft.Extensions.DependencyInjection;
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository;
using Sellerix.Purchases.Global.Common.Enums;
using Xunit;

#pragma warning disable CS0618 // Query and CreateOrUpdate are obsolete but still served.

namespace Sellerix.Purchases.DAL.Tests;

public class SubsriptionPurchaseRepositoryTests : PurchasesDatabase
{
    private static ISubsriptionPurchaseRepository Subscriptions(IServiceScope scope) =>
        scope.ServiceProvider.GetRequiredService<ISubsriptionPurchaseRepository>();

    private long[] SeedPurchases(int count)
    {
        using var scope = Scope();
        var purchases = Enumerable.Range(0, count)
            .Select(_ => scope.ServiceProvider.GetRequiredService<IPurchaseRepository>()
                .Create(1, 1, PurchaseStatusType.Completed, null, null, null, null, null, 0, null, 0))
            .ToList();
        Save(scope);
        return purchases.Select(x => x.Id).ToArray();
    }

    private List<(long, long, int)> Rows(Func<ISubsriptionPurchaseRepository, IQueryable<SubsriptionPurchase>> query)
    {
        using var scope = Scope();
        // Order sorts the tuples by user, then purchase, then expiry, so assertions do not depend
        // on the order the rows come back in.
        return query(Subscriptions(scope)).AsEnumerable().Select(x => (x.UserId, x.PurchaseId, x.ExpiredAt)).Order().ToList();
    }

    [Fact]
    public void CreatedRowsAreQueriedByUserPurchaseAndExpiry()
    {
        var purchases = SeedPurchases(2);
        using (var scope = Scope())
        {
            Subscriptions(scope).Create(1, purchases[0], 100);
            Subscriptions(scope).Create(1, purchases[1], 200);
            Subscriptions(scope).Create(2, purchases[0], 200);
            Save(scope);
        }

        Assert.Equal(3, Rows(x => x.Query()).Count);
        // Filtering by user 1 keeps its two rows, with expiries 100 and 200, and drops user 2's
        // row.
        Assert.Equal(new[] { (1L, purchases[0], 100), (1L, purchases[1], 200) }, Rows(x => x.Query(userId: 1)));
        Assert.Equal(new[] { (1L, purchases[0], 100), (2L, purchases[0], 200) }, Rows(x => x.Query(purchaseId: purchases[0])));
        // Combining filters narrows the result: purchases[0] alone matches users 1 and 2, and
        // adding expiry 200 leaves only user 2.
        Assert.Equal(new[] { (2L, purchases[0], 200) }, Rows(x => x.Query(purchaseId: purchases[0], expiredAt: 200)));
    }

    [Fact]
    public async Task CreateOrUpdateKeepsOneRowForAUserAndPurchase()
    {
        var purchase = SeedPurchases(1)[0];
        using (var scope = Scope())
        {
            Subscriptions(scope).CreateOrUpdate(1, purchase, 100);
            Subscriptions(scope).CreateOrUpdate(1, purchase, 200);
            Save(scope);
            await Subscriptions(scope).CreateOrUpdateAsync(1, purchase, 300);
            Save(scope);
        }
        // Three writes for user 1 and the same purchase leave a single row holding the last
        // expiry, 300.
        Assert.Equal(new[] { (1L, purchase, 300) }, Rows(x => x.Query()));

        using (var scope = Scope())
        {
            // With no expiry given, the existing row keeps 300, as the assertion below expects.
            await Subscriptions(scope).CreateOrUpdateAsync(1, purchase);
            Subscriptions(scope).CreateOrUpdate(2, purchase, 400);
            Save(scope);
        }
        Assert.Equal(new[] { (1L, purchase, 300), (2L, purchase, 400) }, Rows(x => x.Query()));
    }
}
