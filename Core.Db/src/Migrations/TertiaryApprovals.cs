/*
 * An Entity Framework Core migration for TrackerContext that adds an integer TertiaryApprover
 * column to the Tracker.RequestUpdates table in Up and removes it in Down.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230811152337_TertiaryApprovals")]
    public partial class TertiaryApprovals : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing rows get NULL and need no default value.
            migrationBuilder.AddColumn<int>(
                name: "TertiaryApprover",
                schema: "Tracker",
                table: "RequestUpdates",
                type: "int",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column loses any values stored in it.
            migrationBuilder.DropColumn(
                name: "TertiaryApprover",
                schema: "Tracker",
                table: "RequestUpdates");
        }
    }
}
