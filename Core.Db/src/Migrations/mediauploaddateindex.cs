/*
 * Entity Framework Core migration that adds a composite index on the Media table over
 * OrganizationId then UploadDate, and removes it on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Core.Db;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230131153621_media-uploaddate-index")]
    public partial class mediauploaddateindex : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
          // Column order matters: OrganizationId leads, so the index can serve lookups by
          // organization alone or by organization plus an UploadDate range.
          migrationBuilder.CreateIndex(
            name: "IX_Media_OrganizationId_UploadDate",
            table: "Media",
            columns: new[] { "OrganizationId", "UploadDate" });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index name must match the one created in Up, or rolling back will fail.
            migrationBuilder.DropIndex(
              name: "IX_Media_OrganizationId_UploadDate",
              table: "Media");
          }
    }
}
