/*
 * Adds search filter columns to the RandomAudits table and per-item status columns to the
 * RandomAuditItems table, and removes them again on rollback. Up is applied when the database
 * moves forward to this migration and Down when it moves back, so both must cover the same six
 * columns.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210708160511_new-random-audit-search-fields")]
    public partial class newrandomauditsearchfields : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing audits are backfilled with true here and false for the two flags below, so
            // after upgrading they include only checked-in items.
            migrationBuilder.AddColumn<bool>(
                name: "IncludeCheckedInItems",
                table: "RandomAudits",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "IncludeCheckedOutItems",
                table: "RandomAudits",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IncludeDisposedItems",
                table: "RandomAudits",
                nullable: false,
                defaultValue: false);

            // Because the column is non-nullable, every existing item row is backfilled with
            // "Checked In".
            migrationBuilder.AddColumn<string>(
                name: "Status",
                table: "RandomAuditItems",
                maxLength: 10000,
                nullable: false,
                defaultValue: "Checked In");
            
            // Nullable with no default, so existing item rows get null here.
            migrationBuilder.AddColumn<string>(
                name: "CaseOfficer",
                table: "RandomAuditItems",
                nullable: true);
            
            migrationBuilder.AddColumn<bool>(
                name: "ConfirmedNotInLocation",
                table: "RandomAuditItems",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Drops exactly the six columns Up adds, so any data stored in them is lost on rollback.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn("IncludeCheckedInItems", "RandomAudits");
            migrationBuilder.DropColumn("IncludeCheckedOutItems", "RandomAudits");
            migrationBuilder.DropColumn("IncludeDisposedItems", "RandomAudits");
            migrationBuilder.DropColumn("Status", "RandomAuditItems");
            migrationBuilder.DropColumn("CaseOfficer", "RandomAuditItems");
            migrationBuilder.DropColumn("ConfirmedNotInLocation", "RandomAuditItems");
        }
    }
}
