/*
 * Adds a required integer EventId column and an optional bigint OrganizationId column to
 * LoginLogs, each with its own non-unique index. Down undoes this by dropping the indexes before
 * the columns they cover.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230731092307_UpdateLoginLogTable")]
    public partial class UpdateLoginLogTable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so rows already in the table are filled with 0 when it
            // is added.
            migrationBuilder.AddColumn<int>(
                name: "EventId",
                table: "LoginLogs",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Nullable, so existing rows simply hold null here and no default is needed.
            migrationBuilder.AddColumn<long>(
                name: "OrganizationId",
                table: "LoginLogs",
                type: "bigint",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_LoginLogs_EventId",
                table: "LoginLogs",
                column: "EventId");

            migrationBuilder.CreateIndex(
                name: "IX_LoginLogs_OrganizationId",
                table: "LoginLogs",
                column: "OrganizationId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Indexes go first, reversing the order of Up, so no column is dropped while an index
            // still refers to it.
            migrationBuilder.DropIndex(
                name: "IX_LoginLogs_OrganizationId",
                table: "LoginLogs");

            migrationBuilder.DropIndex(
                name: "IX_LoginLogs_EventId",
                table: "LoginLogs");

            migrationBuilder.DropColumn(
                name: "EventId",
                table: "LoginLogs");

            migrationBuilder.DropColumn(
                name: "OrganizationId",
                table: "LoginLogs");
        }
    }
}
