/*
 * Schema migration that adds a nullable ImportCompletionDate column to the CustomImports table on
 * upgrade and removes it on rollback.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230223200358_CustomImport_AddCompletionDate")]
    public partial class CustomImport_AddCompletionDate : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get NULL and no default value is needed.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "ImportCompletionDate",
                table: "CustomImports",
                type: "datetimeoffset",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back drops the column along with any completion times already stored in it.
            migrationBuilder.DropColumn(
                name: "ImportCompletionDate",
                table: "CustomImports");
        }
    }
}
