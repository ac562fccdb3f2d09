/*
 * Seeds one custom UI string, a "Users or groups..." search placeholder, for TrackerContext, and
 * copies its default text into the language templates, all through raw SQL.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220103085635_translation-multi-case-officer-groups")]
    public partial class translationmulticaseofficergroups : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The right joins keep only rows with no match. The name is added only if absent. Any
            // name with no value row at all then gets one row per language template, holding its
            // default text; three templates give three rows.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'GENERAL.SEARCH_USERS_OR_GROUPS', 'Users or groups...'
				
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

        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
