// Replacement for the base data-access library's registration helpers; no registry serves that library.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Sellerix.DAL.Extensions;

public static class DbContextExtensions
{
    /// <summary>
    /// Registers the scoped context on PostgreSQL with the named connection string and migration history table.
    /// </summary>
    public static void AddNpgSqlDbContext<TContext>(this IServiceCollection services, IConfiguration configuration,
        string connection, Action<IServiceCollection> addUow, string migrationsHistoryTable,
        string migrationsHistorySchema) where TContext : DbContext
    {
        services.AddLogging();
        services.AddDbContext<TContext>(options => options.UseNpgsql(configuration.GetConnectionString(connection),
            npgsql => npgsql.MigrationsHistoryTable(migrationsHistoryTable, migrationsHistorySchema)));
        addUow(services);
    }
}
