/*
 * Adds a user-facing message to the custom string tables through raw SQL in an Entity Framework
 * Core migration, with a copy of its default text for each language template.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210928144511_ExpungePersonWIthMultpleCaseMessageStringContainers")]
    public partial class ExpungePersonWIthMultpleCaseMessageStringContainers : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// The name row is added only when no row with that name exists, so a rerun adds no
			// duplicate; value rows are made for each language template, but only for names that
			// have no value rows at all, which covers the new name and skips any name already
			// holding values.
			migrationBuilder.Sql(@"
			     DECLARE @stringsToAdd TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)				 
 
				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'PEOPLE.EXPUNGE.BELONG.TO.MULTIPLE.CASE', 'The selected person belongs to multiple cases. If you continue, the person will be shown as expunged in all cases.'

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

			", false);
        }

        /// <summary>
        /// Rolling back does nothing, so the added name and value rows stay in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
