/*
 * An Entity Framework Core migration that adds a nullable AzureContainerName column to
 * Organizations and seeds three custom UI strings with a value for every language template. Down
 * drops only the column, so the seeded strings remain after a rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221202131458_AddAzureContainerNameToOrganization")]
    public partial class AddAzureContainerNameToOrganization : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing organization rows stay valid with no value.
            migrationBuilder.AddColumn<string>(
                name: "AzureContainerName",
                table: "Organizations",
                type: "nvarchar(max)",
                nullable: true);
            
            // The right join with a null Id check inserts only names not already in
            // CustomStringNames, so rerunning adds no duplicates. The second insert covers every
            // name with no value rows at all, not just these three. It gives each such name one
            // row per language template, holding its default text. A name with a value in any
            // template gets none.
            migrationBuilder.Sql(@"
                DECLARE @stringsToAdd TABLE
                (
                    csname nvarchar(255),
                    csvalue nvarchar(max)
                )
                INSERT INTO @stringsToAdd(csname, csvalue)
                SELECT 'AZURE.TRIGGERS_UPLOAD_MESSAGE', 'File will be uploaded to azure for processing, make sure the file is named correctly for it to be processed.'
                    UNION ALL
                SELECT 'ORGS.SETTINGS.AZURE_CONTAINER', 'Container Name'
                    UNION ALL
                SELECT 'AZURE_REQUEST.TRIGGER.UPLOAD_COMPLETE', 'File Uploaded, the grid will be refreshed, if you do not see the request try refreshing the grid after one minute or verify your file name is correct.'
                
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
            // Drops only the column. The seeded strings and their values are left in place.
            migrationBuilder.DropColumn(
                name: "AzureContainerName",
                table: "Organizations");
        }
    }
}
