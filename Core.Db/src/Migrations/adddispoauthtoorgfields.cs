/*
 * Adds one OrganizationFields row for entity type 1 through an EF Core migration, tying a
 * disposition authorization status field to its Id field, but only when a row with all four of
 * those values is absent.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20230608223628_add-dispo-auth-to-org-fields")]
public partial class adddispoauthtoorgfields : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder) {
        // Doubled single quotes escape the string literals inside EXEC. The NOT EXISTS check means
        // a rerun inserts no second row. LIKE without wildcards matches whole values only.
        // suppressTransaction: false keeps the batch inside the migration transaction.
        migrationBuilder.Sql(@"EXEC('
                    BEGIN
                        IF NOT EXISTS (SELECT * 
                                        FROM 
                                            OrganizationFields 
                                        WHERE 
                                            EntityType = 1
                                        AND [Name] LIKE ''DispositionAuthorizationStatus''
                                        AND DisplayName LIKE ''DISPO_AUTH_STATUS''
                                        AND RelatedFields LIKE ''DispositionAuthorizationStatusId''
                                        )
                        BEGIN   
                            Insert Into Organizationfields (EntityType, Name, DisplayName, RelatedFields)
                            Values ( 1, ''DispositionAuthorizationStatus'',''DISPO_AUTH_STATUS'',''DispositionAuthorizationStatusId'')
                        END
                    END')", suppressTransaction: false);
    }

    /// <summary>
    /// Down is empty, so reverting this migration leaves the inserted row in place.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder) { }
}
