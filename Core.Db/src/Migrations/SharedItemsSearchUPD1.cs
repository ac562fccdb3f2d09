/*
 * Adds one translation key and rewrites the default text of two existing search strings, then
 * overwrites every stored value of those two strings with the new default. Down is empty, so
 * rolling back leaves these changes in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230704110345_SharedItemsSearchUPD1")]
    public partial class SharedItemsSearchUPD1 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Passes the key and its default English text to the AddTranslation stored procedure.
            migrationBuilder.Sql(@"		    
                EXEC AddTranslation 'SEARCH.ITEM_SHARING_WITH_ORGANIZATIONS_CHECKBOX', 'Include Organizations to search for Shared Items' 
                GO
			");

            // The table variable lives only for this batch, so both updates must run in this
            // single Sql call. The second update reads DefaultValue written by the first, so
            // swapping them would copy the old text. Keys not found are skipped, not inserted.
            migrationBuilder.Sql(@"DECLARE @stringsToUpdate TABLE
                     (
                       csname nvarchar(255),
                       csvalue nvarchar(max)
                     )

                INSERT INTO @stringsToUpdate(csname, csvalue)

                SELECT 'SEARCH.ITEM_SHARING_WITH_ORGANIZATIONS', 'Item Sharing Organizations'
                UNION ALL
                SELECT 'SEARCH.SEARCH_IN_SHARED_ITEMS', 'Search in external Items - shared from another Organizations'

                UPDATE CustomStringNames

                   SET Name = s.csname,
                       DefaultValue = s.csvalue

                  FROM CustomStringNames AS n

                 INNER JOIN @stringsToUpdate as s

                    ON n.Name = s.csname

                 WHERE n.Name = s.csname;

            UPDATE CustomStringValues

                   SET value = n.DefaultValue

                  FROM CustomStringValues AS v

                 INNER JOIN CustomStringNames AS n
                    ON v.CustomStringNameId = n.Id

                 INNER JOIN @stringsToUpdate AS s
                    ON n.Name = s.csname

                 WHERE v.CustomStringNameId = n.Id;");

        }

        //******************************************************************************
        //                          Down
        //******************************************************************************
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
