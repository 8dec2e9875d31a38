/*
 * Checks what AddPurchasesDal and the migration set up. The base class is told not to migrate, so
 * the first test runs with no schema; it works because Create only tracks entities. The second
 * test runs Migrate itself, then checks the constraints it made and the cascade from Purchases to
 * SubsriptionPurchases.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository;
using Sellerix.Purchases.DAL.Repository.Base;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.Repositories;
using Sellerix.Purchases.Global.Common.Enums;
using Xunit;

namespace Sellerix.Purchases.DAL.Tests;

public class SetupTests() : PurchasesDatabase(migrate: false)
{
    [Fact]
    public void AddPurchasesDalJoinsTheRepositoriesToTheUnitOfWorkOfTheScope()
    {
        using var scope = Scope();
        var purchases = scope.ServiceProvider.GetRequiredService<IPurchaseRepository>();
        var subscriptions = scope.ServiceProvider.GetRequiredService<ISubsriptionPurchaseRepository>();
        var unitOfWork = scope.ServiceProvider.GetRequiredService<IPurchaseUnitOfWork>();

        Assert.IsType<PurchaseRepository>(purchases);
        Assert.IsType<SubsriptionPurchaseRepository>(subscriptions);
        var purchase = purchases.Create(1, 1, PurchaseStatusType.Pending, null, null, null, null, null, 0, null, 0);
        var subscription = subscriptions.Create(1, 0, 0, purchase);
        // The scope's unit of work is a DbContext. Both new entities appear in its tracker, which
        // shows that both repositories add to that same context.
        var tracker = ((DbContext)unitOfWork).ChangeTracker;
        Assert.Same(purchase, tracker.Entries<Purchase>().Single().Entity);
        Assert.Same(subscription, tracker.Entries<SubsriptionPurchase>().Single().Entity);
    }

    [Fact]
    public void MigrateCreatesTheSchemaAndDeletingAPurchaseDeletesItsSubscriptionRows()
    {
        using (var scope = Scope())
        {
            var context = scope.ServiceProvider.GetRequiredService<NpgsqlEFContext>();
            context.Database.Migrate();
            // SqlQueryRaw<string> reads a single column named Value. Ordinal order puts
            // __EFMigrationsHistory last, because '_' sorts after capital letters.
            var constraints = context.Database.SqlQueryRaw<string>(
                "SELECT table_name || ' ' || constraint_type || ' ' || constraint_name AS \"Value\" FROM information_schema.table_constraints WHERE table_schema = 'dbo' AND constraint_type IN ('PRIMARY KEY', 'FOREIGN KEY')")
                .AsEnumerable().Order(StringComparer.Ordinal);
            Assert.Equal(new[]
            {
                "Purchases PRIMARY KEY PK_dbo.Purchases",
                "SubsriptionPurchases FOREIGN KEY FK_SubsriptionPurchases_Purchases_PurchaseId",
                "SubsriptionPurchases PRIMARY KEY PK_dbo.SubsriptionPurchases",
                "__EFMigrationsHistory PRIMARY KEY PK___EFMigrationsHistory",
            }, constraints);
        }

        long id;
        using (var scope = Scope())
        {
            var purchase = scope.ServiceProvider.GetRequiredService<IPurchaseRepository>()
                .Create(7, 1, PurchaseStatusType.Completed, "receipt", "t1", null, "pack", null, 1.5f, "1.99", 100);
            // Purchase id 0 is passed with the new purchase linked. After Save the row carries
            // that purchase's database id, which the next scope checks.
            scope.ServiceProvider.GetRequiredService<ISubsriptionPurchaseRepository>().Create(7, 0, 200, purchase);
            Save(scope);
            id = purchase.Id;
        }

        using (var scope = Scope())
        {
            var context = scope.ServiceProvider.GetRequiredService<NpgsqlEFContext>();
            Assert.Equal(id, context.SubsriptionPurchases.Single().PurchaseId);
            // ExecuteDelete deletes in SQL without the change tracker, so the subscription row can
            // only vanish through the foreign key's cascade.
            context.Purchases.Where(x => x.Id == id).ExecuteDelete();
            Assert.Empty(context.SubsriptionPurchases);
        }
    }
}
