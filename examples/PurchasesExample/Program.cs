// The host's part: configuration, AddPurchasesDal and the migrations, then every job once.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository;
using Sellerix.Purchases.DAL.Repository.Base;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.Extensions;
using Sellerix.Purchases.Global.Common.Enums;

#pragma warning disable CS0618 // Query and CreateOrUpdate are obsolete but still served.

// Only environment variables are read, so the connection string that AddPurchasesDal needs must
// come from a variable such as ConnectionStrings__PurchaseEntities. The provider turns the double
// underscore into a colon.
var configuration = new ConfigurationBuilder().AddEnvironmentVariables().Build();
var services = new ServiceCollection();
services.AddPurchasesDal(configuration);
using var provider = services.BuildServiceProvider();
// Everything below is resolved from this one scope, so the repositories and the unit of work share
// one scoped context, and SaveChanges writes what the repositories added.
using var scope = provider.CreateScope();
var context = scope.ServiceProvider.GetRequiredService<NpgsqlEFContext>();
// Applies InitialCreate first, because the jobs below need the dbo tables to exist.
context.Database.Migrate();

var purchases = scope.ServiceProvider.GetRequiredService<IPurchaseRepository>();
var subscriptions = scope.ServiceProvider.GetRequiredService<ISubsriptionPurchaseRepository>();
var unitOfWork = scope.ServiceProvider.GetRequiredService<IPurchaseUnitOfWork>();
string Ids(IEnumerable<Purchase> rows) => string.Join(", ", rows.Select(x => x.Id).Order());

// Create only adds the rows. Their ids are printed after SaveChanges, once the identity column has
// filled them.
var made = new[]
{
    purchases.Create(1, (short)PurchaseSystemType.GooglePlay, PurchaseStatusType.Completed, "receipt-1", "A1", "ok", "coins", "100 coins", 0.99f, "0.99", 100),
    purchases.Create(1, (short)PurchaseSystemType.AppStore, PurchaseStatusType.Pending, "receipt-2", "B2", "ok", "gems", "10 gems", 1.99f, "1.99", 200),
    purchases.Create(2, (short)PurchaseSystemType.AppStore, PurchaseStatusType.Completed, "receipt-3", "C3", "ok", "coins", "500 coins", 4.99f, "4.99", 300),
};
unitOfWork.SaveChanges();
Console.WriteLine($"1 Create: saved purchases {Ids(made)}");

var updated = await purchases.CreateOrUpdateAsync(made[1].Id, status: PurchaseStatusType.Completed);
// Id -1 matches no row, so a purchase with user 3 and default fields is added. Its id comes from
// the database, not from -1.
var added = purchases.CreateOrUpdate(-1, userId: 3);
unitOfWork.SaveChanges();
Console.WriteLine($"2 CreateOrUpdate: purchase {updated.Id} is {updated.Status}; unknown id -1 added purchase {added.Id}");

Console.WriteLine($"3 Query(userId: 1): {Ids(purchases.Query(userId: 1))}");

var byTransactions = purchases.GetListByParameters("a1, B2;c3");
// Both bounds are inclusive, so AppStore purchases created at 200 and 300 match. The purchase
// added for id -1 has system 0 and Created 0, so it does not.
var byFilters = purchases.GetListByParameters(purchaseSystemTypes: new() { PurchaseSystemType.AppStore }, completedOnFrom: 200, completedOnTo: 300);
Console.WriteLine($"4 GetListByParameters: \"a1, B2;c3\" gives {Ids(byTransactions)}; AppStore, Created 200..300 gives {Ids(byFilters)}");

var match = purchases.GetByTypeAndReceipt(PurchaseSystemType.AppStore, "receipt-3");
var none = purchases.GetByTypeAndReceipt(PurchaseSystemType.GooglePlay, "receipt-3");
Console.WriteLine($"5 GetByTypeAndReceipt: AppStore receipt-3 gives {match?.Id}; GooglePlay receipt-3 gives {none?.Id.ToString() ?? "null"}");

var untracked = purchases.GetAsNoTracking().ToList();
Console.WriteLine($"6 GetAsNoTracking: {untracked.Count} rows, tracked: {untracked.Any(x => context.Entry(x).State != EntityState.Detached)}");

subscriptions.Create(1, made[0].Id, 1000);
subscriptions.CreateOrUpdate(2, made[2].Id, 2000);
// The key (2, made[2].Id) is used again before saving, so the unsaved row must be found and set to
// 3000, because the context cannot track two entities with one key.
subscriptions.CreateOrUpdate(2, made[2].Id, 3000);
unitOfWork.SaveChanges();
// After saving, the stored row changes to 4000, so the list shows (1, made[0], 1000) and (2,
// made[2], 4000).
await subscriptions.CreateOrUpdateAsync(2, made[2].Id, 4000);
unitOfWork.SaveChanges();
var rows = subscriptions.Query().AsNoTracking().OrderBy(x => x.UserId).Select(x => $"({x.UserId}, {x.PurchaseId}, {x.ExpiredAt})");
Console.WriteLine($"7 Subscriptions (user, purchase, expiredAt): {string.Join(", ", rows)}");

// The dictionary keys become the @price and @userId placeholders. Only made[2] belongs to user 2,
// so one row changes.
var changed = context.ExecuteSqlCommand("UPDATE dbo.\"Purchases\" SET \"Price\" = @price WHERE \"UserId\" = @userId",
    new Dictionary<string, object> { ["price"] = "0.00", ["userId"] = 2L });
Console.WriteLine($"8 ExecuteSqlCommand: {changed} row(s) changed; free now: {Ids(purchases.GetAsNoTracking().Where(x => x.Price == "0.00"))}");
