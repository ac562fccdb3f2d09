/*
 * Seeds two translatable strings through raw SQL, adding each name only when absent and then
 * default values per language template.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20211216141106_Log-translations")]
public partial class Logtranslations : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Right joins with an Id is null filter keep only missing rows, so existing names are
        // never duplicated; any name without a value row gets one per template, using its default
        // text.
        migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'USER.LOG', 'User Logs'
					union all
				SELECT  'END.DATE', 'End Date'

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
			", suppressTransaction: false);
    }
    /// <summary>
    /// Empty, so rolling back leaves the inserted rows.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }

}
