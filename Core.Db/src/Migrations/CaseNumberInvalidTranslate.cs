/*
 * Adds the CASE_NUMBER_INVALID custom string name, then seeds its default text as a value for each
 * language template.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20220119164222_CaseNumberInvalidTranslate")]
public partial class CaseNumberInvalidTranslate : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The first insert adds the name only if no existing row has it. The second gives every
        // name with no value rows at all one row per language template, copied from that name's
        // default value.
        migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'CASE_NUMBER_INVALID', 'Invalid case number provided'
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
    /// Down is empty, so reverting this migration leaves the inserted rows in place.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder) { }
}
