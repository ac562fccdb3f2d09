using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230626152209_set-dispo-auth-status-hidden-by-default")]
    public partial class setdispoauthstatushiddenbydefault : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"                     
                        DECLARE @orgFieldId AS BIGINT
                        SET @orgFieldId = (SELECT
                                                Id
                                            FROM
                                                OrganizationFields
                                            WHERE
                                                EntityType = 1
                                            AND [Name] LIKE 'DispositionAuthorizationStatus'
                                            AND DisplayName LIKE 'DISPO_AUTH_STATUS'
                                            AND RelatedFields LIKE 'DispositionAuthorizationStatusId')
		                DELETE
                        FROM
                            OrganizationFieldsMappings
                        WHERE
                            RecordType = 1
                        AND OrgFieldId = @orgFieldId

                        Insert Into OrganizationFieldsMappings(RecordType, OrgId, orgFieldId)
                        SELECT 1, Id,  @orgFieldId FROM Organizations
                    ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
