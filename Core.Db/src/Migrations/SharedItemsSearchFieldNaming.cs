/*
 * Replaces the default text of four existing custom string names through raw SQL, then copies each
 * new default into every stored value for those names. Down is empty, so rolling back leaves the
 * new text in place.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230727111300_SharedItemsSearchFieldNaming")]
    public partial class SharedItemsSearchFieldNaming : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
				// The table variable pairs each name with its new text. The first UPDATE matches
				// on Name, so names missing from CustomStringNames are skipped, not inserted. The
				// second UPDATE runs after it and reads n.DefaultValue, which overwrites any
				// per-row custom value with the new default.
				migrationBuilder.Sql(@"
			   DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToUpdate (csname , csvalue)
				SELECT  'SEARCH.ITEM_SHARING_WITH_ORGANIZATIONS_CHECKBOX', 'Add Items Shared with Organizations'			
				UNION ALL
				SELECT  'SEARCH.ITEM_SHARING_WITH_ORGANIZATIONS', 'Items Shared with Organizations'
				UNION ALL
				SELECT  'SEARCH.SEARCH_IN_SHARED_ITEMS', 'Search in external Items - shared from Organizations'
				UNION ALL
				SELECT  'TOOLTIP.SHARED_ITEMS.SEARCH.CLICK_HERE_TO_SEARCH_IN_SHARED_ITEMS', 'Please use Offices field in combination with this option to specify the current possession of the items. Remove All Offices to get only shared items that are currently not in your Organization.'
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
					  WHERE v.CustomStringNameId = n.Id;
			");
        }

        /// <summary>
        /// Rolling back changes no rows, because the old texts are never saved.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
