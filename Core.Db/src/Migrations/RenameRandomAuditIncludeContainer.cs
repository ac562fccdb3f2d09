/*
 * Renames the IncludeContainers column of the RandomAudits table to IncludeItemsInContainer when
 * applied, and back when reverted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220204133406_RenameRandomAuditIncludeContainer")]
    public partial class RenameRandomAuditIncludeContainer : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Renaming keeps the column's type and stored values, so existing rows need no
            // copying.
            migrationBuilder.RenameColumn("IncludeContainers", "RandomAudits", "IncludeItemsInContainer");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Mirrors Up with the two names swapped, so rolling back restores the earlier column
            // name.
            migrationBuilder.RenameColumn("IncludeItemsInContainer", "RandomAudits", "IncludeContainers");
        }
    }
}
