/*
 * Adds a required boolean IsActiveDirectory column to the OrgSamlSettings table, and Down removes
 * it again to roll the change back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210729164656_saml-is-active-directory")]
    public partial class samlisactivedirectory : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows get false, because a non-nullable column needs a value for them.
            migrationBuilder.AddColumn<bool>(
                name: "IsActiveDirectory",
                table: "OrgSamlSettings",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any flag values stored since Up ran.
            migrationBuilder.DropColumn(
                name: "IsActiveDirectory",
                table: "OrgSamlSettings");
        }
    }
}
