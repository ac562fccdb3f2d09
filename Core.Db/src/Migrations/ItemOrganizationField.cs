/*
 * EF Core migration that seeds one CheckinNotes row into dbo.OrganizationFields for entity type 1
 * through raw SQL, leaving the schema unchanged.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20220827053301_ItemOrganizationField")]
public partial class ItemOrganizationField : Migration
{
    /// <summary>
    /// The IF NOT EXISTS guard matches on EntityType and Name together, so running this against a
    /// database that already has the row inserts nothing and raises no duplicate.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // CheckinNotes for Items
        migrationBuilder.Sql(@"IF NOT EXISTS
                                    (
                                        select * from dbo.OrganizationFields where EntityType = 1 AND [Name] = 'CheckinNotes'
                                    )
                                    BEGIN
                                        INSERT [dbo].[OrganizationFields] ( [EntityType], [Name], [DisplayName], [RelatedFields]) 
                                	VALUES (1, N'CheckinNotes', N'GENERAL.NOTE', N'CheckinNotes')
                                END;
                                ");
    }

    /// <summary>
    /// With an empty body, reverting this migration leaves any seeded CheckinNotes row in place.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {

    }
}
