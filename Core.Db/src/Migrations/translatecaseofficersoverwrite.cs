/*
 * Entity Framework Core migration that seeds one localizable string: Up inserts its name and
 * default text when absent, then adds default-text values per language template for names lacking
 * any value; Down changes nothing.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20220112092957_translate-case-officers-overwrite")]
	public partial class translatecaseofficersoverwrite : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right join with WHERE n.Id is null inserts only names not yet stored, so a rerun
			// adds no duplicate; the second insert takes each name with no value row at all,
			// across every template.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'MASS.UPDATE.OVERWRITE_EXISTING_CASE_OFFICERS', 'Overwrite case officer(s)?'
				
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
		/// Empty, so rolling back keeps the inserted rows.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// No actions.
		}
	}
}
