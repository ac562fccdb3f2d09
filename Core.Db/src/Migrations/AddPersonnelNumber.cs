/*
 * Adds a nullable PersonnelNumber text column to AspNetUsers and seeds a default "Personnel
 * Number" label into the custom-string tables. Up changes the schema first and then runs raw SQL
 * for the label. Down only reverses the column.
 */
#nullable disable
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220829171228_AddPersonnelNumber")]
    public partial class AddPersonnelNumber : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "PersonnelNumber",
                table: "AspNetUsers",
                type: "nvarchar(max)",
                nullable: true);

            // The right join keeps only names with no matching CustomStringNames row, so rerunning
            // skips an existing label. The second insert copies DefaultValue into one value row
            // per LanguageTemplates row for every name, not just the new one, that has no value
            // rows at all.
            migrationBuilder.Sql(@"
                DECLARE @stringsToAdd TABLE
                (
                    csname nvarchar(255),
                    csvalue nvarchar(max)
                )
                INSERT INTO @stringsToAdd(csname, csvalue)
                SELECT 'GENERAL.PERSONNEL_NUMBER', 'Personnel Number'
                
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
            // Any stored personnel numbers are lost, and the seeded label rows stay in place.
            migrationBuilder.DropColumn(
                name: "PersonnelNumber",
                table: "AspNetUsers");
        }
    }
}
