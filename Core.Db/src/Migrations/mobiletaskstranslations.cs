/*
 * An EF Core migration that seeds four "(No ...)" placeholder strings as custom string names, then
 * gives every name that has no value yet one value per language template, using its default text.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20210917115254_mobile-tasks-translations")]
public partial class mobiletaskstranslations : Migration {
	protected override void Up(MigrationBuilder migrationBuilder) {
		// Each right join keeps only rows without a match. Names already present are skipped. A
		// name with no value row gets one per template: four new names and three templates give
		// twelve rows.
		migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				
				SELECT 'CASES.NONE', '(No Cases)'
			     UNION ALL
				SELECT 'ITEMS.NONE', '(No Items)'
			     UNION ALL
                SELECT 'PEOPLE.NONE', '(No People)'
			     UNION ALL
                SELECT 'TASKS.NONE', '(No Tasks)'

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

	/// <summary>
	/// Down is empty, so rolling back leaves the seeded rows in place.
	/// </summary>
	protected override void Down(MigrationBuilder migrationBuilder) {
	}
}
