/*
 * Rewrites two audit-related display strings in the database. For each one it changes the default
 * text and any stored value that still holds the old wording, and leaves other stored values as
 * they are. Each change runs as its own SQL batch, which is why @ID is declared again in the
 * second batch.
 */
#region
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#endregion

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20211020190601_RandomAuditTranslationUpdate")]
public partial class RandomAuditTranslationUpdate : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // If no name row matches, @ID stays NULL, and Id = NULL is never true, so both updates
        // change nothing. Stored values that were edited to other text fail the second LIKE and
        // are kept.
        migrationBuilder.Sql(@"
                
                DECLARE @ID INT;

                SELECT
	                @ID = Id
                FROM
	                CustomStringNames
                WHERE
	                (Name LIKE 'RND_AUDIT.TOTAL_ITEMS_OFFICE');

                UPDATE 
	                CustomStringNames 
                SET 
	                DefaultValue='Total Items in Office with all filters applied: ' 
                WHERE 
	                Id = @ID;

                UPDATE 
	                CustomStringValues 
                SET  
	                [Value] = 'Total Items in Office with all filters applied: ' 
                WHERE 
	                CustomStringNameId = @ID AND [Value] LIKE 'Total Items In Office: ';
            ");

        // This batch applies the same pattern to the maximum-items hint. The old-value pattern has
        // no % wildcard, so only text equal to the earlier wording is replaced.
        migrationBuilder.Sql(@"
                
                DECLARE @ID INT;

                SELECT
	                @ID = Id
                FROM
	                CustomStringNames
                WHERE
	                (Name LIKE 'RND_AUDIT.MAX_ITEMS');

                UPDATE 
	                CustomStringNames 
                SET 
	                DefaultValue='(1000 items max and no larger than item count for that office with all filters applied - Category, Location and Status)' 
                WHERE 
	                Id = @ID;

                UPDATE 
	                CustomStringValues 
                SET  
	                [Value] = '(1000 items max and no larger than item count for that office with all filters applied - Category, Location and Status)' 
                WHERE 
	                CustomStringNameId = @ID AND [Value] LIKE '(1000 items max and no larger than item count for that office and filtered by Category and Location)';          
");
    }

    /// <summary>
    /// Down is empty, so rolling back this migration leaves the new texts in place.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}
