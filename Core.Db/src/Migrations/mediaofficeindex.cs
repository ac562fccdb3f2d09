
/*
 * Replaces the Media table's index on OrganizationId and UploadDate with one that adds OfficeId,
 * and reverses that swap on rollback; Up and Down each drop the index the other creates before
 * building their own.
 */
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230323125547_media-office-index")]
    public partial class mediaofficeindex : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_Media_OrganizationId_UploadDate",
                table: "Media");

            // OrganizationId and UploadDate stay as the leading columns, so lookups on that prefix
            // can still use this index instead of the dropped one.
            migrationBuilder.CreateIndex(
                name: "IX_Media_OrganizationId_UploadDate_OfficeId",
                table: "Media",
                columns: new[] { "OrganizationId", "UploadDate", "OfficeId" });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_Media_OrganizationId_UploadDate_OfficeId",
                table: "Media");

            // Recreates the exact name and columns dropped in Up, so rolling back restores the
            // earlier schema.
            migrationBuilder.CreateIndex(
                name: "IX_Media_OrganizationId_UploadDate",
                table: "Media",
                columns: new[] { "OrganizationId", "UploadDate" });
        }
    }
}
