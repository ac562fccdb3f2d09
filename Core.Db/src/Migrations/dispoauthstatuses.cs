/*
 * Renames the disposition authorization status table to its plural name and rebuilds its Id
 * primary key under a matching name; Down undoes both steps in mirror order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230621204513_dispo-auth-statuses")]
    public partial class dispoauthstatuses : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The key is dropped first so it can be re-added under a name that matches the renamed
            // table.
            migrationBuilder.DropPrimaryKey(
                name: "PK_DispositionAuthorizationStatus",
                table: "DispositionAuthorizationStatus");

            migrationBuilder.RenameTable(
                name: "DispositionAuthorizationStatus",
                newName: "DispositionAuthorizationStatuses");

            // Same single-column key on Id, now named for the new table.
            migrationBuilder.AddPrimaryKey(
                name: "PK_DispositionAuthorizationStatuses",
                table: "DispositionAuthorizationStatuses",
                column: "Id");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Mirrors Up: drop the plural-named key, rename the table back, then re-add the
            // singular-named key.
            migrationBuilder.DropPrimaryKey(
                name: "PK_DispositionAuthorizationStatuses",
                table: "DispositionAuthorizationStatuses");

            migrationBuilder.RenameTable(
                name: "DispositionAuthorizationStatuses",
                newName: "DispositionAuthorizationStatus");

            migrationBuilder.AddPrimaryKey(
                name: "PK_DispositionAuthorizationStatus",
                table: "DispositionAuthorizationStatus",
                column: "Id");
        }
    }
}
