/*
 * Adds two nullable columns to Organizations, one for a zone name and one for an offset, and seeds
 * one custom display string with a value for each language template. Up adds the columns, then
 * runs raw SQL for the string rows. Down drops only the two columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220715185359_OrganizationTimeZone")]
    public partial class OrganizationTimeZone : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing organization rows need no default value.
            migrationBuilder.AddColumn<string>(
                name: "IANAZone",
                table: "Organizations",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "UtcOffset",
                table: "Organizations",
                type: "nvarchar(6)",
                maxLength: 6,
                nullable: true);

            // The right join with "n.Id is null" inserts only names not yet in CustomStringNames,
            // so existing names are not duplicated. The second insert cross joins every value-less
            // name with all LanguageTemplates, using DefaultValue as each value. A name with a
            // value in any template is skipped entirely.
            migrationBuilder.Sql(@"
                DECLARE @stringsToAdd TABLE
                (
                    csname nvarchar(255),
                    csvalue nvarchar(max)
                )
                INSERT INTO @stringsToAdd(csname, csvalue)
                SELECT 'FLAT_IMPORT.SET_AS_DEFAULT_TIME_ZONE', 'Set as Default Offset for organization.'

                INSERT INTO CustomStringNames(Name, DefaultValue)
                    SELECT 
                        s.csname, s.csvalue
                    FROM 
                        CustomStringNames n	
                            right join @stringsToAdd s
                            ON n.Name = s.csname
                    WHERE n.Id is null;

                INSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
                    SELECT 
                        n.Id, n.DefaultValue, t.Id
                        FROM 
                        CustomStringValues v
                            right join CustomStringNames n
                            ON v.CustomStringNameId = n.Id,
                                LanguageTemplates t

                    WHERE v.Id is null;
                    ");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the columns Up added.
            migrationBuilder.DropColumn(
                name: "IANAZone",
                table: "Organizations");

            migrationBuilder.DropColumn(
                name: "UtcOffset",
                table: "Organizations");
        }
    }
}
