/*
 * EF Core schema migration that adds a required boolean FullDataExport column to the ExportJobs
 * table, and removes it again on rollback.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220623183243_AddFullDataExportColumn")]
    public partial class AddFullDataExportColumn : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is not nullable, existing rows need the false default to satisfy
            // the constraint when it is added.
            migrationBuilder.AddColumn<bool>(
                name: "FullDataExport",
                table: "ExportJobs",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored FullDataExport value.
            migrationBuilder.DropColumn(
                name: "FullDataExport",
                table: "ExportJobs");
        }
    }
}
