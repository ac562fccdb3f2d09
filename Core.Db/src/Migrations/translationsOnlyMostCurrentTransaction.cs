/*
 * Seeds one translatable string through raw SQL, adding its name once and a default-valued entry
 * for each language template.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20210915133041_translations-only-most-current-transaction")]
public partial class translationsOnlyMostCurrentTransaction : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // An existing name is skipped; values are then added for every template, but only to names
        // with no value rows at all, so a name with some values gains none for newer templates.
        migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ITEMS.ONLY_MOST_CURRENT_TRANSACTION', 'Only Most Current Transaction'
				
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
    /// Rolling back runs no statements, so the added rows stay in place.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}
