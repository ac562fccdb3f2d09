/*
 * Entity Framework Core migration for TrackerContext that uses raw SQL to add the
 * inactive-location message as a custom string with a value for each language template.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211221163634_location-inactive-translation")]
    public partial class locationinactivetranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The name is inserted only if CustomStringNames lacks it, so rerunning adds no
            // duplicate. The second insert runs after it and gives every name with no
            // CustomStringValues row at all one row per LanguageTemplates entry, holding its
            // default text. With 3 templates, the new name gets 3 rows.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'LOCATION.INACTIVE_MSG', 'You cannot store item(s) in inactive location.'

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
        /// Left empty, so rolling back removes none of the rows Up inserted.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
