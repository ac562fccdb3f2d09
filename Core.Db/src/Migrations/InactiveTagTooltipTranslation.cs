/*
 * Adds a deactivated-tag tooltip string and copies its default text into every language template,
 * using one raw SQL batch.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20220509055150_InactiveTagTooltipTranslation")]
public partial class InactiveTagTooltipTranslation : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The first insert skips names that already exist. The second pairs each name that has no
        // value row in any template with every template, so it fills every such name, not only
        // this one. Passing false keeps the batch inside the migration transaction.
        migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'TAGS.DEACTIVATED.TOOLTIP', 'This tag is deactivated'
				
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
			", false);
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}
