/*
 * Adds two optional text columns, DetailedResultMessage and ResultMessage, to the CustomImports
 * table and removes them again on rollback. EF Core runs Up when applying this migration and Down
 * when reverting it.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221205153555_error-message-for-people-updater")]
    public partial class errormessageforpeopleupdater : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both columns are nullable, so existing CustomImports rows need no default value when
            // the columns are added.
            migrationBuilder.AddColumn<string>(
                name: "DetailedResultMessage",
                table: "CustomImports",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ResultMessage",
                table: "CustomImports",
                type: "nvarchar(max)",
                nullable: true);
        }

        /// <summary>
        /// Down drops the same two columns that Up added, which discards any messages stored in
        /// them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "DetailedResultMessage",
                table: "CustomImports");

            migrationBuilder.DropColumn(
                name: "ResultMessage",
                table: "CustomImports");
        }
    }
}
