/*
 * Reverses a schema change: Down removes three media email tables and then two media access
 * expiration columns from the Organizations table, discarding any data they held.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    public partial class UpdateMediaEmail : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "MediaEmailCollectionCoCs");

            migrationBuilder.DropTable(
                name: "MediaEmails");

            migrationBuilder.DropTable(
                name: "MediaEmailCollections");

            // Only these two columns are dropped here; the Organizations table and its rows
            // remain.
            migrationBuilder.DropColumn(
                name: "MediaAccessExpirationPeriod",
                table: "Organizations");

            migrationBuilder.DropColumn(
                name: "MediaAccessExpirationType",
                table: "Organizations");
        }
    }
}
