/*
 * Records an optional source organization on every check-in and check-in history row. Up adds a
 * nullable bigint SourceOrganizationId column to both CheckIns and CheckInsHistory, indexes it,
 * and ties it by foreign key to Organizations.Id. Down undoes these steps in reverse.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220914103856_UpdateCheckInTable")]
    public partial class UpdateCheckInTable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is nullable, existing rows receive null, so no default value or
            // backfill is needed.
            migrationBuilder.AddColumn<long>(
                name: "SourceOrganizationId",
                table: "CheckInsHistory",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "SourceOrganizationId",
                table: "CheckIns",
                type: "bigint",
                nullable: true);

            // Each index covers the column that a foreign key below refers from, so lookups by
            // source organization use an index.
            migrationBuilder.CreateIndex(
                name: "IX_CheckInsHistory_SourceOrganizationId",
                table: "CheckInsHistory",
                column: "SourceOrganizationId");

            migrationBuilder.CreateIndex(
                name: "IX_CheckIns_SourceOrganizationId",
                table: "CheckIns",
                column: "SourceOrganizationId");

            // No onDelete is given, so the key uses the EF Core default of no action, and deleting
            // an organization still referenced here fails.
            migrationBuilder.AddForeignKey(
                name: "FK_CheckIns_Organizations_SourceOrganizationId",
                table: "CheckIns",
                column: "SourceOrganizationId",
                principalTable: "Organizations",
                principalColumn: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_CheckInsHistory_Organizations_SourceOrganizationId",
                table: "CheckInsHistory",
                column: "SourceOrganizationId",
                principalTable: "Organizations",
                principalColumn: "Id");
        }

        /// <summary>
        /// Foreign keys are dropped first, because an index or column a constraint depends on
        /// cannot be removed while the constraint exists.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_CheckIns_Organizations_SourceOrganizationId",
                table: "CheckIns");

            migrationBuilder.DropForeignKey(
                name: "FK_CheckInsHistory_Organizations_SourceOrganizationId",
                table: "CheckInsHistory");

            migrationBuilder.DropIndex(
                name: "IX_CheckInsHistory_SourceOrganizationId",
                table: "CheckInsHistory");

            migrationBuilder.DropIndex(
                name: "IX_CheckIns_SourceOrganizationId",
                table: "CheckIns");

            // Dropping the columns discards every stored source organization value, so a rollback
            // loses that data.
            migrationBuilder.DropColumn(
                name: "SourceOrganizationId",
                table: "CheckInsHistory");

            migrationBuilder.DropColumn(
                name: "SourceOrganizationId",
                table: "CheckIns");
        }
    }
}
