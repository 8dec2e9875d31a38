/*
 * xUnit makes a new test class instance for each test, so this base builds a fresh container for
 * every test and, by default, migrates a fresh database. Dispose drops that database again. Scope
 * and Save let tests write and read through separate scopes.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Sellerix.Purchases.DAL.Repository.Base;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.Extensions;

namespace Sellerix.Purchases.DAL.Tests;

/// <summary>
/// Each test gets its own database on the server that ConnectionStrings__PurchaseEntities names,
/// reached through the container that AddPurchasesDal builds.
/// </summary>
public abstract class PurchasesDatabase : IDisposable
{
    protected readonly ServiceProvider Services;

    protected PurchasesDatabase(bool migrate = true)
    {
        // Keeps the server and credentials from the variable and replaces only the database name
        // with a random one, so tests never share rows.
        var connection = new NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("ConnectionStrings__PurchaseEntities"))
        {
            Database = "purchases_test_" + Guid.NewGuid().ToString("N"),
        };
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:PurchaseEntities"] = connection.ConnectionString })
            .Build();
        var services = new ServiceCollection();
        services.AddPurchasesDal(configuration);
        Services = services.BuildServiceProvider();
        if (migrate)
        {
            using var scope = Services.CreateScope();
            scope.ServiceProvider.GetRequiredService<NpgsqlEFContext>().Database.Migrate();
        }
    }

    protected IServiceScope Scope() => Services.CreateScope();

    protected static void Save(IServiceScope scope) =>
        scope.ServiceProvider.GetRequiredService<IPurchaseUnitOfWork>().SaveChanges();

    public void Dispose()
    {
        using (var scope = Scope())
        {
            // Drops this test's database. When migrate is false it may never have been created,
            // and EnsureDeleted then does nothing.
            scope.ServiceProvider.GetRequiredService<NpgsqlEFContext>().Database.EnsureDeleted();
        }
        Services.Dispose();
    }
}
