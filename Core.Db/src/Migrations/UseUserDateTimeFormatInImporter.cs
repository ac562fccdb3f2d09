/*
 * EF Core migration that adds a required boolean UseUserDateTimeFormat column to the ImportQueues
 * table, and removes it again on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220110172822_UseUserDateTimeFormatInImporter")]
    public partial class UseUserDateTimeFormatInImporter : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default of false fills rows that already exist.
            migrationBuilder.AddColumn<bool>(
                name: "UseUserDateTimeFormat",
                table: "ImportQueues",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any values stored in the column.
            migrationBuilder.DropColumn(
                name: "UseUserDateTimeFormat",
                table: "ImportQueues");
        }
    }
}
