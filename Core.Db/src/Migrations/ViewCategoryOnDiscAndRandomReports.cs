/*
 * Adds an optional category link to both the random audit item rows and the discrepancy report
 * result rows. Up creates a CategoryId column on each table, indexes it and ties it by foreign key
 * to Categories.Id. Down undoes these same steps in the reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210913201411_ViewCategoryOnDiscAndRandomReports")]
    public partial class ViewCategoryOnDiscAndRandomReports : Migration
    {
        /// <summary>
        /// Both columns are added before any index or key, because those steps name the columns and
        /// fail if they do not yet exist.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable lets rows already in the table stay valid with no category, so no default
            // value has to be filled in.
            migrationBuilder.AddColumn<long>(
                name: "CategoryId",
                table: "RandomAuditItems",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "CategoryId",
                table: "DiscrepancyReportResults",
                type: "bigint",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_RandomAuditItems_CategoryId",
                table: "RandomAuditItems",
                column: "CategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_DiscrepancyReportResults_CategoryId",
                table: "DiscrepancyReportResults",
                column: "CategoryId");

            // Restrict blocks deleting a Categories row while any report result or audit item
            // still points to it.
            migrationBuilder.AddForeignKey(
                name: "FK_DiscrepancyReportResults_Categories_CategoryId",
                table: "DiscrepancyReportResults",
                column: "CategoryId",
                principalTable: "Categories",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_RandomAuditItems_Categories_CategoryId",
                table: "RandomAuditItems",
                column: "CategoryId",
                principalTable: "Categories",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// Keys are dropped first, then indexes, then columns, because a column cannot be dropped
        /// while a key or index still uses it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_DiscrepancyReportResults_Categories_CategoryId",
                table: "DiscrepancyReportResults");

            migrationBuilder.DropForeignKey(
                name: "FK_RandomAuditItems_Categories_CategoryId",
                table: "RandomAuditItems");

            migrationBuilder.DropIndex(
                name: "IX_RandomAuditItems_CategoryId",
                table: "RandomAuditItems");

            migrationBuilder.DropIndex(
                name: "IX_DiscrepancyReportResults_CategoryId",
                table: "DiscrepancyReportResults");

            migrationBuilder.DropColumn(
                name: "CategoryId",
                table: "RandomAuditItems");

            migrationBuilder.DropColumn(
                name: "CategoryId",
                table: "DiscrepancyReportResults");
        }
    }
}
