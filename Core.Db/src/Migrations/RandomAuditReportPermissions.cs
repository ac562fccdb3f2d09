/*
 * An EF Core migration that registers model type 45, copies the organization access rows of model
 * type 34 to it, and adds a display string with values for the language templates. The three SQL
 * batches run in the order written. Rolling back undoes none of them, because Down is empty.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220217155825_RandomAuditReportPermissions")]
    public partial class RandomAuditReportPermissions : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // IDENTITY_INSERT is turned on so that the explicit id 45 can be written to the
            // identity column, then turned off again.
            migrationBuilder.Sql(@"
                GO
                SET
                    IDENTITY_INSERT [dbo].[ModelTypeModels] ON
                GO
                insert into
                    ModelTypeModels (id, Name)
                values
                    (45, 'RandomAudits')
                SET
                    IDENTITY_INSERT [dbo].[ModelTypeModels] OFF
                GO
            ");

            // Each access row for model type 34 is duplicated with the model type set to 45.
            // Running this again would add the same rows a second time.
            migrationBuilder.Sql(@"
                INSERT INTO
                    ACLOrganizations (
                        EntityId,
                        GroupId,
                        AccessTypeId,
                        ModelTypeId,
                        [Grant]
                    )
                SELECT
                    EntityId,
                    GroupId,
                    AccessTypeId,
                    45,
                    [Grant]
                FROM
                    ACLOrganizations
                WHERE
                    (ModelTypeId = 34);
            ");

            // The right join with "n.Id is null" adds a name only if it is missing. The second
            // insert then gives every name that has no values at all, not just the new one, its
            // default value once for each language template.
            migrationBuilder.Sql(@"
                DECLARE @stringsToAdd TABLE (
                    csname nvarchar(255),
                    csvalue nvarchar(max)
                )
                INSERT INTO
                    @stringsToAdd(csname, csvalue)
                SELECT
                    'GENERAL.RANDOM_AUDIT', 'Random Audits';
                INSERT INTO
                    CustomStringNames(Name, DefaultValue)
                SELECT
                    s.csname, s.csvalue
                FROM
                    CustomStringNames n
                    right join @stringsToAdd s ON n.Name = s.csname
                WHERE
                    n.Id is null;

                INSERT INTO
                    CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
                SELECT
                    n.Id, n.DefaultValue, t.Id
                FROM
                    CustomStringValues v
                    right join CustomStringNames n ON v.CustomStringNameId = n.Id,
                    LanguageTemplates t
                WHERE
                    v.Id is null;
            ");
        }

        /// <summary>
        /// Left empty, so rolling back keeps the inserted rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
