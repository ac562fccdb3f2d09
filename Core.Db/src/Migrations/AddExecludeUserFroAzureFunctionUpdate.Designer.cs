
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace Core.Db.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContextAttribute(typeof(TrackerContext))]
    [Microsoft.EntityFrameworkCore.Migrations.MigrationAttribute("20221025210818_AddExecludeUserFroAzureFunctionUpdate")]
    public partial class AddExecludeUserFroAzureFunctionUpdate : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            _ = migrationBuilder.AddColumn<bool>(
                name: "UpdateUsersWithAzureFunction",
                table: "Organizations",
                type: "bit",
                nullable: false,
                defaultValue: false);

            _ = migrationBuilder.AddColumn<bool>(
                name: "ExecludeSystemMassUpdate",
                table: "AspNetUsers",
                type: "bit",
                nullable: false,
                defaultValue: false);

            //add new string for user + functions:

            _ = migrationBuilder.Sql(@"
                DECLARE @stringsToAdd TABLE
                (
                    csname nvarchar(255),
                    csvalue nvarchar(max)
                )
                INSERT INTO @stringsToAdd(csname, csvalue)
                SELECT 'GENERAL.USER.EXECLUDE_USER_FROM_MASS_UPDATE', 'Execlude From External Systems Updates'
                    UNION ALL
                SELECT 'EXECLUDE_USER_FROM_MASS_UPDATE', 'Allow Execluding Users From Function Update'
                    UNION ALL
                SELECT 'ORGS.SETTINGS.AZURE_FUNCTIONS', 'Azure Function'
                    UNION ALL
                SELECT 'ORGS.SETTINGS.AZURE_FUNCTIONS.UPDATE_USERS', 'Update User'
                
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
            _ = migrationBuilder.DropColumn(
                name: "UpdateUsersWithAzureFunction",
                table: "Organizations");

            _ = migrationBuilder.DropColumn(
                name: "ExecludeSystemMassUpdate",
                table: "AspNetUsers");
        }
    }
}
