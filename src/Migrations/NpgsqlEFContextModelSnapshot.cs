/*
 * Describes the database model that EF Core migrations compare against when the next migration is
 * generated: tables, column types, keys, an index and a cascading foreign key. It must stay in
 * step with the context's model. Editing it by hand changes what the next migration adds or drops.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;

#nullable disable

namespace Sellerix.Purchases.DAL.Repository.NpgsqlEF.Migrations
{
    [DbContext(typeof(NpgsqlEFContext))]
    partial class NpgsqlEFContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // 63 is PostgreSQL's identifier length limit, so longer table, column or key names are
            // truncated.
            modelBuilder
                .HasDefaultSchema("dbo")
                .HasAnnotation("ProductVersion", "7.0.5")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // By default, generated key columns use GENERATED BY DEFAULT AS IDENTITY, so an
            // explicit value on insert still wins.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            modelBuilder.Entity("Sellerix.Purchases.DAL.Models.Purchase", b =>
                {
                    // Inserting a Purchase with Id 0 leaves the value to the identity column,
                    // which assigns the next number.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<long>("Id"));

                    // Stored as a plain 32-bit integer, not a timestamp type.
                    b.Property<int>("Created")
                        .HasColumnType("integer");

                    // real is single precision, so HardPrice keeps about six to seven significant
                    // digits.
                    b.Property<float>("HardPrice")
                        .HasColumnType("real");

                    // Strings with no max length, such as PackageId, Receipt and Response, become
                    // unbounded text.
                    b.Property<string>("PackageId")
                        .HasColumnType("text");

                    b.Property<string>("PackageInfo")
                        .HasMaxLength(4096)
                        .HasColumnType("character varying(4096)");

                    b.Property<string>("Price")
                        .HasMaxLength(64)
                        .HasColumnType("character varying(64)");

                    b.Property<short>("PurchaseSystem")
                        .HasColumnType("smallint");

                    b.Property<string>("Receipt")
                        .HasColumnType("text");

                    b.Property<string>("Response")
                        .HasColumnType("text");

                    // The byte Status maps to smallint because PostgreSQL has no one-byte integer
                    // type.
                    b.Property<byte>("Status")
                        .HasColumnType("smallint");

                    b.Property<string>("TransactionId")
                        .HasMaxLength(512)
                        .HasColumnType("character varying(512)");

                    // Here UserId is a plain column with no key or relationship.
                    b.Property<long>("UserId")
                        .HasColumnType("bigint");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Purchases");

                    b.ToTable("Purchases", "dbo");
                });

            modelBuilder.Entity("Sellerix.Purchases.DAL.Models.SubsriptionPurchase", b =>
                {
                    // Column order 0 and 1 puts UserId before PurchaseId when the table is
                    // created, matching the key order.
                    b.Property<long>("UserId")
                        .HasColumnOrder(0)
                        .HasColumnType("bigint");

                    b.Property<long>("PurchaseId")
                        .HasColumnOrder(1)
                        .HasColumnType("bigint");

                    b.Property<int>("ExpiredAt")
                        .HasColumnType("integer");

                    b.HasKey("UserId", "PurchaseId")
                        .HasName("PK_dbo.SubsriptionPurchases");

                    // The key leads with UserId, so lookups and the foreign key on PurchaseId
                    // alone rely on this separate index.
                    b.HasIndex("PurchaseId");

                    b.ToTable("SubsriptionPurchases", "dbo");
                });

            // A second block for the same entity holds its relationships; EF merges it with the
            // block above.
            modelBuilder.Entity("Sellerix.Purchases.DAL.Models.SubsriptionPurchase", b =>
                {
                    // Each subscription row must point to an existing Purchase. Deleting that
                    // Purchase deletes its subscription rows. Purchase has no collection back to
                    // them.
                    b.HasOne("Sellerix.Purchases.DAL.Models.Purchase", "Purchase")
                        .WithMany()
                        .HasForeignKey("PurchaseId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Purchase");
                });
#pragma warning restore 612, 618
        }
    }
}
