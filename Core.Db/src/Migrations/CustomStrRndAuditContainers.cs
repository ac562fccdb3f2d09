/*
 * Adds and refreshes custom display strings for the random audit screen in one raw SQL batch run
 * during upgrade. New names are inserted only when absent, then language values are filled in for
 * names that have none. Listed existing names get their default and every language value
 * overwritten.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210827123935_CustomStrRndAuditContainers")]
    public partial class CustomStrRndAuditContainers : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
	        // The right join kept only where n.Id is null skips names that already exist, so a
	        // rerun adds no duplicates. A name with no values at all gets one value per language
	        // template; a name with at least one value gets none. Passing false keeps the batch
	        // inside the migration transaction.
	        migrationBuilder.Sql(@"
			   DECLARE @stringsToAdd TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)

				DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'RND_AUDIT.INCLUDE_ITEMS_IN_CONTAINERS', 'Include Containers'

				INSERT INTO @stringsToUpdate (csname , csvalue)
				SELECT  'RND_AUDIT.INCLUDE_ITEMS_IN_SUBLOCATIONS', 'Include Sublocations'
				UNION ALL
				SELECT  'RND_AUDIT.TOTAL_ITEMS_OFFICE', 'Total Items In Office: '

				INSERT INTO CustomStringNames (Name , DefaultValue)
					 SELECT s.csname, s.csvalue
					   FROM CustomStringNames n 
						   right join @stringsToAdd s
						   ON n.Name = s.csname
					  WHERE n.Id is null;

	
				INSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
					 SELECT n.Id, n.DefaultValue, t.Id
					   FROM CustomStringValues v
							right join CustomStringNames n
							ON v.CustomStringNameId = n.Id,
							LanguageTemplates t
					  WHERE v.Id is null;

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

			", false);
        }

        /// <summary>
        /// Left empty, so a rollback keeps every added or updated string.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
