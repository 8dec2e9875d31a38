/*
 * Registers the Npgsql purchases context against the PurchaseEntities connection string, with its
 * migrations history table in dbo. It exposes the same context as IPurchaseUnitOfWork and
 * registers the purchase repositories.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Sellerix.DAL.Extensions;
using Sellerix.DIExtensions;
using Sellerix.Purchases.DAL.Repository.Base;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;

namespace Sellerix.Purchases.DAL.Repository.NpgsqlEF.Extensions;

public static class ContextExtensions
{
    public const string PurchasesConnectionStringName = "PurchaseEntities";

    public static void AddPurchasesDal(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddNpgSqlDbContext<NpgsqlEFContext>(configuration, connection: PurchasesConnectionStringName, addUow: ser =>
        {
            // The factory returns the registered context rather than creating a new one, so within
            // a scope the unit of work is that context itself.
            ser.AddScoped<IPurchaseUnitOfWork>(p => p.GetRequiredService<NpgsqlEFContext>());
        }, "__EFMigrationsHistory", "dbo");

        services.RegisterAllByInterface<IPurchasesRepository>();
    }
}
