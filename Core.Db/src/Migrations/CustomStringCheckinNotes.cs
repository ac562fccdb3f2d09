/*
 * Seeds a custom string name and its default text, then gives each name with no values one value
 * per language template, copied from the name's default.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220827051252_CustomStringCheckinNotes")]
    public partial class CustomStringCheckinNotes : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// The right join keeps only names not already in CustomStringNames, so an existing
			// name is not inserted again. The second join ignores the template, so a name that has
			// values in any template gets no new rows.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'ITEM.CHECKINNOTES', 'Check In Note'
				INSERT INTO CustomStringNames(Name, DefaultValue)
					SELECT 
						s.csname, s.csvalue
					FROM 
						CustomStringNames n	
							right join @stringsToAdd s
							ON n.Name = s.csname
					WHERE n.Id is null;

				INSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
					SELECT 
						n.Id, n.DefaultValue, t.Id
					 FROM 
						CustomStringValues v
							right join CustomStringNames n
							ON v.CustomStringNameId = n.Id,
								LanguageTemplates t

					WHERE v.Id is null;
			");
        }

        /// <summary>
        /// Rolling back leaves the inserted rows in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
