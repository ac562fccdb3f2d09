/*
 * Seeds one custom display string through raw SQL when the migration is applied: it adds the name
 * with its default text if the name is missing, then gives each name that has no stored values one
 * value per language template, copied from its default.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210927162355_CustomeStringExpungeRestrictedContainers")]
    public partial class CustomeStringExpungeRestrictedContainers : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The right joins with an IS NULL filter keep reruns from duplicating data: a name is
            // inserted only when no row has that Name. Any name with zero value rows gets one row
            // per LanguageTemplates entry. Names with at least one value get nothing.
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
				SELECT  'PEOPLE.EXPUNGE.RESTRICTION', 'Expunge Restricted for the user.' 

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
			");
        }

        /// <summary>
        /// Reverting this migration leaves the seeded rows in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
