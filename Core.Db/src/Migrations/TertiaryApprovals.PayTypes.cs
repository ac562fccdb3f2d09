/*
 * Schema migration for Entity Framework Core that Up applies in one pass: it tightens
 * tb_Cash.PayTypeId to NOT NULL, adds a preferred pay type to suppliers, a tertiary-approval flag
 * to purchase orders and a banking link to payments, and creates tb_Banking. Each new link gets
 * its index and foreign key only after both its column and its principal table exist. Down undoes
 * the same steps in reverse, removing the foreign keys first so that tb_Banking and the indexed
 * columns can be dropped.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230811152337_TertiaryApprovals")]
    public partial class TertiaryApprovals : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows with a NULL PayTypeId would make this alter fail on SQL Server,
            // because no default is given to fill them.
            migrationBuilder.AlterColumn<Guid>(
                name: "PayTypeId",
                table: "tb_Cash",
                type: "uniqueidentifier",
                nullable: false,
                oldClrType: typeof(Guid),
                oldType: "uniqueidentifier");

            // Nullable, so existing suppliers are left with no preferred pay type; the foreign key
            // to tbx_PayType is added at the end of Up.
            migrationBuilder.AddColumn<Guid>(
                name: "PreferredPayTypeId",
                table: "tbx_Supplier",
                type: "uniqueidentifier",
                nullable: true);

            // The column is NOT NULL, so the default of false is what existing purchase orders
            // receive when it is added.
            migrationBuilder.AddColumn<bool>(
                name: "TertiaryApprovalRequired",
                table: "tb_POOrder",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Nullable so that existing payments need no banking record; its foreign key can only
            // be added once tb_Banking has been created below.
            migrationBuilder.AddColumn<Guid>(
                name: "BankingId",
                table: "tb_Payment",
                type: "uniqueidentifier",
                nullable: true);

            // Holds one banking transfer between two companies. Only the primary user is required;
            // each of the three Auth steps is a nullable pair of user and approval time, as are
            // the remittance and processing steps, so a row can be inserted before any approval
            // has taken place.
            migrationBuilder.CreateTable(
                name: "tb_Banking",
                columns: table => new
                {
                    BankingId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    CompanyFromId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    CompanyToId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    PaymentDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    PaymentAmount = table.Column<decimal>(type: "decimal(12,2)", nullable: false),
                    PaymentMethod = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: false),
                    OurBankAccount = table.Column<string>(type: "nvarchar(32)", maxLength: 32, nullable: true),
                    Reference = table.Column<string>(type: "nvarchar(128)", maxLength: 128, nullable: true),
                    PaymentConfirmed = table.Column<bool>(type: "bit", nullable: false),
                    PrimaryUserId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    PrimaryApprovedAt = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Auth1UserId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    Auth1ApprovedAt = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Auth2UserId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    Auth2ApprovedAt = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Auth3UserId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    Auth3ApprovedAt = table.Column<DateTime>(type: "datetime2", nullable: true),
                    RemittanceDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                    RemittanceUserId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    ProcessDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                    ProcessUserId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    AccessUserId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreateUserId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    UpdateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UpdateUserId = table.Column<Guid>(type: "uniqueidentifier", nullable: false)
                },
                constraints: table =>
                {
                    // BankingId is the key that tb_Payment.BankingId points at through the foreign
                    // key added below.
                    table.PrimaryKey("PK_tb_Banking", x => x.BankingId);
                });

            // Indexes the new foreign key column so that joins and lookups from suppliers to pay
            // types do not scan the table.
            migrationBuilder.CreateIndex(
                name: "IX_tbx_Supplier_PreferredPayTypeId",
                table: "tbx_Supplier",
                column: "PreferredPayTypeId");

            // Indexes the payment side of the banking link for the same reason.
            migrationBuilder.CreateIndex(
                name: "IX_tb_Payment_BankingId",
                table: "tb_Payment",
                column: "BankingId");

            // Must come after CreateTable for tb_Banking, because the principal table has to exist
            // before the constraint can reference it.
            migrationBuilder.AddForeignKey(
                name: "FK_tb_Payment_tb_Banking_BankingId",
                table: "tb_Payment",
                column: "BankingId",
                principalTable: "tb_Banking",
                principalColumn: "BankingId");

            // Links suppliers to tbx_PayType; a NULL PreferredPayTypeId still passes the
            // constraint.
            migrationBuilder.AddForeignKey(
                name: "FK_tbx_Supplier_tbx_PayType_PreferredPayTypeId",
                table: "tbx_Supplier",
                column: "PreferredPayTypeId",
                principalTable: "tbx_PayType",
                principalColumn: "PayTypeId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Both foreign keys are dropped first, because tb_Banking cannot be dropped while
            // tb_Payment still references it.
            migrationBuilder.DropForeignKey(
                name: "FK_tb_Payment_tb_Banking_BankingId",
                table: "tb_Payment");

            migrationBuilder.DropForeignKey(
                name: "FK_tbx_Supplier_tbx_PayType_PreferredPayTypeId",
                table: "tbx_Supplier");

            migrationBuilder.DropTable(
                name: "tb_Banking");

            // Indexes are removed before the columns they cover.
            migrationBuilder.DropIndex(
                name: "IX_tbx_Supplier_PreferredPayTypeId",
                table: "tbx_Supplier");

            migrationBuilder.DropIndex(
                name: "IX_tb_Payment_BankingId",
                table: "tb_Payment");

            migrationBuilder.DropColumn(
                name: "PreferredPayTypeId",
                table: "tbx_Supplier");

            migrationBuilder.DropColumn(
                name: "TertiaryApprovalRequired",
                table: "tb_POOrder");

            migrationBuilder.DropColumn(
                name: "BankingId",
                table: "tb_Payment");

            // Makes tb_Cash.PayTypeId nullable again, reversing the first step of Up.
            migrationBuilder.AlterColumn<Guid>(
                name: "PayTypeId",
                table: "tb_Cash",
                type: "uniqueidentifier",
                nullable: true,
                oldClrType: typeof(Guid),
                oldType: "uniqueidentifier");
        }
    }
}
