/*
 * An Entity Framework Core migration for TrackerContext that adds a nullable text column,
 * FormattingPattern, to CaseNumberOfficeConfigurations when applied and removes it when rolled
 * back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210723194456_FormattingPattern")]
    public partial class FormattingPattern : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows take null and need no default value.
            migrationBuilder.AddColumn<string>(
                name: "FormattingPattern",
                table: "CaseNumberOfficeConfigurations",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes any patterns stored in this column.
            migrationBuilder.DropColumn(
                name: "FormattingPattern",
                table: "CaseNumberOfficeConfigurations");
        }
    }
}
