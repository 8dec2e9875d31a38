/*
 * Maps purchase records and user-to-purchase subscription links onto PostgreSQL tables in the dbo
 * schema. It also turns named values into Npgsql parameters for the base context. The same
 * instance serves as the purchases unit of work.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Npgsql;
using Sellerix.DAL.Repositories.Core.DbHelper;
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository.Base;

namespace Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;

public class NpgsqlEFContext(DbContextOptions<NpgsqlEFContext> options, ILogger<NpgsqlEFContext> logger) : BaseEntityContext(options, logger), INpgsqlEFContext, IPurchaseUnitOfWork
{
    public DbSet<SubsriptionPurchase> SubsriptionPurchases { get; set; }
    public DbSet<Purchase> Purchases { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The base configuration runs first, so the schema, keys and lengths below are applied on
        // top of it.
        base.OnModelCreating(modelBuilder);

        modelBuilder.HasDefaultSchema("dbo");

        modelBuilder.Entity<Purchase>(entity =>
        {
            // A single-column key on Id, with the constraint name kept as PK_dbo.Purchases.
            entity.HasKey(e => new { e.Id }).HasName("PK_dbo.Purchases");

            entity.ToTable("Purchases", "dbo");

            entity.Property(e => e.TransactionId).HasMaxLength(512);
            entity.Property(e => e.PackageInfo).HasMaxLength(4096);
            // Price is stored as text, so this limits it to varchar(64).
            entity.Property(e => e.Price).HasMaxLength(64);
        });

        modelBuilder.Entity<SubsriptionPurchase>(entity =>
        {
            // The composite key lets each user link a given purchase only once; a second row with
            // the same pair breaks the primary key.
            entity.HasKey(e => new { e.UserId, e.PurchaseId }).HasName("PK_dbo.SubsriptionPurchases");

            // The caller must set both key parts; the database never generates them.
            entity.Property(e => e.UserId).ValueGeneratedNever();
            entity.Property(e => e.PurchaseId).ValueGeneratedNever();

            entity.ToTable("SubsriptionPurchases", "dbo");
        });
    }

    protected override object[] CreateParameters(Dictionary<string, object> dictionary)
    {
        // Each dictionary entry becomes one named parameter. For example, {"userId": 5} gives a
        // single NpgsqlParameter named userId with value 5.
        return dictionary.Select(x => (object)new NpgsqlParameter(x.Key, x.Value)).ToArray();
    }
}
