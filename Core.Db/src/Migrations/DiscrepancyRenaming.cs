/*
 * Corrects the letter case of one column name in the DiscrepancyReportSummaries table when this EF
 * Core migration is applied, and restores the earlier spelling when it is rolled back.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20220602211238_DiscrepancyRenaming")]
    public partial class DiscrepancyRenaming : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A rename keeps the column's existing data in place rather than dropping and
            // re-creating it; only the capital "O" in "Of" differs.
            migrationBuilder.RenameColumn(
                name: "NumberofDiscrepanciesFound",
                table: "DiscrepancyReportSummaries",
                newName: "NumberOfDiscrepanciesFound");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down mirrors Up exactly, so reverting leaves the column under the name it had before
            // Up ran.
            migrationBuilder.RenameColumn(
                name: "NumberOfDiscrepanciesFound",
                table: "DiscrepancyReportSummaries",
                newName: "NumberofDiscrepanciesFound");
        }
    }
}
