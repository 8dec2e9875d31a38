/*
 * Checks each IPurchaseRepository method against a real PostgreSQL database. Every test seeds rows
 * in one scope and saves them, then reads in a new scope, so the answers come from the database
 * and not from entities the seeding context still tracks. Make gives fixed values to every column
 * a test does not set, so results can only differ through the values the test chose.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;
using Sellerix.Purchases.Global.Common.Enums;
using Xunit;

#pragma warning disable CS0618 // Query and CreateOrUpdate are obsolete but still served.

namespace Sellerix.Purchases.DAL.Tests;

public class PurchaseRepositoryTests : PurchasesDatabase
{
    private static IPurchaseRepository Purchases(IServiceScope scope) =>
        scope.ServiceProvider.GetRequiredService<IPurchaseRepository>();

    /// <summary>
    /// Saves purchases made by each call of <paramref name="create"/> and returns them.
    /// </summary>
    private Purchase[] Seed(params Func<IPurchaseRepository, Purchase>[] create)
    {
        // All calls use one scope, so a single Save inserts every row and fills their ids in the
        // returned objects.
        using var scope = Scope();
        var purchases = create.Select(x => x(Purchases(scope))).ToArray();
        Save(scope);
        return purchases;
    }

    private static Func<IPurchaseRepository, Purchase> Make(long userId, PurchaseSystemType system = PurchaseSystemType.GooglePlay,
        PurchaseStatusType status = PurchaseStatusType.Completed, string transactionId = null, string packageId = "pack", int created = 100,
        string receipt = "receipt") =>
        repository => repository.Create(userId, (short)system, status, receipt, transactionId, "response", packageId, "info", 1.5f, "1.99", created);

    private List<long> Ids(Func<IPurchaseRepository, IEnumerable<Purchase>> query)
    {
        // Each query gets a new scope, so entities tracked by another scope cannot answer it.
        using var scope = Scope();
        // Ids are sorted, and the tests compare them with seed order, so they expect ids to rise
        // in the order the rows were created.
        return query(Purchases(scope)).Select(x => x.Id).Order().ToList();
    }

    [Fact]
    public void CreatedPurchasesAreSavedWithEveryFieldAndDatabaseIds()
    {
        var saved = Seed(
            x => x.Create(5, (short)PurchaseSystemType.AppStore, PurchaseStatusType.Refunded, "receipt", "T-1", "response", "pack", "info", 2.5f, "2.99", 1700000000),
            Make(6));

        Assert.True(saved[0].Id > 0);
        Assert.NotEqual(saved[0].Id, saved[1].Id);
        using var scope = Scope();
        // Strict equivalence compares every public property, Id included, so any column that
        // Create or the mapping drops fails here.
        Assert.Equivalent(saved, Purchases(scope).GetAsNoTracking().OrderBy(x => x.Id).ToList(), strict: true);
    }

    [Fact]
    public async Task CreateOrUpdateChangesOnlyTheGivenFieldsOrAddsADefaultPurchase()
    {
        var existing = Seed(Make(5))[0];
        Purchase added;
        using (var scope = Scope())
        {
            await Purchases(scope).CreateOrUpdateAsync(existing.Id, status: PurchaseStatusType.Refunded, price: "0");
            // No row has this id, so a default purchase with user 9 is added under the next
            // identity value, not under existing.Id + 100.
            added = Purchases(scope).CreateOrUpdate(existing.Id + 100, userId: 9);
            Save(scope);
        }

        existing.Status = PurchaseStatusType.Refunded;
        existing.Price = "0";
        Assert.True(added.Id > existing.Id && added.Id != existing.Id + 100);
        using var check = Scope();
        // The expected added row has only Id and UserId set, so every other column must have kept
        // its default.
        Assert.Equivalent(new[] { existing, new Purchase { Id = added.Id, UserId = 9 } },
            Purchases(check).GetAsNoTracking().OrderBy(x => x.Id).ToList(), strict: true);
    }

    [Fact]
    public void QueryFiltersByEachGivenArgumentAndReturnsAllWithNone()
    {
        var saved = Seed(
            x => x.Create(1, 1, PurchaseStatusType.Completed, "r1", "t1", "s1", "p1", "i1", 1f, "1", 10),
            x => x.Create(2, 2, PurchaseStatusType.Pending, "r2", "t2", "s2", "p2", "i2", 2f, "2", 20));
        var first = saved[0].Id;

        Assert.Equal(saved.Select(x => x.Id), Ids(x => x.Query()));
        // Every field differs between the two rows, so each single filter must return just the
        // first row.
        Assert.All(new Func<IPurchaseRepository, IEnumerable<Purchase>>[]
        {
            x => x.Query(id: first), x => x.Query(userId: 1), x => x.Query(purchaseSystem: 1),
            x => x.Query(status: PurchaseStatusType.Completed), x => x.Query(receipt: "r1"), x => x.Query(transactionId: "t1"),
            x => x.Query(response: "s1"), x => x.Query(packageId: "p1"), x => x.Query(packageInfo: "i1"),
            x => x.Query(hardPrice: 1f), x => x.Query(price: "1"), x => x.Query(created: 10),
        }, query => Assert.Equal(new[] { first }, Ids(query)));
        // Filters combine: user 1 has Created 10, not 20, so nothing matches.
        Assert.Empty(Ids(x => x.Query(userId: 1, created: 20)));
    }

    [Fact]
    public void GetListByParametersMatchesTransactionIdListsWithoutCaseAndIgnoresTheOtherFilters()
    {
        var saved = Seed(Make(1, transactionId: "A1"), Make(1, transactionId: "b2"), Make(1, transactionId: "C3"),
            Make(1, transactionId: "d4"), Make(1));

        // userId 2 and an idFrom at the fifth row would exclude A1, b2 and C3 on their own. Their
        // match shows that these filters are ignored once transaction ids are given.
        Assert.Equal(saved.Take(3).Select(x => x.Id),
            Ids(x => x.GetListByParameters(" a1, B2;c3/\r\n", userId: 2, idFrom: saved[4].Id)));
        Assert.Equal(new[] { saved[3].Id }, Ids(x => x.GetListByParameters("D4")));
    }

    [Fact]
    public void GetListByParametersFiltersByUserPackagesSystemsAndStatuses()
    {
        var saved = Seed(Make(1), Make(2), Make(1, packageId: "other"), Make(1, PurchaseSystemType.AppStore),
            Make(1, status: PurchaseStatusType.Pending));

        // Each row except the first fails exactly one of the four filters.
        Assert.Equal(new[] { saved[0].Id }, Ids(x => x.GetListByParameters(userId: 1, shopItemTypes: new() { "pack" },
            purchaseSystemTypes: new() { PurchaseSystemType.GooglePlay }, purchaseStatusTypes: new() { PurchaseStatusType.Completed })));
        // An empty string and empty lists count as no filter, so all five rows come back.
        Assert.Equal(saved.Select(x => x.Id), Ids(x => x.GetListByParameters("", shopItemTypes: new(),
            purchaseSystemTypes: new(), purchaseStatusTypes: new())));
    }

    [Fact]
    public void GetListByParametersBoundsAreInclusive()
    {
        var saved = Seed(Make(1, created: 100), Make(1, created: 200), Make(1, created: 300));
        var ids = saved.Select(x => x.Id).ToArray();

        Assert.Equal(ids[..2], Ids(x => x.GetListByParameters(completedOnFrom: 100, completedOnTo: 200)));
        Assert.Equal(ids[1..], Ids(x => x.GetListByParameters(idFrom: ids[1], idTo: ids[2])));
        Assert.Equal(new[] { ids[1] }, Ids(x => x.GetListByParameters(completedOnFrom: 200, completedOnTo: 200, idFrom: ids[1], idTo: ids[1])));
        // A reversed id range is not swapped and matches nothing.
        Assert.Empty(Ids(x => x.GetListByParameters(idFrom: ids[2], idTo: ids[1])));
    }

    [Fact]
    public void GetByTypeAndReceiptGivesTheMatchOrNull()
    {
        var saved = Seed(Make(1, receipt: "r1"), Make(1, PurchaseSystemType.AppStore, receipt: "r1"));

        using var scope = Scope();
        // Both rows have receipt r1, so only the system picks the AppStore row.
        Assert.Equal(saved[1].Id, Purchases(scope).GetByTypeAndReceipt(PurchaseSystemType.AppStore, "r1").Id);
        Assert.Null(Purchases(scope).GetByTypeAndReceipt(PurchaseSystemType.AppStore, "r2"));
    }

    [Fact]
    public void GetAsNoTrackingLeavesTheRowsUntracked()
    {
        Seed(Make(1), Make(2));

        using var scope = Scope();
        Assert.Equal(2, Purchases(scope).GetAsNoTracking().ToList().Count);
        // Reading without tracking leaves this scope's change tracker empty.
        Assert.Empty(scope.ServiceProvider.GetRequiredService<NpgsqlEFContext>().ChangeTracker.Entries());
    }

    [Fact]
    public void ExecuteSqlCommandRunsNamedParametersThroughTheContext()
    {
        var saved = Seed(Make(1), Make(2));

        using (var scope = Scope())
        {
            var context = scope.ServiceProvider.GetRequiredService<NpgsqlEFContext>();
            // The dictionary keys name the @price and @id placeholders, and the result is the
            // count of changed rows.
            Assert.Equal(1, context.ExecuteSqlCommand("UPDATE dbo.\"Purchases\" SET \"Price\" = @price WHERE \"Id\" = @id",
                new Dictionary<string, object> { ["price"] = "9.99", ["id"] = saved[1].Id }));
        }

        // The row is read back in a new scope, so the price comes from the database.
        Assert.Equal(new[] { saved[1].Id }, Ids(x => x.Query(price: "9.99")));
    }
}
