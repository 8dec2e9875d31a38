/*
 * Builds the dbo schema with the Purchases table and the SubsriptionPurchases table, whose rows
 * tie a user to a purchase and carry an expiry, and Down removes both tables again. Up creates
 * Purchases first because the second table's foreign key points at it. Down drops the tables in
 * the opposite order for the same reason. The key and foreign key names given here are the ones
 * SetupTests reads back from the database.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;

#nullable disable

namespace Sellerix.Purchases.DAL.Repository.NpgsqlEF.Migrations
{
    [DbContext(typeof(NpgsqlEFContext))]
    [Migration("20230501000000_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "dbo");

            // Id is an identity by default column, so the database fills it on insert. Status
            // holds a byte enum in smallint, because PostgreSQL has no one-byte integer type.
            migrationBuilder.CreateTable(
                name: "Purchases",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<long>(type: "bigint", nullable: false),
                    PurchaseSystem = table.Column<short>(type: "smallint", nullable: false),
                    Status = table.Column<byte>(type: "smallint", nullable: false),
                    Receipt = table.Column<string>(type: "text", nullable: true),
                    TransactionId = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                    Response = table.Column<string>(type: "text", nullable: true),
                    PackageId = table.Column<string>(type: "text", nullable: true),
                    PackageInfo = table.Column<string>(type: "character varying(4096)", maxLength: 4096, nullable: true),
                    HardPrice = table.Column<float>(type: "real", nullable: false),
                    Price = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    Created = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Purchases", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SubsriptionPurchases",
                schema: "dbo",
                columns: table => new
                {
                    UserId = table.Column<long>(type: "bigint", nullable: false),
                    PurchaseId = table.Column<long>(type: "bigint", nullable: false),
                    ExpiredAt = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the pair (UserId, PurchaseId), so a user has at most one row per
                    // purchase.
                    table.PrimaryKey("PK_dbo.SubsriptionPurchases", x => new { x.UserId, x.PurchaseId });
                    // Cascade means that deleting a purchase row deletes its subscription rows in
                    // the database itself.
                    table.ForeignKey(
                        name: "FK_SubsriptionPurchases_Purchases_PurchaseId",
                        column: x => x.PurchaseId,
                        principalSchema: "dbo",
                        principalTable: "Purchases",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The primary key index starts with UserId, so lookups by PurchaseId alone, such as
            // the cascade's search for dependent rows, need this separate index.
            migrationBuilder.CreateIndex(
                name: "IX_SubsriptionPurchases_PurchaseId",
                schema: "dbo",
                table: "SubsriptionPurchases",
                column: "PurchaseId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "SubsriptionPurchases",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "Purchases",
                schema: "dbo");
        }
    }
}
