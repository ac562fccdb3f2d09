/*
 * Extends the Organizations table with an optional default report reference and an enable flag,
 * and links CategoryOrganizations rows to an optional report, as an Entity Framework Core
 * migration. Up adds the columns, then an index and foreign keys to Reports. Down undoes the steps
 * in reverse dependency order.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220328160622_AddIntelligentLabel")]
    public partial class AddIntelligentLabel : Migration
    {
        /// <summary>
        /// Columns are added before the index and foreign keys, because both of those refer to
        /// columns that must already exist.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<long>(
                name: "IntelligentLabelDefaultReportId",
                table: "Organizations",
                type: "bigint",
                nullable: true);

            // The column is non-nullable, so the default of false gives every existing
            // Organizations row a value when the column is added.
            migrationBuilder.AddColumn<bool>(
                name: "IsIntelligentLabelEnabled",
                table: "Organizations",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<long>(
                name: "ReportId",
                table: "CategoryOrganizations",
                type: "bigint",
                nullable: true);

            // The index is on the same column that the following foreign key constrains.
            migrationBuilder.CreateIndex(
                name: "IX_CategoryOrganizations_ReportId",
                table: "CategoryOrganizations",
                column: "ReportId");

            // Restrict makes deleting a Reports row fail while any CategoryOrganizations row still
            // points at it, instead of cascading the delete or nulling the reference.
            migrationBuilder.AddForeignKey(
                name: "FK_CategoryOrganizations_Reports_ReportId",
                table: "CategoryOrganizations",
                column: "ReportId",
                principalTable: "Reports",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_Organizations_Reports_IntelligentLabelDefaultReportId",
                table: "Organizations",
                column: "IntelligentLabelDefaultReportId",
                principalTable: "Reports",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// Foreign keys are dropped first and the index next, since a column can't be dropped while
        /// they still depend on it. Dropping the columns discards whatever values they held.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_CategoryOrganizations_Reports_ReportId",
                table: "CategoryOrganizations");

            migrationBuilder.DropForeignKey(
                name: "FK_Organizations_Reports_IntelligentLabelDefaultReportId",
                table: "Organizations");

            migrationBuilder.DropIndex(
                name: "IX_CategoryOrganizations_ReportId",
                table: "CategoryOrganizations");

            migrationBuilder.DropColumn(
                name: "IntelligentLabelDefaultReportId",
                table: "Organizations");

            migrationBuilder.DropColumn(
                name: "IsIntelligentLabelEnabled",
                table: "Organizations");

            migrationBuilder.DropColumn(
                name: "ReportId",
                table: "CategoryOrganizations");
        }
    }
}
